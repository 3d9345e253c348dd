namespace MManager.Remote.StationInterfaces
{
    internal class ConfigInterface : BaseHttpInterface
    {
        public async Task<HttpMethodResult> Version()
        {
            HttpMethodResult rst = await Get("/Version");
            return rst;
        }
    }
}
