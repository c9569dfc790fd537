using CommunityToolkit.Mvvm.ComponentModel;

namespace Zalverex.QCamera.Main.ViewModels
{
    /// <summary>Base of the tool view models: property-change notification.</summary>
    public abstract class ViewModelBase : ObservableObject
    {
    }
}
