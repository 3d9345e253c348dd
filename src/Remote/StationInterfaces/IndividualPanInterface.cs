/*
 * Lists the station's individual pans and sends tilt or stop commands to one of them by id.
 */
using System.Text.Json;

namespace MManager.Remote.StationInterfaces
{
    internal class IndividualPanInterface : BaseHttpInterface
    {
        public async Task<List<IdName>> List()
        {
            HttpMethodResult rst = await Post("/Pan/List");
            message = rst.Succeed ? "" : (rst.Data ?? "");
            var empty = new List<IdName>();
            return rst.Succeed ? (JsonSerializer.Deserialize<List<IdName>>(rst.Data) ?? empty) : empty;
        }

        public async Task<bool> Command(int id, string cmd)
        {
            // A command is sent only if Contains finds it in the allowed list, and its name
            // becomes the endpoint path; the reply body is ignored.
            if ("TiltUp,TiltDown,Stop".Contains(cmd))
            {
                HttpMethodResult rst = await Post($"/Pan/{cmd}", $"id={id}");
                return rst.Succeed;
            }
            return false;
        }
    }
}
