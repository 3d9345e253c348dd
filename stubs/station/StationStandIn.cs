// Stand-in for the station program that the client commands over HTTP and that sends cruise states
// back over TCP. The real program drives cameras, elevators and lights; this one only keeps their
// state in memory, seeded from data/seed.json, so that every job of the client runs on one machine.
// It also answers the central server's one file (Data/{station}/Plan.jpg).
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace StationStandIn;

public sealed class Station : IDisposable
{
    // Defaults match src/App.config: StationHttpPort, StationHttpToken, TcpListenerPort.
    public const int DefaultPort = 8086;
    public const string DefaultToken = "demo-token";
    public const int DefaultClientPort = 8087;

    private static readonly string[] ControlCodes = { "UP", "DOWN", "LEFT", "RIGHT", "ZOOM_IN", "ZOOM_OUT" };

    private readonly HttpListener http = new();
    private readonly string token;
    private readonly int clientPort;
    private readonly string dataDir;
    private readonly JsonObject store;
    private readonly HashSet<long> detecting = new();

    private Station(int port, string token, int clientPort, string dataDir)
    {
        this.token = token;
        this.clientPort = clientPort;
        this.dataDir = dataDir;
        store = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "seed.json")))!.AsObject();
        http.Prefixes.Add($"http://localhost:{port}/");
    }

    /// <summary>Starts answering on http://localhost:{port}/ and returns at once.</summary>
    public static Station Start(int port = DefaultPort, string token = DefaultToken, int clientPort = DefaultClientPort, string? dataDir = null)
    {
        var station = new Station(port, token, clientPort, dataDir ?? Path.Combine(AppContext.BaseDirectory, "data"));
        station.http.Start();
        _ = station.Serve();
        return station;
    }

    public void Dispose() => http.Close();

    public static void Main(string[] args)
    {
        string Arg(string name, string value) => Array.IndexOf(args, name) is int i and >= 0 && i + 1 < args.Length ? args[i + 1] : value;
        using var station = Start(int.Parse(Arg("--port", $"{DefaultPort}")), Arg("--token", DefaultToken), int.Parse(Arg("--client-port", $"{DefaultClientPort}")));
        Console.WriteLine($"Station stand-in on http://localhost:{Arg("--port", $"{DefaultPort}")}/, Ctrl+C stops it.");
        Thread.Sleep(Timeout.Infinite);
    }

    private async Task Serve()
    {
        while (http.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await http.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Handle(ctx));
        }
    }

    private void Handle(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        string path = Uri.UnescapeDataString(req.Url!.AbsolutePath);
        int status = 200;
        byte[] body;
        try
        {
            if (req.HttpMethod == "GET" && path.Split('/')[1] is "Data" or "video" or "image")
            {
                // Files carry no token: the client downloads them with a plain HttpClient, a
                // BitmapImage or a MediaElement.
                string? file = FilePath(path);
                status = file != null && File.Exists(file) ? 200 : 404;
                body = status == 200 ? File.ReadAllBytes(file!) : Array.Empty<byte>();
            }
            else if (req.Headers["ClientToken"] != Token())
            {
                status = 401;
                body = Encoding.UTF8.GetBytes("Unauthorized");
            }
            else
            {
                string? answer;
                lock (store) answer = Answer(path, Args(req));
                status = answer == null ? 404 : 200;
                body = Encoding.UTF8.GetBytes(answer ?? "Not found");
            }
        }
        catch (Exception e)
        {
            status = 500;
            body = Encoding.UTF8.GetBytes(e.Message);
        }
        ctx.Response.StatusCode = status;
        ctx.Response.OutputStream.Write(body);
        ctx.Response.Close();
    }

    /// <summary>As the client makes it: the first 12 hex characters of MD5(token + yyMMddHH).</summary>
    private string Token() =>
        Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(token + DateTime.Now.ToString("yyMMddHH")))).ToLowerInvariant()[..12];

    /// <summary>
    /// The client sends the same key=value&amp;... text in the query and the body; each value is
    /// URL-decoded as a web server decodes a form, so an unescaped '+' would become a space.
    /// </summary>
    private static Dictionary<string, string> Args(HttpListenerRequest req)
    {
        string text = req.HasEntityBody ? new StreamReader(req.InputStream).ReadToEnd() : req.Url!.Query.TrimStart('?');
        var args = new Dictionary<string, string>();
        foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var kv = pair.Split('=', 2);
            args[kv[0]] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
        }
        return args;
    }

    private string? FilePath(string path)
    {
        if (path.StartsWith("/image/points/"))
        {
            // A preset point's photo exists once PresetPointSave has taken it.
            string photo = path["/image/".Length..];
            return Points().Any(p => (string?)p["photo"] == photo) ? Path.Combine(dataDir, "image", "point.jpg") : null;
        }
        return Path.Combine(dataDir, path.TrimStart('/'));
    }

    /// <summary>The body of each endpoint that the interfaces call; null for an unknown one.</summary>
    private string? Answer(string path, Dictionary<string, string> a)
    {
        long Arg(string name) => long.Parse(a[name]);
        string Bool(bool b) => b ? "true" : "false";
        var parts = path.Split('/');
        switch (path)
        {
            case "/Version": return (string?)store["version"];

            case "/Camera/List":
                string type = a.GetValueOrDefault("type", "");
                return Json(Cameras().Where(c => type == "" || (string?)c["type_code"] == type).Select(c =>
                {
                    var cam = Pick(c, "id", "name", "type_code");
                    cam["setting"] = JsonNode.Parse((string?)c["settings"] ?? "{}");
                    return cam;
                }));
            case "/Camera/Activate":
            case "/Camera/Deactivate":
                return Bool(Camera(Arg("cid")) != null);
            case "/Camera/ListDetectorCamera":
                return Json(Cameras().Select(c =>
                {
                    var cam = Pick(c, "id", "name", "ip", "port", "type_code");
                    cam["detecting"] = detecting.Contains(Id(c));
                    return cam;
                }));
            case "/Camera/StartDectecting":
                if (Camera(Arg("cid")) == null) return "false";
                detecting.Add(Arg("cid"));
                return "true";
            case "/Camera/StopDectecting":
                detecting.Remove(Arg("cid"));
                return "true";

            case "/CruiseTask/Run":
                var routes = TaskRoutes(Arg("tid"));
                if (routes == null) return "false";
                if (a.GetValueOrDefault("feedback") is "true" or "True")
                {
                    _ = Task.Run(() => SendStates(Arg("tid"), routes));
                }
                return "true";
            case "/CruiseTask/Stop": return "true";
            case "/CruiseTask/CameraList":
                return Json((TaskRoutes(Arg("tid")) ?? new()).Select(r => JsonValue.Create(r.cid)));

            case "/DB/List":
                string table = a["type"].EndsWith('V') ? a["type"][..^1] : a["type"];
                return a["type"] == "EthernetDeviceV" ? Json(Devices()) : Table(table).ToJsonString();
            case "/DB/Append":
                var row = Decode(a["data"]);
                var rows = Table(a["type"]);
                row["id"] = rows.Select(Id).DefaultIfEmpty(0).Max() + 1;
                rows.Add(row);
                return "true";
            case "/DB/Update":
                var old = Row(a["type"], Arg("id"));
                // Only the columns sent are changed; DBInterface leaves out null ones.
                foreach (var kv in Decode(a["data"]).ToList())
                {
                    if (old != null && kv.Key != "id") old[kv.Key] = kv.Value?.DeepClone();
                }
                return Bool(old != null);
            case "/DB/Delete":
                return Bool(Table(a["type"]).Remove(Row(a["type"], Arg("id"))));

            case "/Elevator/List": return Items("elevators").ToJsonString();
            case "/Pan/List": return Items("pans").ToJsonString();
            case "/Elevator/Ascend" or "/Elevator/Descend" or "/Elevator/Stop" or "/Pan/TiltUp" or "/Pan/TiltDown" or "/Pan/Stop":
                var device = Find(Items(parts[1] == "Elevator" ? "elevators" : "pans"), "id", Arg("id"));
                if (device != null) device["state"] = parts[2];
                return Bool(device != null);

            case "/LightController/Reload": return "true";
            case "/LightController/Status": return Items("lights").ToJsonString();
            case "/LightController/Command":
                var light = Find(Items("lights"), "id", Arg("id"));
                if (light != null) light["status"] = "1";
                return Bool(light != null);

            case "/Sensor/ReadAll": return Items("sensors").ToJsonString();

            case "/PTZCamera/List":
                return Json(Cameras().Where(c => (string?)c["type_code"] == "Cam_PTZ").Select(c => Pick(c, "id", "name", "ip", "port", "type_code")));
            case "/PTZCamera/Login":
            case "/PTZCamera/Logout":
                return Bool(Camera(Arg("cid")) != null);
            case "/PTZCamera/ControlCodeList": return Json(ControlCodes.Select(c => JsonValue.Create(c)));
            case "/PTZCamera/ControlStart":
            case "/PTZCamera/ControlStop":
                return Bool(Camera(Arg("cid")) != null && ControlCodes.Contains(a["code"]));
            case "/PTZCamera/PresetPointList":
                return Json(Points().Where(p => Id(p, "camera_id") == Arg("cid")).Select(p => p.DeepClone()));
            case "/PTZCamera/PresetPointSave":
            case "/PTZCamera/PresetPointClean":
            case "/PTZCamera/PresetPointGoto":
                var point = Points().FirstOrDefault(p => Id(p, "point_id") == Arg("pid"));
                if (point != null && parts[2] != "PresetPointGoto")
                {
                    point["photo"] = parts[2] == "PresetPointSave" ? $"points/{point["camera_id"]}-{point["point_id"]}.jpg" : null;
                }
                return Bool(point != null);

            case "/PresetPoint/CreateData": return "true";
        }
        return null;
    }

    /// <summary>
    /// Sends task_begin, then route_begin and route_end for each route (a route stays for its
    /// timeout in seconds), then task_end, framed as the client's CruiseStateReceiver reads them.
    /// </summary>
    private async Task SendStates(long tid, List<(long cid, long timeout)> routes)
    {
        try
        {
            using var tcp = new TcpClient();
            await tcp.ConnectAsync("localhost", clientPort);
            var stream = tcp.GetStream();
            async Task Send(string text) => await stream.WriteAsync(Packet(text));
            await Send($"task_begin:{tid}");
            foreach (var (cid, timeout) in routes)
            {
                await Send($"route_begin:cid={cid}");
                await Task.Delay(TimeSpan.FromSeconds(timeout));
                await Send($"route_end:cid={cid}");
            }
            await Send($"task_end:{tid}");
        }
        catch (Exception e)
        {
            Console.WriteLine($"Cruise task {tid}: {e.Message}");
        }
    }

    /// <summary>Header 0x7F010204, two-byte length, UTF-8 text, CRC16 of the text high byte first.</summary>
    public static byte[] Packet(string text)
    {
        var bytes = Encoding.UTF8.GetBytes(text);
        ushort crc = Crc16(bytes);
        return [0x7F, 0x01, 0x02, 0x04, (byte)(bytes.Length >> 8), (byte)bytes.Length, .. bytes, (byte)(crc >> 8), (byte)crc];
    }

    /// <summary>CRC-16/MODBUS with its two bytes swapped, as the client checks it.</summary>
    private static ushort Crc16(byte[] bytes)
    {
        int crc = 0xFFFF;
        foreach (byte b in bytes)
        {
            crc ^= b;
            for (int j = 0; j < 8; j++)
            {
                crc = (crc & 1) == 1 ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
        }
        return (ushort)((crc >> 8) | (crc << 8));
    }

    private List<(long cid, long timeout)>? TaskRoutes(long tid)
    {
        var task = Row("CruiseTask", tid);
        return task == null ? null : ((string?)task["routes"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
            .Select(r => Row("PresetRoute", long.Parse(r))).OfType<JsonObject>()
            .Select(r => (Id(r, "camera_id"), Id(r, "timeout"))).ToList();
    }

    /// <summary>
    /// The Ethernet devices as the station's view reads them: type_code and type_name come from the
    /// Dictionary row of type_id (its name and display_name).
    /// </summary>
    private IEnumerable<JsonObject> Devices() => Table("EthernetDevice").OfType<JsonObject>().Select(d =>
    {
        var device = d.DeepClone().AsObject();
        var type = Row("Dictionary", Id(d, "type_id"));
        device["type_code"] = type?["name"]?.DeepClone();
        device["type_name"] = type?["display_name"]?.DeepClone();
        return device;
    });

    /// <summary>Cameras are the Ethernet devices of a camera type; settings holds their setting.</summary>
    private IEnumerable<JsonObject> Cameras() =>
        Devices().Where(d => ((string?)d["type_code"])?.StartsWith("Cam_") == true);

    private JsonObject? Camera(long cid) => Cameras().FirstOrDefault(c => Id(c) == cid);

    private IEnumerable<JsonObject> Points() => Items("points").OfType<JsonObject>();

    private JsonArray Items(string name) => store[name]!.AsArray();

    private JsonArray Table(string name)
    {
        var tables = store["tables"]!.AsObject();
        if (tables[name] is not JsonArray rows) tables[name] = rows = new JsonArray();
        return rows;
    }

    private JsonObject? Row(string table, long id) => Find(Table(table), "id", id);

    private static JsonObject? Find(JsonArray rows, string key, long id) => rows.OfType<JsonObject>().FirstOrDefault(r => Id(r, key) == id);

    private static long Id(JsonNode? row) => Id(row, "id");

    private static long Id(JsonNode? row, string key) => row?[key]?.GetValue<long>() ?? 0;

    private static JsonObject Decode(string base64) => JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(base64)))!.AsObject();

    private static JsonObject Pick(JsonObject row, params string[] keys) => new(keys.Select(k => KeyValuePair.Create(k, row[k]?.DeepClone())));

    private static string Json(IEnumerable<JsonNode?> items) => new JsonArray(items.ToArray()).ToJsonString();
}
