using System.ComponentModel;

namespace ElvoNor.ViewModels
{
    /// <summary>
    /// Raises PropertyChanged for the view models' setters.
    /// </summary>
    public abstract class ViewModelBase : IViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
