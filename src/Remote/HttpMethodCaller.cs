/*
 * Sends station HTTP calls through an HttpClient and wraps each reply in an HttpMethodResult. Post
 * and Get build the URI from the base URL, the method name and the arguments. Before every
 * request, the ClientToken header is refreshed if the hour has changed. Exceptions and non-success
 * statuses come back as results rather than being thrown.
 */
using MShared.Common;

namespace MManager.Remote
{
    internal class HttpMethodCaller : IDisposable
    {
        public readonly string baseUrl = "";
        // Each caller has its own client, so disposing one caller leaves the others working and
        // the token header of one is never changed under another's requests.
        private readonly HttpClient client = new HttpClient();

        private int hour = -1;

        /// <summary>
        /// With no base URL, every call returns a failed result with code 500 and sends nothing.
        /// </summary>
        public HttpMethodCaller() { }

        public HttpMethodCaller(string baseUrl)
        {
            this.baseUrl = baseUrl;
            TryUpdateToken();
        }

        public async Task<HttpMethodResult> Post(string name, string? args = null)
        {
            return await Call(name, true, args);
        }

        public async Task<HttpMethodResult> Get(string name, string? args = null)
        {
            return await Call(name, false, args);
        }

        private async Task<HttpMethodResult> Call(string name, bool post, string? args = null)
        {
            try
            {
                if (baseUrl == "")
                {
                    return new HttpMethodResult(false, 500, "未指定站点");
                }
                // For both verbs the arguments go in the query string, and Post also sends them as
                // a plain-text body.
                Uri uri = new Uri(baseUrl + name + "?" + args);
                return await Call(uri, post, args);
            }
            catch (Exception ex)
            {
                return new HttpMethodResult(false, 500, ex.Message);
            }
        }

        private async Task<HttpMethodResult> Call(Uri uri, bool post, string? args = null)
        {
            TryUpdateToken();
            HttpResponseMessage resp = post ? await client.PostAsync(uri, new StringContent(args ?? ""))
                                            : await client.GetAsync(uri);

            // A non-2xx status throws here, and the outer Call turns it into code 500 with the
            // exception message; a 2xx other than 200 returns with Succeed false and its real
            // code.
            resp.EnsureSuccessStatusCode();
            string content = await resp.Content.ReadAsStringAsync();
            return new HttpMethodResult(resp.StatusCode == System.Net.HttpStatusCode.OK, (int)resp.StatusCode, content);
        }

        private void TryUpdateToken()
        {
            //在每个整点时间修改令牌，没请求一次判断是否修改。
            if (hour != DateTime.Now.Hour)
            {
                hour = DateTime.Now.Hour;
                client.DefaultRequestHeaders.Remove("ClientToken");
                client.DefaultRequestHeaders.Add("ClientToken", GetToken());
            }
        }

        /// <summary>
        /// The token is the first 12 characters of the hash of the configured station token joined
        /// with the current time to the hour, so it changes each hour along with TryUpdateToken.
        /// </summary>
        private string GetToken() => Security.MD5Hash(Config.StationHttpToken + DateTime.Now.ToString("yyMMddHH")).Substring(0, 12);

        public void Dispose() => client.Dispose();
    }
}
