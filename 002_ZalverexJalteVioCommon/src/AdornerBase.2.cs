using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Zalverex.JalteVio.Common
{
    /// <summary>
    /// Base class for adorners.
    /// </summary>
    /// <typeparam name="T">Expected type to adorn; the property AdornedElement will be of this type.</typeparam>
    public class AdornerBase<T> : Adorner where T : UIElement
    {
        /// <summary>Wraps the specified typed element for adorning.</summary>
        public AdornerBase(T adornedElement) : base(adornedElement) { }

        /// <summary>The element being adorned, with its type narrowed to the expected run-time type.</summary>
        public new T AdornedElement { get { return (T)base.AdornedElement; } }
    }
}
