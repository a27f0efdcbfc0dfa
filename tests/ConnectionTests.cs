/*
 * Checks the login results, then how KSoEllerix recovers when a reply times out and what login
 * returns when the server is gone. Connect gives a client that has not logged in yet, and Client
 * gives one after ProgramLogin.
 */
using System.Runtime.InteropServices;
using KSoEllerixBD;
using Xunit;

[Collection("server")]
public class ConnectionTests
{
    readonly ServerHost server;

    public ConnectionTests(ServerHost server) { this.server = server; }

    [Fact]
    public void Login_with_the_right_user_and_password_returns_0_and_the_data()
    {
        object data;
        string error;
        // The client is disposed before the asserts; the out values were already set by then.
        using (KSoEllerix client = server.Connect())
            Assert.Equal(0, client.ProgramLogin(new object[] { ServerHost.User, ServerHost.Password }, out data, out error));
        Assert.Equal(new object[] { ServerHost.User }, data);
        Assert.Equal("", error);
    }

    [Fact]
    public void Login_with_a_wrong_password_returns_1_and_the_error()
    {
        object data;
        string error;
        using (KSoEllerix client = server.Connect())
            Assert.Equal(1, client.ProgramLogin(new object[] { ServerHost.User, "mal" }, out data, out error));
        Assert.Contains("contraseña", error);
    }

    [Fact]
    public void EjecutarSQL_reconnects_and_replays_the_login_after_a_timeout_but_does_not_run_the_statement_again()
    {
        object data;
        string error;
        using (KSoEllerix client = server.Client())
        {
            // The insert now outlasts the 100 ms timeout, so the first call throws while the
            // server still runs it. The select then succeeds after a reconnect, and 7 appears only
            // once.
            ServerHost.Slow(client, "sql_lenta");
            Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "insert into sql_lenta values (@p1)", 7 }, out data, out error));
            Assert.Equal(1, client.EjecutarSQL(new object[] { "select a from sql_lenta" }, out data, out error));
        }
        Assert.Equal(new object[] { 7L }, data);
    }

    [Fact]
    public void Login_while_the_server_is_gone_returns_0_with_the_error()
    {
        object data;
        string error;
        using (KSoEllerix client = server.Client())
        {
            // Start runs in finally so the later tests in the collection find the server again.
            server.Stop();
            try
            {
                Assert.Equal(0, client.ProgramLogin(new object[] { ServerHost.User, ServerHost.Password }, out data, out error));
            }
            finally
            {
                server.Start();
            }
        }
        Assert.False(string.IsNullOrEmpty(error));
    }
}
