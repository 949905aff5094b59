// Stand-in for Prism.Mvvm.BindableBase, which is not served here: the members that BootstrapperUX's
// view models and model call, handed on to CommunityToolkit.Mvvm's ObservableObject, which holds
// PropertyChanged and SetProperty(ref field, value).
using CommunityToolkit.Mvvm.ComponentModel;

namespace Prism.Mvvm
{
    public abstract class BindableBase : ObservableObject
    {
        protected void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
