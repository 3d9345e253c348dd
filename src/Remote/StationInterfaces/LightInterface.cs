/*
 * Drives the station's light controllers: reloading their driver, reading the status of all of
 * them and lighting one by id. Each call sets message to the failure text or clears it.
 */
using System.Text.Json;

namespace MManager.Remote.StationInterfaces
{
    internal class LightInterface : BaseHttpInterface
    {
        private const string DIR = "LightController";

        /// <summary>重新加载站控程序的灯控器驱动程序</summary>
        public async Task<bool> Reload()
        {
            HttpMethodResult rst = await Post("/LightController/Reload");
            message = rst.Succeed ? "" : (rst.Data ?? "");
            return rst.Succeed && bool.Parse(rst.Data);
        }

        /// <summary>查询所有灯控器状态</summary>
        public async Task<List<LightStatus>?> Status()
        {
            HttpMethodResult rst = await Post("/LightController/Status");
            message = rst.Succeed ? "" : (rst.Data ?? "");
            var empty = new List<LightStatus>();
            // An empty list is returned on failure and for a null body alike, so callers get no
            // controllers rather than null.
            return rst.Succeed ? (JsonSerializer.Deserialize<List<LightStatus>>(rst.Data) ?? empty) : empty;
        }

        /// <summary>点亮某一灯控器</summary>
        public async Task<bool> Command(int id)
        {
            HttpMethodResult rst = await Post("/LightController/Command", $"id={id}");
            message = rst.Succeed ? "" : (rst.Data ?? "");
            return rst.Succeed && bool.Parse(rst.Data);
        }

        /// <summary>
        /// The lowercase property names match lowercase JSON keys under System.Text.Json's default
        /// case-sensitive matching.
        /// </summary>
        public record struct LightStatus(int id, char status);

        public record struct LightDeviceCode(int id, string code);
    }
}
