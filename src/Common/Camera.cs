namespace MManager.Common
{
    /// <summary>
    /// A camera as CameraInterface.List returns it. A positive ports[0] means the camera is reached
    /// directly over RTSP on that port of the station; otherwise through the station's media server.
    /// </summary>
    internal class Camera
    {
        public int id { get; set; }
        public string? name { get; set; }
        public string? type_code { get; set; }
        public Setting setting { get; set; } = new();

        internal class Setting
        {
            public int[] ports { get; set; } = { 0 };
            public string? account { get; set; }
            public string? password { get; set; }
            public bool? stream3 { get; set; }
        }
    }

    /// <summary>
    /// A detector camera as CameraInterface.ListDetectorCamera returns it.
    /// </summary>
    internal class CameraD
    {
        public int id { get; set; }
        public string? name { get; set; }
        public string? ip { get; set; }
        public int? port { get; set; }
        public string? type_code { get; set; }
        public bool? detecting { get; set; }
    }
}
