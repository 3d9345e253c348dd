/*
 * Property holder for a preset route; each setter stores its value and then calls
 * OnPropertyChanged with the property's name, even when the value is unchanged.
 */
using MShared.Common;

namespace MManager.Models
{
    internal class PresetRouteVModel : BaseModel
    {
        private long _id;
        public long id { set { _id = value; OnPropertyChanged(nameof(id)); } get => _id; }
        private string _name;
        public string name { set { _name = value; OnPropertyChanged(nameof(name)); } get => _name; }
        private long _camera_id;
        /// <summary>
        /// camera_id is a plain long starting at 0, and camera_name is set separately rather than
        /// looked up from it.
        /// </summary>
        public long camera_id { set { _camera_id = value; OnPropertyChanged(nameof(camera_id)); } get => _camera_id; }
        private string _points;
        /// <summary>
        /// points is held as one string that this class does not parse.
        /// </summary>
        public string points { set { _points = value; OnPropertyChanged(nameof(points)); } get => _points; }
        private long _timeout;
        public long timeout { set { _timeout = value; OnPropertyChanged(nameof(timeout)); } get => _timeout; }
        private long? _sort;
        public long? sort { set { _sort = value; OnPropertyChanged(nameof(sort)); } get => _sort; }
        private long _deleted;
        public long deleted { set { _deleted = value; OnPropertyChanged(nameof(deleted)); } get => _deleted; }
        private string _camera_name;
        public string camera_name { set { _camera_name = value; OnPropertyChanged(nameof(camera_name)); } get => _camera_name; }
    }
}
