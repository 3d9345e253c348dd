using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using MManager.Common;
using MManager.Remote;
using MManager.Remote.StationInterfaces;
using MShared.Common;
using MStation.Entities;
using StationStandIn;
using Xunit;

namespace MManager.Tests;

/// <summary>The rules and error paths that the jobs rest on.</summary>
public class RuleTests
{
    private readonly CruiseStateReceiver receiver = new();
    private readonly List<string> delivered = new();
    private Cache cache = new(1024);

    public RuleTests() => receiver.AddHandler(1, (hid, data) => delivered.Add(data));

    private bool Read(byte[] bytes, int offset, int count)
    {
        cache += (bytes, offset, count);
        return receiver.Receive(cache);
    }

    [Fact]
    public void PacketSplitOverTwoReadsIsDeliveredOnce()
    {
        var packet = Station.Packet("route_begin:cid=1");

        Assert.False(Read(packet, 0, 10));
        Assert.True(Read(packet, 10, packet.Length - 10));
        Assert.False(receiver.Receive(cache));
        Assert.Equal(new[] { "route_begin:cid=1" }, delivered);
    }

    [Fact]
    public void TwoPacketsInOneReadAreBothDelivered()
    {
        byte[] both = [.. Station.Packet("route_end:cid=1"), .. Station.Packet("task_end:1")];

        Assert.True(Read(both, 0, both.Length));
        Assert.Equal(new[] { "route_end:cid=1", "task_end:1" }, delivered);
        Assert.Equal(0, cache.Used);
    }

    [Fact]
    public void PacketWithBadCrcIsDroppedAndThoseAfterItAreDelivered()
    {
        var packet = Station.Packet("task_begin:1");
        packet[^1] ^= 0xFF;
        var next = Station.Packet("task_end:1");

        Assert.False(Read(packet, 0, packet.Length));
        Assert.Empty(delivered);
        Assert.True(Read(next, 0, next.Length));
        Assert.Equal(new[] { "task_end:1" }, delivered);
        Assert.Equal(0, cache.Used);
    }

    [Fact]
    public async Task ListenerOutlivesAResetClientAndStopsAndStartsAgain()
    {
        int port = StandIn.FreePort();
        var states = new BlockingCollection<string>();
        receiver.AddHandler(2, (hid, data) => states.Add(data));
        var listener = new NetListener(port, receiver.Receive);
        async Task Send(string text)
        {
            using var tcp = new TcpClient();
            await tcp.ConnectAsync(IPAddress.Loopback, port);
            await tcp.GetStream().WriteAsync(Station.Packet(text));
        }

        listener.Start();
        listener.Start();
        // Closed with a zero linger time, the socket resets the connection.
        using (var reset = new Socket(SocketType.Stream, ProtocolType.Tcp) { LingerState = new LingerOption(true, 0) })
        {
            await reset.ConnectAsync(IPAddress.Loopback, port);
            await reset.SendAsync(new byte[] { 1 });
        }
        await Send("task_begin:1");
        Assert.True(states.TryTake(out var first, TimeSpan.FromSeconds(5)));
        Assert.Equal("task_begin:1", first);

        listener.Stop();
        await Assert.ThrowsAsync<SocketException>(() => new TcpClient().ConnectAsync(IPAddress.Loopback, port));
        listener.Start();
        await Send("task_end:1");
        Assert.True(states.TryTake(out var second, TimeSpan.FromSeconds(5)));
        Assert.Equal("task_end:1", second);
        listener.Stop();
    }

    [Fact]
    public async Task CallsFailWithoutStationOrWithWrongToken()
    {
        var unpointed = new ElevatorInterface();
        Assert.Empty(await unpointed.List());
        Assert.Equal("未指定站点", unpointed.message);

        using var station = new StandIn(token: "another-token");
        var refused = station.Intf<ElevatorInterface>();
        Assert.Empty(await refused.List());
        Assert.Contains("401", refused.message);
    }

    [Fact]
    public async Task DisposingOneCallerLeavesTheOthersWorking()
    {
        using var station = new StandIn();
        var elevators = station.Intf<ElevatorInterface>();

        new HttpMethodCaller($"http://localhost:{station.Port}").Dispose();
        Assert.Equal(2, (await elevators.List()).Count);
    }

    [Fact]
    public async Task CommandsOutsideTheirListSendNothing()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var elevator = new ElevatorInterface();
        var pan = new IndividualPanInterface();
        elevator.SetBaseUrl($"http://localhost:{((IPEndPoint)probe.LocalEndpoint).Port}");
        pan.SetBaseUrl(elevator.baseUrl);

        Assert.False(await elevator.Command(1, "TiltUp"));
        Assert.False(await pan.Command(1, "Ascend"));
        Assert.False(probe.Pending());
        probe.Stop();
    }

    [Fact]
    public async Task UpdateLeavesNullColumnsAlone()
    {
        using var station = new StandIn();
        var db = station.Intf<DBInterface>();

        Assert.True(await db.Update(new EthernetDevice { id = 1, name = "改名", type_id = 1 }, true));

        var row = (await db.List<EthernetDeviceV>()).Single(d => d.id == 1);
        Assert.Equal(("改名", "127.0.0.1", 8000L), (row.name, row.ip, row.port));
        Assert.Contains("admin123", row.settings);
    }

    [Fact]
    public async Task FailedDownloadKeepsTheEarlierCopy()
    {
        using var station = new StandIn();
        var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.jpg");
        File.WriteAllText(path, "earlier");

        Assert.False(await HttpDownloader.Download($"http://localhost:{station.Port}/Data/Missing/Plan.jpg", path));
        Assert.Equal("earlier", File.ReadAllText(path));
        File.Delete(path);
        File.Delete(path + "~.download");
    }
}
