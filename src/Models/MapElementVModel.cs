/*
 * Property holder for a map element. Each setter stores the value and then calls OnPropertyChanged
 * with the property's name, even when the value is unchanged. Alongside the element's shape and
 * data, it carries display text for its shape, its device, the device's type and that type's
 * parent.
 */
using MShared.Common;

namespace MManager.Models
{
    internal class MapElementVModel : BaseModel
    {
        private long _id;
        public long id { set { _id = value; OnPropertyChanged(nameof(id)); } get => _id; }
        private string _shape;
        public string shape { set { _shape = value; OnPropertyChanged(nameof(shape)); } get => _shape; }
        /// <summary>
        /// data is kept as one string; this class does not parse it.
        /// </summary>
        private string _data;
        public string data { set { _data = value; OnPropertyChanged(nameof(data)); } get => _data; }
        /// <summary>
        /// device_id may be null, leaving the element without a device. Setting it does not refresh
        /// device_name or the other device_ strings, which are set on their own.
        /// </summary>
        private long? _device_id;
        public long? device_id { set { _device_id = value; OnPropertyChanged(nameof(device_id)); } get => _device_id; }
        private long? _sort;
        public long? sort { set { _sort = value; OnPropertyChanged(nameof(sort)); } get => _sort; }
        private string _remark;
        public string remark { set { _remark = value; OnPropertyChanged(nameof(remark)); } get => _remark; }
        private long _deleted;
        public long deleted { set { _deleted = value; OnPropertyChanged(nameof(deleted)); } get => _deleted; }
        /// <summary>
        /// shape_name is set apart from shape and is not derived from it here.
        /// </summary>
        private string _shape_name;
        public string shape_name { set { _shape_name = value; OnPropertyChanged(nameof(shape_name)); } get => _shape_name; }
        private string _device_name;
        public string device_name { set { _device_name = value; OnPropertyChanged(nameof(device_name)); } get => _device_name; }
        private string _device_type_name;
        public string device_type_name { set { _device_type_name = value; OnPropertyChanged(nameof(device_type_name)); } get => _device_type_name; }
        private string _device_type_code;
        public string device_type_code { set { _device_type_code = value; OnPropertyChanged(nameof(device_type_code)); } get => _device_type_code; }
        private string _device_parent_type_name;
        public string device_parent_type_name { set { _device_parent_type_name = value; OnPropertyChanged(nameof(device_parent_type_name)); } get => _device_parent_type_name; }
        private string _device_parent_type_code;
        public string device_parent_type_code { set { _device_parent_type_code = value; OnPropertyChanged(nameof(device_parent_type_code)); } get => _device_parent_type_code; }
    }
}
