/*
 * Property holder for a camera. Each setter stores the value and then calls OnPropertyChanged with
 * the property's own name, with no check for an unchanged value. The int id starts at 0, the
 * strings start at null, and port and detecting can hold null.
 */
using MShared.Common;
using MManager.Common;
using MManager.Remote.ServerInterfaces;

namespace MManager.Models
{
    internal class CameraDModel : BaseModel
    {
        private int _id;
        public int id { set { _id = value; OnPropertyChanged(nameof(id)); } get => _id; }
        private string _name;
        public string name { set { _name = value; OnPropertyChanged(nameof(name)); } get => _name; }
        private string _ip;
        public string ip { set { _ip = value; OnPropertyChanged(nameof(ip)); } get => _ip; }
        private int? _port;
        public int? port { set { _port = value; OnPropertyChanged(nameof(port)); } get => _port; }
        private string _type_code;
        public string type_code { set { _type_code = value; OnPropertyChanged(nameof(type_code)); } get => _type_code; }
        private bool? _detecting;
        public bool? detecting { set { _detecting = value; OnPropertyChanged(nameof(detecting)); } get => _detecting; }
    }
}
