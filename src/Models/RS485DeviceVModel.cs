/*
 * Property holder for an RS485 device. Each setter stores the value and then calls
 * OnPropertyChanged with the property's name, even when the value is unchanged. Besides its
 * address and type, it carries the name, ip and port of an Ethernet device as separate members.
 */
using MShared.Common;
using System.Net.Http.Headers;

namespace MManager.Models
{
    internal class RS485DeviceVModel : BaseModel
    {
        private long _id;
        public long id { set { _id = value; OnPropertyChanged(nameof(id)); } get => _id; }
        private string _name;
        public string name { set { _name = value; OnPropertyChanged(nameof(name)); } get => _name; }
        /// <summary>
        /// address is a plain long starting at 0; nothing here checks its range.
        /// </summary>
        private long _address;
        public long address { set { _address = value; OnPropertyChanged(nameof(address)); } get => _address; }
        private long _type_id;
        public long type_id { set { _type_id = value; OnPropertyChanged(nameof(type_id)); } get => _type_id; }
        /// <summary>
        /// ethernet_device_id may be null. Setting it does not refresh ethernet_device_name, ip or
        /// port, and setting type_id likewise leaves type_name and type_code alone.
        /// </summary>
        private long? _ethernet_device_id;
        public long? ethernet_device_id { set { _ethernet_device_id = value; OnPropertyChanged(nameof(ethernet_device_id)); } get => _ethernet_device_id; }
        private long? _sort;
        public long? sort { set { _sort = value; OnPropertyChanged(nameof(sort)); } get => _sort; }
        private string _remark;
        public string remark { set { _remark = value; OnPropertyChanged(nameof(remark)); } get => _remark; }
        private long _deleted;
        public long deleted { set { _deleted = value; OnPropertyChanged(nameof(deleted)); } get => _deleted; }
        private string _type_name;
        public string type_name { set { _type_name = value; OnPropertyChanged(nameof(type_name)); } get => _type_name; }
        private string _type_code;
        public string type_code { set { _type_code = value; OnPropertyChanged(nameof(type_code)); } get => _type_code; }
        private string _ethernet_device_name;
        public string ethernet_device_name { set { _ethernet_device_name = value; OnPropertyChanged(nameof(ethernet_device_name)); } get => _ethernet_device_name; }
        private string _ip;
        public string ip { set { _ip = value; OnPropertyChanged(nameof(ip)); } get => _ip; }
        /// <summary>
        /// port and sort are nullable longs and may stay unset.
        /// </summary>
        private long? _port;
        public long? port { set { _port = value; OnPropertyChanged(nameof(port)); } get => _port; }
    }
}
