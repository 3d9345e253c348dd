/*
 * Lists the station's elevators and sends movement commands to one of them by id.
 */
using System.Text.Json;

namespace MManager.Remote.StationInterfaces
{
    internal class ElevatorInterface : BaseHttpInterface
    {
        public async Task<List<IdName>> List()
        {
            HttpMethodResult rst = await Post("/Elevator/List");
            message = rst.Succeed ? "" : (rst.Data ?? "");
            var empty = new List<IdName>();
            return rst.Succeed ? (JsonSerializer.Deserialize<List<IdName>>(rst.Data) ?? empty) : empty;
        }

        public async Task<bool> Command(int id, string cmd)
        {
            // The command is checked with string Contains against the allowed names and then used
            // as the path segment. Success is the HTTP outcome alone, and the body is not read.
            if ("Ascend,Descend,Stop".Contains(cmd))
            {
                HttpMethodResult rst = await Post($"/Elevator/{cmd}", $"id={id}");
                return rst.Succeed;
            }
            return false;
        }
    }
}
