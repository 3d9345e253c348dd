/*
 * Fetches the readings of all station sensors in one call and deserializes them into SensorReading
 * objects, each holding an id, an optional error text, optional values and a time string. On
 * failure the method returns an empty list and stores the error text in message.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

using MShared.Common;

namespace MManager.Remote.StationInterfaces
{
    internal class SensorInterface : BaseHttpInterface
    {
        public async Task<List<SensorReading>> ReadAll()
        {
            HttpMethodResult rst = await this.Post("/Sensor/ReadAll");
            this.message = rst.Succeed ? "" : rst.Data ?? "";
            var empty = new List<SensorReading>();
            return rst.Succeed ? JsonSerializer.Deserialize<List<SensorReading>>(rst.Data) ?? empty : empty;
        }

        /// <summary>
        /// Every field is nullable, so a value absent from the JSON stays null instead of becoming
        /// zero.
        /// </summary>
        public record struct SensorReadingValue(float? temperature, float? humidity, int? co, int? co2, float? noise, int? pm25, int? pm10, int? tvoc, int? waterlog);

        public class SensorReading
        {
            public int id { get; init; }

            public string? err { get; set; }

            public SensorReadingValue? values { get; set; }

            public string? times { get; set; }

            public SensorReading(int id)
            {
                this.id = id;
            }
        }
    }
}
