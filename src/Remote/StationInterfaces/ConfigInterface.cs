/*
 * Reads the station version with a GET and returns the raw result unparsed.
 */
namespace MManager.Remote.StationInterfaces
{
    internal class ConfigInterface : BaseHttpInterface
    {
        public async Task<HttpMethodResult> Version()
        {
            return await Get("/Version");
        }
    }
}
