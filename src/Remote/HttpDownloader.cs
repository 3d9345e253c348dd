/*
 * Downloads a URL into a temporary file beside the target and moves it over the target only when
 * bytes arrived, so a failed download leaves any earlier file in place. Any exception yields
 * false.
 */
namespace MManager.Remote
{
    internal class HttpDownloader
    {
        public static async Task<bool> Download(string url, string savePath)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    using (var filestream = new FileStream(savePath + "~.download", FileMode.Create))
                    {
                        var netstream = await client.GetStreamAsync(new Uri(url));
                        await netstream.CopyToAsync(filestream);
                    }
                }
                // The file stream has been closed by this point, so the length counts every copied
                // byte.
                if ((new FileInfo(savePath + "~.download")).Length > 0)
                {
                    File.Move(savePath + "~.download", savePath, true);
                    return true;
                }
                // An empty body is no download: the earlier copy stays and the next source is tried.
                File.Delete(savePath + "~.download");
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
