/*
 * Asks the station to create its preset point data, returning the parsed boolean reply and storing
 * any failure text in message.
 */
namespace MManager.Remote.StationInterfaces
{
    internal class PresetPointInterface : BaseHttpInterface
    {
        public async Task<bool> CreateData()
        {
            HttpMethodResult rst = await Post("/PresetPoint/CreateData");
            message = rst.Succeed ? "" : (rst.Data ?? "");
            return rst.Succeed && bool.Parse(rst.Data);
        }
    }
}
