using System;
using System.Net;
using System.Net.Sockets;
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
}

[CollectionDefinition("server")]
public class ServerCollection : ICollectionFixture<ServerHost> { }
