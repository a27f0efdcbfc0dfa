using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using AppServer;
using KSoEllerixBD;
using Xunit;

/// <summary>The stand-in application server, hosted in the test process on a free 127.0.0.1 port.</summary>
public class ServerHost : IDisposable
{
    public const string User = "admin", Password = "secreto";
    public readonly int Port;
    ServiceHost host;

    public ServerHost()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Start();
    }

    public void Start() { host = AppServerService.Open(Port, User, Password); }

    /// <summary>
    /// Takes the server away. Close, not Abort: Mono's Abort races with the listener's accept callback,
    /// which then throws on a thread of its own and ends the test process.
    /// </summary>
    public void Stop() { host.Close(); }

    public void Restart() { Stop(); Start(); }

    public void Dispose() { host.Close(); }

    /// <summary>A KSoEllerix set up as a COM client does it: created, then Set_Appserver.</summary>
    public KSoEllerix Connect()
    {
        KSoEllerix client = new KSoEllerix();
        client.Set_Appserver("127.0.0.1", Port.ToString());
        return client;
    }

    /// <summary>A connected KSoEllerix after ProgramLogin.</summary>
    public KSoEllerix Client(string password = Password)
    {
        KSoEllerix client = Connect();
        object data;
        string error;
        client.ProgramLogin(new object[] { User, password }, out data, out error);
        return client;
    }

    /// <summary>
    /// Creates table, where an insert keeps the server busy for about a second, and lets client's
    /// channel wait 100 ms for a reply: the server runs the insert, and the reply comes too late.
    /// </summary>
    public static void Slow(KSoEllerix client, string table)
    {
        object data;
        string error;
        client.EjecutarSQL(new object[] { "create table if not exists n as "
            + "with recursive c(x) as (select 1 union all select x + 1 from c where x < 8000) select x from c; "
            + "create table " + table + "(a); create trigger " + table + "_lento after insert on " + table
            + " begin select count(*) from n a, n b; end" }, out data, out error);
        ((IContextChannel)typeof(KSoEllerix).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(client)).OperationTimeout = TimeSpan.FromMilliseconds(100);
    }
}

[CollectionDefinition("server")]
public class ServerCollection : ICollectionFixture<ServerHost> { }
