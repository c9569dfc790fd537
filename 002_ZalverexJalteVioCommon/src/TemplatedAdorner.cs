/*
 * Shows a DataTemplate in an element's adorner layer, with the adorner itself as the template's
 * content, and records the attached adorner on the element through AdornerUtility.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace Zalverex.JalteVio.Common
{
    /// <summary>
    /// Adorner that wraps another UIElement, which can be templated and other adorners can be layer on top of it.
    /// </summary>
    public class TemplatedAdorner : UIElementAdorner
    {
        /// <summary>
        /// Content is set to this adorner so that template bindings can reach its properties.
        /// </summary>
        public TemplatedAdorner(UIElement adornerElement, DataTemplate elementTemplate)
            : base(adornerElement, new ContentPresenter {ContentTemplate = elementTemplate})
        {
            ((ContentPresenter) child).Content = this;
        }
        
        /// <summary>
        /// Does nothing when no adorner layer is found, for example before the element sits in a
        /// visual tree under one.
        /// </summary>
        public virtual void Attach()
        {
            var layer = AdornerLayer.GetAdornerLayer(AdornedElement);
            if (layer!=null)
            {
                layer.Add(this);
                AdornerUtility.SetAdorner(AdornedElement, this);
            }
        }
        /// <summary>
        /// The recorded adorner is cleared even when no layer is found.
        /// </summary>
        public virtual void Detach()
        {
            var layer = AdornerLayer.GetAdornerLayer(AdornedElement);
            if (layer != null)
            {
                layer.Remove(this);
            }
            AdornerUtility.SetAdorner(AdornedElement, null);
        }
    }
}
