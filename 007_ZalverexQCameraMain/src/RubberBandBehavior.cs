/*
 * Adds rubber-band selection to a ListView: each time the list raises Loaded, a new
 * RubberBandAdorner is placed on its adorner layer. Attaching and detaching only hook and unhook
 * that Loaded handler; adorners already added stay in place.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Documents;
using System.ComponentModel;

namespace Zalverex.QCamera.Main
{
    [Description("Enable Rubberband selection for a WPF listbox object.")]
    public class RubberBandBehavior : Behavior<ListView>
    {

        #region Overrides
        protected override void OnAttached()
        {
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            base.OnAttached();
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            RubberBandAdorner ba = new RubberBandAdorner(AssociatedObject);
            AdornerLayer.GetAdornerLayer(AssociatedObject).Add(ba);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            base.OnDetaching();
        }
        #endregion
    }
}
