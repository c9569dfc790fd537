namespace Zalverex.QCamera.Main.ViewModels
{
    /// <summary>Base of the tool view models (ShapeViewModel, EarseViewModel, ...).</summary>
    public abstract class ViewModelBase
    {
    }
}
