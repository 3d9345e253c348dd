using System.Net;
using System.Net.Sockets;
using MManager.Remote;
using StationStandIn;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MManager.Tests;

/// <summary>
/// The station stand-in on a free loopback port, with the token of the tests' App.config unless
/// another is given, and interfaces pointed at it as MainWindow points them.
/// </summary>
internal sealed class StandIn : IDisposable
{
    public readonly int Port = FreePort();
    public readonly int ClientPort = FreePort();
    private readonly Station station;

    public StandIn(string token = "test-token") => station = Station.Start(Port, token, ClientPort);

    public T Intf<T>() where T : BaseHttpInterface, new()
    {
        var intf = new T();
        intf.SetBaseUrl($"http://localhost:{Port}");
        return intf;
    }

    public void Dispose() => station.Dispose();

    public static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
