/*
 * Declares the property-change event view models expose, plus an empty default change-notification
 * method.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ElvoNor.ViewModels {
    public interface IViewModel {
        event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null) {}
    }
}
