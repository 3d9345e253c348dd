/*
 * Wraps the station's camera endpoints as typed calls over the inherited Post. Each call stores
 * the failure text in message and clears it on success, and most failure texts append the base URL
 * to tell stations apart. List results fall back to an empty list when the call fails or the body
 * deserializes to null.
 */
using MManager.Common;
using System.Text.Json;

namespace MManager.Remote.StationInterfaces
{
    internal class CameraInterface : BaseHttpInterface
    {
        public async Task<List<Camera>> List(string? type = null)
        {
            // A null type is interpolated as an empty value, so the request still carries type=.
            HttpMethodResult rst = await Post("/Camera/List", $"type={type}");
            message = rst.Succeed ? "" : (rst.Data ?? "");
            var empty = new List<Camera>();
            return rst.Succeed ? (JsonSerializer.Deserialize<List<Camera>>(rst.Data) ?? empty) : empty;
        }

        public async Task<bool> Activate(int cid, int channel, int cstype = 2)
        {
            string args = $"cid={cid}&channel={channel}&cstype={cstype}";
            HttpMethodResult rst = await Post("/Camera/Activate", args);
            message = rst.Succeed ? "" : (rst.Data + "[" + baseUrl + "]");
            // A successful reply must be a body that bool.Parse accepts, such as true or False;
            // any other body makes this throw.
            return rst.Succeed && bool.Parse(rst.Data);
        }

        public async Task<bool> Deactivate(int cid, int channel, int cstype = 2)
        {
            string args = $"cid={cid}&channel={channel}&cstype={cstype}";
            HttpMethodResult rst = await Post("/Camera/Deactivate", args);
            message = rst.Succeed ? "" : (rst.Data + "[" + baseUrl + "]");
            return rst.Succeed && bool.Parse(rst.Data);
        }

        public async Task<List<CameraD>?> ListDetectorCamera()
        {
            HttpMethodResult rst = await Post("/Camera/ListDetectorCamera");
            message = rst.Succeed ? "" : (rst.Data + "[" + baseUrl + "]");
            List<CameraD>? empty = new List<CameraD>();
            return rst.Succeed ? (JsonSerializer.Deserialize<List<CameraD>>(rst.Data) ?? empty) : empty;
        }

        public async Task<bool> StartDetecting(int cid, bool chase)
        {
            // The interpolation writes chase as True or False.
            string args = $"cid={cid}&chase={chase}";
            HttpMethodResult rst = await Post("/Camera/StartDectecting", args);
            message = rst.Succeed ? "" : (rst.Data + "[" + baseUrl + "]");
            return rst.Succeed && bool.Parse(rst.Data);
        }

        public async Task<bool> StopDetecting(int cid)
        {
            HttpMethodResult rst = await Post("/Camera/StopDectecting", $"cid={cid}");
            message = rst.Succeed ? "" : (rst.Data + "[" + baseUrl + "]");
            return rst.Succeed && bool.Parse(rst.Data);
        }
    }
}
