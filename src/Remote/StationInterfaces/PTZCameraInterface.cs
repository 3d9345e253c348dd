/*
 * Wraps a station's PTZ camera HTTP endpoints. Each method posts to a fixed path with the camera
 * id, control code or preset id as form-style arguments, then turns the HttpMethodResult into a
 * typed value. List and ControlCodeList also record failure text in the inherited message field,
 * while the other methods report failure only through an empty list or false.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

using MShared.Common;
using MStation.Entities;

namespace MManager.Remote.StationInterfaces
{
    internal class PTZCameraInterface : BaseHttpInterface
    {
        public async Task<List<Camera>> List()
        {
            HttpMethodResult rst = await this.Post("/PTZCamera/List");
            // On failure Data carries the error text, which is kept in message; success clears
            // message to an empty string.
            this.message = rst.Succeed ? "" : rst.Data ?? "";
            var empty = new List<Camera>();
            // A null deserialization result, as from a JSON literal null, falls back to the empty
            // list, so callers never receive null.
            return rst.Succeed ? JsonSerializer.Deserialize<List<Camera>>(rst.Data) ?? empty : empty;
        }

        public async Task<bool> Login(int cid)
        {
            string args = $"cid={cid}";
            HttpMethodResult rst = await this.Post("/PTZCamera/Login", args);
            // Login logs the whole serialized result on failure and, unlike Logout, ignores the
            // response body.
            if(!rst.Succeed)
            {
                Logger.Warning(this, $"PTZLogin(), args={args}, rst={JsonSerializer.Serialize(rst)}");
            }
            return rst.Succeed;
        }

        public async Task<bool> Logout(int cid)
        {
            string args = $"cid={cid}";
            HttpMethodResult rst = await this.Post("/PTZCamera/Logout", args);
            // The && short-circuits, so Data is parsed only on success; it must then read "true"
            // or "false" in any case, otherwise bool.Parse throws FormatException.
            return rst.Succeed && bool.Parse(rst.Data);
        }

        public async Task<string[]> ControlCodeList()
        {
            HttpMethodResult rst = await this.Post("/PTZCamera/ControlCodeList");
            this.message = rst.Succeed ? "" : rst.Data;
            var empty = new string[] { };
            return rst.Succeed ? JsonSerializer.Deserialize<string[]>(rst.Data) ?? empty : empty;
        }

        public async Task<bool> ControlStart(int cid, string code)
        {
            string args = $"cid={cid}&code={code}";
            HttpMethodResult rst = await this.Post("/PTZCamera/ControlStart", args);
            return rst.Succeed && bool.Parse(rst.Data);
        }

        public async Task<bool> ControlStop(int cid, string code)
        {
            string args = $"cid={cid}&code={code}";
            HttpMethodResult rst = await this.Post("/PTZCamera/ControlStop", args);
            return rst.Succeed && bool.Parse(rst.Data);
        }

        public async Task<List<PresetPointV>> PresetPointList(int cid)
        {
            HttpMethodResult rst = await this.Post("/PTZCamera/PresetPointList", $"cid={cid}");
            // Unlike List, a failure here leaves message untouched.
            return rst.Succeed ? (JsonSerializer.Deserialize<List<PresetPointV>>(rst.Data) ?? new List<PresetPointV>()) : new List<PresetPointV>();
        }

        public async Task<bool> PresetPointSave(int pid)
        {
            HttpMethodResult rst = await this.Post("/PTZCamera/PresetPointSave", $"pid={pid}");
            return rst.Succeed && bool.Parse(rst.Data);
        }

        public async Task<bool> PresetPointClean(int pid)
        {
            HttpMethodResult rst = await this.Post("/PTZCamera/PresetPointClean", $"pid={pid}");
            return rst.Succeed && bool.Parse(rst.Data);
        }

        public async Task<bool> PresetPointGoto(int pid)
        {
            HttpMethodResult rst = await this.Post("/PTZCamera/PresetPointGoto", $"pid={pid}");
            return rst.Succeed && bool.Parse(rst.Data);
        }

        /// <summary>
        /// System.Text.Json matches property names case-sensitively by default, so the response
        /// keys must be spelled exactly like these lower-case members.
        /// </summary>
        [Serializable]
        public record struct Camera(int id, string name, string ip, int port, string type_code);
    }
}
