using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Zalverex.JalteVio.Common
{
    /// <summary>
    /// Base class for adorners.
    /// </summary>
    /// <typeparam name="TElement">Expected type to adorn; the property AdornedElement will be of this type.</typeparam>
    public partial class AdornerBase<TElement> : Adorner where TElement : UIElement
    {
        /// <summary>Wraps the specified typed element for adorning.</summary>
        public AdornerBase(TElement adornedElement) : base(adornedElement) { }

        /// <summary>The element being adorned, with its type narrowed to the expected run-time type.</summary>
        public new TElement AdornedElement { get { return (TElement)base.AdornedElement; } }
    }
}
