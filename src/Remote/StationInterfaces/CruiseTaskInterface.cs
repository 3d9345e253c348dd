/*
 * Starts, stops and queries cruise tasks on the station. These calls leave message untouched and
 * report failure only through false or an empty list.
 */
using System.Text.Json;

namespace MManager.Remote.StationInterfaces
{
    internal class CruiseTaskInterface : BaseHttpInterface
    {
        public async Task<bool> Run(int tid)
        {
            string args = $"tid={tid}&feedback=true";
            HttpMethodResult rst = await Post("/CruiseTask/Run", args);
            return rst.Succeed && bool.Parse(rst.Data);
        }

        public async Task<bool> Stop()
        {
            HttpMethodResult rst = await Post("/CruiseTask/Stop");
            return rst.Succeed && bool.Parse(rst.Data);
        }

        public async Task<List<int>> CameraList(int tid)
        {
            string args = $"tid={tid}";
            HttpMethodResult rst = await Post("/CruiseTask/CameraList", args);
            // The body is expected to be a JSON array of integers.
            return rst.Succeed ? (JsonSerializer.Deserialize<List<int>>(rst.Data) ?? new List<int>()) : new List<int>();
        }
    }
}
