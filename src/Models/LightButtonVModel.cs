/*
 * Property holder for a light button; each setter stores its value and then calls
 * OnPropertyChanged with that property's name, even when the value is unchanged.
 */
using MShared.Common;

namespace MManager.Models
{
    internal class LightButtonVModel : BaseModel
    {
        private int _id;
        public int id { set { _id = value; OnPropertyChanged(nameof(id)); } get => _id; }
        private string _name;
        public string name { set { _name = value; OnPropertyChanged(nameof(name)); } get => _name; }
        private string _group_name;
        public string group_name { set { _group_name = value; OnPropertyChanged(nameof(group_name)); } get => _group_name; }
        /// <summary>
        /// devices and instruction are each held as one string; nothing in this class splits or
        /// checks them.
        /// </summary>
        private string _devices;
        public string devices { set { _devices = value; OnPropertyChanged(nameof(devices)); } get => _devices; }
        private string _instruction;
        public string instruction { set { _instruction = value; OnPropertyChanged(nameof(instruction)); } get => _instruction; }
        /// <summary>
        /// sort is the one nullable number; id and deleted are ints that start at 0.
        /// </summary>
        private int? _sort;
        public int? sort { set { _sort = value; OnPropertyChanged(nameof(sort)); } get => _sort; }
        private string _remark;
        public string remark { set { _remark = value; OnPropertyChanged(nameof(remark)); } get => _remark; }
        private int _deleted;
        public int deleted { set { _deleted = value; OnPropertyChanged(nameof(deleted)); } get => _deleted; }
    }
}
