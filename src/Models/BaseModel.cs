using System.ComponentModel;

namespace MManager.Models
{
    /// <summary>
    /// Base class for all model objects that support property change notification
    /// </summary>
    public class BaseModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The name must match the property exactly, or bound views won't refresh.
        /// </summary>
        protected virtual void OnPropertyChanged(string name)
        {
            // The event is null until a view subscribes, so raising it unchecked would throw.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #region INotifyPropertyChanged Members

        public virtual event PropertyChangedEventHandler? PropertyChanged;

        #endregion
    }
}
