/*
 * Plain data rows with get/set properties and no logic. Each V class inherits its table's class,
 * so a view row carries every column of the table plus the view's own columns. Nullable members
 * are the columns that may hold no value, while id, deleted and a few required columns such as
 * type_id, address, camera_id and timeout are not nullable and default to 0.
 */
namespace MStation.Entities
{
    // The station's tables as DBInterface reads and writes them: the class name names the table
    // (a "...V" view reads its table with the joined display columns added), and the JSON names
    // are the lower-case property names. Member types follow the models in src/Models, so that
    // EntityConvertor's round trip keeps every value.

    public class EthernetDevice
    {
        public long id { get; set; }
        public string? name { get; set; }
        public long type_id { get; set; }
        public string? ip { get; set; }
        public long? port { get; set; }
        public long? sort { get; set; }
        /// <summary>
        /// settings is one text column; nothing here gives its content a type.
        /// </summary>
        public string? settings { get; set; }
        public string? remark { get; set; }
        /// <summary>
        /// deleted is a number rather than a bool in every table here that has it.
        /// </summary>
        public long deleted { get; set; }
    }

    public class EthernetDeviceV : EthernetDevice
    {
        /// <summary>
        /// These columns exist only on the view; the EthernetDevice base supplies the rest of the
        /// row.
        /// </summary>
        public string? type_name { get; set; }
        public string? type_code { get; set; }
        public long? parent_type_id { get; set; }
        public string? parent_type_name { get; set; }
        public string? parent_type_code { get; set; }
    }

    public class RS485Device
    {
        public long id { get; set; }
        public string? name { get; set; }
        public long address { get; set; }
        public long type_id { get; set; }
        /// <summary>
        /// ethernet_device_id may be null, so an RS485 device need not name an Ethernet device.
        /// </summary>
        public long? ethernet_device_id { get; set; }
        public long? sort { get; set; }
        public string? remark { get; set; }
        public long deleted { get; set; }
    }

    public class RS485DeviceV : RS485Device
    {
        public string? type_name { get; set; }
        public string? type_code { get; set; }
        public string? ethernet_device_name { get; set; }
        public string? ip { get; set; }
        public long? port { get; set; }
    }

    public class Light
    {
        /// <summary>
        /// Light and LightButton use int for id, sort and deleted where most other tables here use
        /// long.
        /// </summary>
        public int id { get; set; }
        public string? name { get; set; }
        public string? group_name { get; set; }
        public string? judgement { get; set; }
        public int? sort { get; set; }
        public string? remark { get; set; }
        public int deleted { get; set; }
    }

    public class LightButton
    {
        public int id { get; set; }
        public string? name { get; set; }
        public string? group_name { get; set; }
        /// <summary>
        /// devices and instruction are plain text columns; any structure in them is left to the
        /// code that reads them.
        /// </summary>
        public string? devices { get; set; }
        public string? instruction { get; set; }
        public int? sort { get; set; }
        public string? remark { get; set; }
        public int deleted { get; set; }
    }

    public class MapElement
    {
        public long id { get; set; }
        public string? shape { get; set; }
        public string? data { get; set; }
        public long? device_id { get; set; }
        public long? sort { get; set; }
        public string? remark { get; set; }
        public long deleted { get; set; }
    }

    public class MapElementV : MapElement
    {
        public string? shape_name { get; set; }
        public string? device_name { get; set; }
        public string? device_type_name { get; set; }
        public string? device_type_code { get; set; }
        public string? device_parent_type_name { get; set; }
        public string? device_parent_type_code { get; set; }
    }

    public class PresetRoute
    {
        public long id { get; set; }
        public string? name { get; set; }
        public long camera_id { get; set; }
        /// <summary>
        /// points is held as one text column, and timeout is required while sort may be null.
        /// </summary>
        public string? points { get; set; }
        public long timeout { get; set; }
        public long? sort { get; set; }
        public long deleted { get; set; }
    }

    public class PresetRouteV : PresetRoute
    {
        public string? camera_name { get; set; }
    }

    public class CruiseTask
    {
        public long id { get; set; }
        public string? name { get; set; }
        /// <summary>
        /// routes is held as one text column, not as a list of ids.
        /// </summary>
        public string? routes { get; set; }
        public long? sort { get; set; }
        public string? remark { get; set; }
        public long deleted { get; set; }
    }

    public class DictionaryV
    {
        public long id { get; set; }
        public string? name { get; set; }
        public string? display_name { get; set; }
    }

    public class CruiseHistoryV
    {
        /// <summary>
        /// The view's rows are mapped with this one member only.
        /// </summary>
        public long id { get; set; }
    }

    /// <summary>
    /// The only row type here without an id member; camera_id and point_id are int, unlike the long
    /// ids elsewhere.
    /// </summary>
    public class PresetPointV
    {
        public int camera_id { get; set; }
        public int point_id { get; set; }
        public string? photo { get; set; }
    }
}
