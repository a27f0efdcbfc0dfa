/*
 * Checks the rules KSoEllerix adds on top of the calls. Server faults must reach the caller as
 * COMException with their message, and some calls reconnect after a restart or timeout while
 * AS_Execute and Generic do not. It also checks that DBNull Params are sent as an empty string.
 */
using System;
using System.Runtime.InteropServices;
using KSoEllerixBD;
using Xunit;

/// <summary>The rules that KSoEllerix adds to the calls: errors, reconnects and conversions.</summary>
[Collection("server")]
public class RuleTests
{
    readonly ServerHost server;
    object owner = null;

    public RuleTests(ServerHost server) { this.server = server; }

    [Fact]
    public void A_fault_reaches_the_caller_as_a_COMException_with_its_message()
    {
        object parameters = null;
        using (KSoEllerix client = server.Client())
            Assert.Contains("instrucción", Assert.Throws<COMException>(() => client.AS_Execute("t", "", ref parameters, ref owner)).Message);
        // With a wrong password the session has no user, so any later call faults with the login
        // message.
        using (KSoEllerix noLogin = server.Client("mal"))
            Assert.Contains("iniciar sesión", Assert.Throws<COMException>(() => noLogin.BuscarFechaServidor()).Message);
    }

    [Fact]
    public void AS_Execute_and_Generic_do_not_retry_after_a_restart()
    {
        using (KSoEllerix client = server.Client())
        {
            // The restart drops the session this client had.
            server.Restart();
            object data, parameters = null;
            Assert.Throws<COMException>(() => client.Generic(new object[] { "a" }, out data));
            Assert.Throws<COMException>(() => client.AS_Execute("t", "select 1", ref parameters, ref owner));
        }
    }

    [Fact]
    public void AS_GetRecords_reconnects_after_a_restart_and_AS_ApplyUpdates_after_a_timeout_without_sending_the_delta_again()
    {
        using (KSoEllerix client = server.Client())
        {
            server.Restart();
            int count;
            object parameters = 5;
            // After reconnecting, 5 is bound as @p1, so the row reads "5".
            Assert.Equal("5", client.AS_GetRecords("", -1, out count, 0, "select @p1", ref parameters, ref owner));

            ServerHost.Slow(client, "rec_upd");
            Assert.Throws<COMException>(() => client.AS_ApplyUpdates("rec_upd", "x", -1, out count, ref owner));
            parameters = DBNull.Value;
            // A single "x" shows the timed-out delta was inserted once and not sent again.
            Assert.Equal("x", client.AS_GetRecords("rec_upd", -1, out count, 0, null, ref parameters, ref owner));
        }
    }

    [Fact]
    public void AS_GetRecords_sends_DBNull_Params_as_an_empty_string()
    {
        int count;
        object parameters = DBNull.Value;
        using (KSoEllerix client = server.Client())
            Assert.Equal("x", client.AS_GetRecords("", -1, out count, 0, "select @p1 || 'x'", ref parameters, ref owner));
    }
}
