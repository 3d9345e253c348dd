/*
 * Keeps one stream player per camera of a station and routes calls to it by camera id. Reload
 * fetches the camera list through CameraInterface, builds a CameraDisplayer for each camera and
 * asks the station for its sub stream. Until Reload has run, the id lookups find nothing, so
 * Display and Pause return false. Each CameraDisplayer keeps its player in a one-item queue and
 * swaps in a clone whenever another stream type is opened, using an rtsp or rtmp address chosen
 * from the camera's first port.
 */
using MManager.Remote.ServerInterfaces;
using MManager.Remote.StationInterfaces;
using MShared.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using static MManager.Remote.StationInterfaces.CameraInterface;

namespace MManager.Common
{
    internal class CameraCollectionDisplayer : IDisposable
    {
        private readonly CameraInterface intf;
        private readonly List<CameraDisplayer> displayers = new();
        private List<Camera> cameras = new();
        /// <summary>
        /// Frame rate given to each displayer built in Reload, in place of CameraDisplayer's
        /// default of 24.
        /// </summary>
        private const int FPS = 5;
        public List<CameraDisplayer> Displayers => displayers;
        public List<Camera> Cameras => cameras;
        public CameraCollectionDisplayer(CameraInterface intf) {
            this.intf = intf;
        }
        public async Task Reload(StationInterface.NameIP station) {
            Logger.Info(this, $"Reload({station.IP})");
            cameras = await intf.List(null);
            // The async lambda runs as async void: Reload returns once the list is fetched, and
            // the stream requests finish later, so an exception is logged here, where it is thrown,
            // instead of reaching the dispatcher.
            cameras.ForEach(async c => {
                try {
                    bool redir = c.setting.ports[0] > 0;
                    var dsplr = new CameraDisplayer(station.IP ?? "", c, FPS);
                    // The displayer is added before the request, so it stays listed even when the
                    // request returns false or throws.
                    displayers.Add(dsplr);

                    bool allowed = await Request(intf, station, c, CameraDisplayer.StreamType.Sub);
                    Logger.Info(this, $"dsplr_{c.id} loaded={allowed}.");
                } catch (Exception ex) {
                    Logger.Error(this, ex);
                }
            });
        }
        /// <summary>
        /// The displayer stays in the list with its stream reset to None, so a later Display opens
        /// it again; an unknown id does nothing.
        /// </summary>
        public void Close(int cid) => displayers.Find(c => c.CID == cid)?.Close();
        public void Clear() {
            displayers.ForEach(p => p.Close());
            displayers.Clear();
            cameras.Clear();
        }
        /// <summary>
        /// Needs at least one entry in cam.setting.ports. With a port above zero, the result
        /// depends only on NetListener.Available for that port on the station IP. With port 0, it
        /// needs an id above zero and a true Activate. Example: port 0, id 7 and Sub give
        /// Activate(7, 1, 2).
        /// </summary>
        public static async Task<bool> Request(CameraInterface intf, StationInterface.NameIP station, Camera cam, CameraDisplayer.StreamType type) {
            bool redir = cam.setting.ports[0] > 0;
            // The stream type goes to the station as its number: None is 0, Main 1, Sub 2, Third 3.
            int cstype = (int)type;
            bool allowed = redir && await NetListener.Available(station.IP, cam.setting.ports[0]) ||
                !redir && cam.id > 0 && await intf.Activate(cam.id, 1, cstype);
            return allowed;
        }
        public void Attach(int cid, Image img) {
            displayers.FirstOrDefault(p => p.CID == cid)?.Attach(img);
        }
        public void Detach(Image img) => displayers.ForEach(p => p.Detach(img));
        /// <summary>
        /// Returns false when no displayer has this id.
        /// </summary>
        public bool Display(int cid, int? fps = null) => displayers.Find(p => p.CID == cid)?.Display(fps) ?? false;
        public bool Display(int cid, CameraDisplayer.StreamType type, int? fps = null) => displayers.Find(p => p.CID == cid)?.Display(type, fps) ?? false;
        public bool Pause(int cid) => displayers.FirstOrDefault(p => p.CID == cid)?.Pause() ?? false;
        public void Dispose() => Clear();
    }

