/*
 * Provides generic record access to the station database, choosing the table by the short name of
 * T. Update and Append serialize the object to JSON, optionally dropping null properties. They
 * then Base64-encode and URL-escape it so that + / and = survive the query string. The boolean
 * result comes from parsing the reply body.
 */
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace MManager.Remote.StationInterfaces
{
    internal class DBInterface : BaseHttpInterface
    {
        public async Task<List<T>> List<T>()
        {
            HttpMethodResult rst = await Post("/DB/List", "type=" + typeof(T).Name);

            return rst.Succeed ? (JsonSerializer.Deserialize<List<T>>(rst.Data) ?? new List<T>()) : new List<T>();
        }

        public async Task<bool> Update<T>(T obj, bool ignoreNull = true)
        {
            long id = GetID<T>(obj);
            string type = typeof(T).Name;
            string data = GetJson<T>(obj, ignoreNull);
            data = Uri.EscapeDataString(MShared.Common.Security.Base64Encode(data));

            HttpMethodResult rst = await Post("/DB/Update", $"type={type}&id={id}&data={data}");
            return rst.Succeed && bool.Parse(rst.Data);
        }

        public async Task<bool> Append<T>(T obj, bool ignoreNull = true)
        {
            string type = typeof(T).Name;
            string data = GetJson<T>(obj, ignoreNull);
            data = Uri.EscapeDataString(MShared.Common.Security.Base64Encode(data));

            HttpMethodResult rst = await Post("/DB/Append", "type=" + type + "&data=" + data);
            return rst.Succeed && bool.Parse(rst.Data);
        }

        public async Task<bool> Delete<T>(long id)
        {
            HttpMethodResult rst = await Post("/DB/Delete", $"type={typeof(T).Name}&id={id}");
            return rst.Succeed && bool.Parse(rst.Data);
        }

        private long GetID<T>(T obj)
        {
            // The lookup is case-sensitive, so a type with no public property named exactly id, or
            // with a null id, sends id=-1.
            PropertyInfo? prop = typeof(T).GetProperty("id");
            string? val = prop?.GetValue(obj)?.ToString();
            return long.Parse(val ?? "-1");
        }
        /// <summary>
        /// E.g. {"id":1,"name":null,"age":2} becomes {"id":1,"age":2}, and {"id":1,"name":null}
        /// becomes {"id":1}.
        /// </summary>
        private string GetJson<T>(T obj, bool ignoreNull)
        {
            string json = JsonSerializer.Serialize(obj);
            // A null property is dropped with the comma after it, or with the comma before it when it
            // comes last.
            return ignoreNull ? new Regex("\\\"\\w+\\\"\\s*:\\s*null,|,?\\s*\\\"\\w+\\\"\\s*:\\s*null(?=\\s*})").Replace(json, "") : json;
        }
    }
}
