/*
 * Property holder for a cruise task; each setter stores its value and then calls OnPropertyChanged
 * with that property's name, even when the value is unchanged.
 */
using MShared.Common;
using System.Security.Cryptography.X509Certificates;

namespace MManager.Models
{
    internal class CruiseTaskModel : BaseModel
    {
        private long _id;
        public long id { set { _id = value; OnPropertyChanged(nameof(id)); } get => _id; }
        private string _name;
        public string name { set { _name = value; OnPropertyChanged(nameof(name)); } get => _name; }
        /// <summary>
        /// routes is held as one string; this class neither parses nor checks it.
        /// </summary>
        private string _routes;
        public string routes { set { _routes = value; OnPropertyChanged(nameof(routes)); } get => _routes; }
        /// <summary>
        /// sort can be null, while id and deleted are plain longs starting at 0.
        /// </summary>
        private long? _sort;
        public long? sort { set { _sort = value; OnPropertyChanged(nameof(sort)); } get => _sort; }
        private string _remark;
        public string remark { set { _remark = value; OnPropertyChanged(nameof(remark)); } get => _remark; }
        private long _deleted;
        public long deleted { set { _deleted = value; OnPropertyChanged(nameof(deleted)); } get => _deleted; }
    }
}