    internal class CameraDisplayer
    {
        public enum StreamType { None, Main, Sub, Third }
        private readonly string stationIP;
        private readonly Camera cam;
        /// <summary>
        /// Holds one player: the constructor enqueues it, and Open dequeues it before enqueueing
        /// its clone, so Peek finds the current player.
        /// </summary>
        private readonly Queue<MediaDisplayer> displayers = new();
        private StreamType streamType = StreamType.None;
        public CameraDisplayer(string stationIP, Camera cam, int fps = 24) {
            this.stationIP = stationIP;
            this.cam = cam;
            displayers.Enqueue(new MediaDisplayer(cam.id, fps));
        }
        /// <summary>
        /// A port above zero gives rtsp straight to that port on the station, with the camera's
        /// account and password; port 0 gives rtmp through the media server. Example: id 3, port 0
        /// and Sub give an address ending in /cam3/sub.
        /// </summary>
        public static string GetUrl(string stationIP, Camera cam, StreamType type) {
            var resource = type switch {
                StreamType.Main => "main",
                StreamType.Sub => "sub",
                StreamType.Third => "stream3",
                _ => "",
            };
            string url = $"rtsp://{cam.setting.account}:{cam.setting.password}@{stationIP}:{cam.setting.ports[0]}/h264/ch1/{resource}",
                url2 = $"rtmp://{stationIP}/{Config.MediaServerAccount}/cam{cam.id}/{resource}";

            bool redir = cam.setting.ports[0] > 0;
            return redir ? url : url2;
        }
        public bool Open(StreamType type) {
            // Reopens when nothing is open or another type is asked for; asking for the type
            // already open returns true without reopening.
            if (streamType == StreamType.None || streamType != type) {
                var prev = displayers.Dequeue();
                var next = MediaDisplayer.Clone(prev);
                displayers.Enqueue(next);
                prev.Close();
                // None picks Third when stream3 is true and Sub otherwise; Third without stream3
                // falls back to Sub.
                if (type == StreamType.None) {
                    type = cam.setting.stream3 == true ?
                        StreamType.Third : StreamType.Sub;
                } else if (type == StreamType.Third && cam.setting.stream3 != true) {
                    type = StreamType.Sub;
                }
                // Recorded before opening: an OnOpened handler that calls Display then finds this
                // stream, instead of opening it once more from inside the open.
                streamType = type;
                var rst = next.Open(GetUrl(stationIP, cam, type));
                // A failed open records None, so the next Display tries again.
                streamType = rst ? type : StreamType.None;
                return rst;
            }
            return streamType == type && displayers.Count > 0;
        }
        public void Attach(Image img) => displayers.Peek().Attach(img);
        public void Detach(Image img) => displayers.Peek().Detach(img);
        public void DetachAll() => displayers.Peek().DetachAll();
        public bool Pause() => displayers.Peek().Pause();
        /// <summary>
        /// Reopens the last type, or the default chosen in Open after a close or a failed open.
        /// </summary>
        public bool Display(int? fps = null) => Open(streamType) && displayers.Peek().Display(fps);
        public bool Display(StreamType type, int? fps = null) => Open(type) && displayers.Peek().Display(fps);
        /// <summary>A closed camera records None, so the next Display opens it again.</summary>
        public void Close() {
            displayers.Peek().Close();
            streamType = StreamType.None;
        }
        public int CID => this.cam.id;
        public int FPS => displayers.Peek().FPS;
        public bool Displaying => displayers.Peek().Displaying;
        /// <summary>
        /// Handlers go onto the current player; Clone carries them over to the player that Open
        /// swaps in.
        /// </summary>
        public event Action<int> OnOpened {
            add { displayers.Peek().OnOpened += value; }
            remove { displayers.Peek().OnOpened -= value; }
        }
    }
}
