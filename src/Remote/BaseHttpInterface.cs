namespace MManager.Remote
{
    /// <summary>
    /// Base of every class in Remote/StationInterfaces. Until SetBaseUrl points it at a station,
    /// its caller has no address and every call fails with "未指定站点".
    /// </summary>
    internal abstract class BaseHttpInterface
    {
        private HttpMethodCaller caller = new();

        public string message = "";

        public string baseUrl => caller.baseUrl;

        /// <summary>Points every later call at a station, e.g. http://host:port.</summary>
        public void SetBaseUrl(string baseUrl) => caller = new HttpMethodCaller(baseUrl);

        protected Task<HttpMethodResult> Post(string name, string? args = null) => caller.Post(name, args);

        protected Task<HttpMethodResult> Get(string name, string? args = null) => caller.Get(name, args);
    }
}
