/*
 * Property holder for an Ethernet device. Each setter stores the value and then calls
 * OnPropertyChanged with the property's name, even when the value is unchanged. Besides the
 * device's own columns, it carries the names and codes of its type and parent type as separate
 * strings.
 */
using MShared.Common;
using System.Net.Http.Headers;

namespace MManager.Models
{
    internal class EthernetDeviceVModel : BaseModel
    {
        private long _id;
        public long id { set { _id = value; OnPropertyChanged(nameof(id)); } get => _id; }
        private string _name;
        public string name { set { _name = value; OnPropertyChanged(nameof(name)); } get => _name; }
        /// <summary>
        /// Setting type_id does not update type_name, type_code or the parent_type members; each
        /// must be set on its own.
        /// </summary>
        private long _type_id;
        public long type_id { set { _type_id = value; OnPropertyChanged(nameof(type_id)); } get => _type_id; }
        private string _ip;
        public string ip { set { _ip = value; OnPropertyChanged(nameof(ip)); } get => _ip; }
        /// <summary>
        /// port and sort are nullable longs, so either can be left unset; id, type_id and deleted
        /// start at 0.
        /// </summary>
        private long? _port;
        public long? port { set { _port = value; OnPropertyChanged(nameof(port)); } get => _port; }
        private long? _sort;
        public long? sort { set { _sort = value; OnPropertyChanged(nameof(sort)); } get => _sort; }
        /// <summary>
        /// settings is stored as plain text and is not parsed here.
        /// </summary>
        private string _settings;
        public string settings { set { _settings = value; OnPropertyChanged(nameof(settings)); } get => _settings; }
        private string _remark;
        public string remark { set { _remark = value; OnPropertyChanged(nameof(remark)); } get => _remark; }
        private long _deleted;
        public long deleted { set { _deleted = value; OnPropertyChanged(nameof(deleted)); } get => _deleted; }
        private string _type_name;
        public string type_name { set { _type_name = value; OnPropertyChanged(nameof(type_name)); } get => _type_name; }
        private string _type_code;
        public string type_code { set { _type_code = value; OnPropertyChanged(nameof(type_code)); } get => _type_code; }
        private long? _parent_type_id;
        public long? parent_type_id { set { _parent_type_id = value; OnPropertyChanged(nameof(parent_type_id)); } get => _parent_type_id; }
        private string _parent_type_name;
        public string parent_type_name { set { _parent_type_name = value; OnPropertyChanged(nameof(parent_type_name)); } get => _parent_type_name; }
        private string _parent_type_code;
        public string parent_type_code { set { _parent_type_code = value; OnPropertyChanged(nameof(parent_type_code)); } get => _parent_type_code; }
    }
}
