/*
 * Copies any object into type T through a JSON round trip, so values carry over only where member
 * names match.
 */
using MShared;
using MShared.Common;
using System;
using System.Text.Json;

namespace MManager.Common
{
    internal class EntityConvertor
    {
        public static T? Convert<T>(object obj) {
            var str = JsonSerializer.Serialize(obj);
            T? entity = JsonSerializer.Deserialize<T>(str);
            return entity;
        }
    }
}
