/*
 * Property holder for a light; every setter stores the value and then calls OnPropertyChanged with
 * the property's name, with no check for an unchanged value.
 */
using MShared.Common;
using System.Net.Http.Headers;

namespace MManager.Models
{
    internal class LightVModel : BaseModel
    {
        private int _id;
        public int id { set { _id = value; OnPropertyChanged(nameof(id)); } get => _id; }
        private string _name;
        public string name { set { _name = value; OnPropertyChanged(nameof(name)); } get => _name; }
        private string _group_name;
        public string group_name { set { _group_name = value; OnPropertyChanged(nameof(group_name)); } get => _group_name; }
        /// <summary>
        /// judgement is held as one string and is neither parsed nor evaluated by this class.
        /// </summary>
        private string _judgement;
        public string judgement { set { _judgement = value; OnPropertyChanged(nameof(judgement)); } get => _judgement; }
        /// <summary>
        /// sort may be null; id and deleted are ints starting at 0.
        /// </summary>
        private int? _sort;
        public int? sort { set { _sort = value; OnPropertyChanged(nameof(sort)); } get => _sort; }
        private string _remark;
        public string remark { set { _remark = value; OnPropertyChanged(nameof(remark)); } get => _remark; }
        private int _deleted;
        public int deleted { set { _deleted = value; OnPropertyChanged(nameof(deleted)); } get => _deleted; }
    }
}
