using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using MManager.Common;
using MManager.Models;
using MManager.Remote;
using MManager.Remote.ServerInterfaces;
using MManager.Remote.StationInterfaces;
using MStation.Entities;
using Xunit;

namespace MManager.Tests;

/// <summary>One test per job that runs without WPF, joined as the pages join the calls.</summary>
public class JobTests
{
    [Fact]
    public async Task StationsComeFromDemoStations()
    {
        var stations = await new StationInterface().List();

        Assert.Equal(new[] { new StationInterface.NameIP("North", "hostA"), new StationInterface.NameIP("South", "hostB") }, stations);
    }

    [Fact]
    public async Task EthernetDeviceIsAddedEditedAndDeleted()
    {
        using var station = new StandIn();
        var db = station.Intf<DBInterface>();
        var added = new EthernetDeviceVModel { name = "测试设备", type_id = 2, ip = "localhost", port = 80, settings = "{\"ports\":[0]}", remark = "a+b/c=~~~???" };

        Assert.True(await db.Append(EntityConvertor.Convert<EthernetDevice>(added)!, true));
        var row = (await db.List<EthernetDeviceV>()).Single(d => d.name == "测试设备");
        var edited = EntityConvertor.Convert<EthernetDeviceVModel>(row)!;
        Assert.Equal((80L, "{\"ports\":[0]}", "a+b/c=~~~???"), (edited.port, edited.settings, edited.remark));
        edited.ip = "127.0.0.1";
        Assert.True(await db.Update(EntityConvertor.Convert<EthernetDevice>(edited)!, true));
        Assert.Equal("127.0.0.1", (await db.List<EthernetDeviceV>()).Single(d => d.id == row.id).ip);

        Assert.True(await db.Delete<EthernetDevice>(row.id));
        Assert.DoesNotContain(await db.List<EthernetDeviceV>(), d => d.id == row.id);
    }

    [Fact]
    public async Task CruiseRunReportsEachRouteThroughTheListener()
    {
        using var station = new StandIn();
        var receiver = new CruiseStateReceiver();
        var states = new BlockingCollection<string>();
        receiver.AddHandler(Environment.TickCount, (hid, data) => states.Add(data));
        var listener = new NetListener(station.ClientPort, receiver.Receive);
        listener.Start();

        Assert.True(await station.Intf<CruiseTaskInterface>().Run(1));

        var received = new List<string>();
        while (received.Count < 6 && states.TryTake(out var state, TimeSpan.FromSeconds(10)))
            received.Add(state);
        listener.Stop();
        Assert.Equal(new[] { "task_begin:1", "route_begin:cid=1", "route_end:cid=1", "route_begin:cid=2", "route_end:cid=2", "task_end:1" }, received);
    }

    [Fact]
    public async Task HomePageCallsReachTheStation()
    {
        using var station = new StandIn();
        var elevators = station.Intf<ElevatorInterface>();
        var lights = station.Intf<LightInterface>();

        Assert.Equal(2, (await elevators.List()).Count);
        Assert.True(await elevators.Command(1, "Ascend"));
        Assert.Equal('0', (await lights.Status())!.Single(l => l.id == 2).status);
        Assert.True(await lights.Command(2));
        Assert.Equal('1', (await lights.Status())!.Single(l => l.id == 2).status);
        var readings = await station.Intf<SensorInterface>().ReadAll();
        Assert.Equal(23.5f, readings.Single(r => r.id == 1).values?.temperature);
        Assert.Equal("通讯超时", readings.Single(r => r.id == 2).err);

        var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.jpg");
        Assert.True(await HttpDownloader.Download($"http://localhost:{station.Port}/Data/Plan.jpg", path));
        Assert.True(new FileInfo(path).Length > 0);
        File.Delete(path);
    }

    [Fact]
    public async Task HumanChasingStartsAndStopsDetecting()
    {
        using var station = new StandIn();
        var cameras = station.Intf<CameraInterface>();
        async Task<bool?> Detecting() =>
            (await cameras.ListDetectorCamera())!.Select(c => EntityConvertor.Convert<CameraDModel>(c)!).Single(c => c.id == 2).detecting;

        Assert.False(await Detecting());
        Assert.True(await cameras.StartDetecting(2, true));
        Assert.True(await Detecting());
        Assert.True(await cameras.StopDetecting(2));
        Assert.False(await Detecting());
    }

    [Fact]
    public async Task PresetPointIsSavedWentToAndCleaned()
    {
        using var station = new StandIn();
        var ptz = station.Intf<PTZCameraInterface>();
        async Task<string?> Photo() => (await ptz.PresetPointList(1)).Single(p => p.point_id == 2).photo;
        string photoUrl = $"http://localhost:{station.Port}/image/points/1-2.jpg";
        using var http = new HttpClient();

        Assert.True(await ptz.Login(1));
        Assert.Null(await Photo());
        Assert.True(await ptz.PresetPointSave(2));
        Assert.NotNull(await Photo());
        Assert.True((await http.GetAsync(photoUrl)).IsSuccessStatusCode);
        Assert.True(await ptz.PresetPointGoto(2));
        Assert.True(await ptz.PresetPointClean(2));
        Assert.Null(await Photo());
        Assert.True(await ptz.ControlStart(1, "UP"));
        Assert.True(await ptz.ControlStop(1, "UP"));
    }

    [Fact]
    public async Task CameraStreamsAreAddressedAndRequested()
    {
        using var station = new StandIn();
        var intf = station.Intf<CameraInterface>();
        var cameras = await intf.List(null);
        var direct = cameras.Single(c => c.setting.ports[0] > 0);
        var relayed = cameras.Single(c => c.setting.ports[0] == 0);
        var demo = new StationInterface.NameIP("Demo", "localhost");

        Assert.Equal("rtsp://admin:admin123@localhost:554/h264/ch1/main", CameraDisplayer.GetUrl("localhost", direct, CameraDisplayer.StreamType.Main));
        Assert.Equal($"rtmp://localhost/live/cam{relayed.id}/sub", CameraDisplayer.GetUrl("localhost", relayed, CameraDisplayer.StreamType.Sub));

        var camera = new TcpListener(IPAddress.Loopback, 0);
        camera.Start();
        direct.setting.ports[0] = ((IPEndPoint)camera.LocalEndpoint).Port;
        Assert.True(await CameraCollectionDisplayer.Request(intf, demo, direct, CameraDisplayer.StreamType.Main));
        camera.Stop();
        Assert.False(await CameraCollectionDisplayer.Request(intf, demo, direct, CameraDisplayer.StreamType.Main));
        Assert.True(await CameraCollectionDisplayer.Request(intf, demo, relayed, CameraDisplayer.StreamType.Sub));
    }
}
