/*
 * Models share this change notification: a setter stores its field, then calls OnPropertyChanged
 * with the property's name for any bound listener.
 */
using System.ComponentModel;

namespace ElvoNor.Models
{
    /// <summary>
    /// Raises PropertyChanged for the models' setters.
    /// </summary>
    public abstract class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
