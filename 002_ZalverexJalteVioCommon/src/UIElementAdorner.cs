using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;

namespace Zalverex.JalteVio.Common
{
    /// <summary>
    /// Adorner wrapper for another UIElement.
    /// </summary>
    public partial class UIElementAdorner : AdornerBase<UIElement>
    {
        /// <summary>Creates a UIElementAdorner that wraps the given element.</summary>
        /// <param name="adornedElement">The element being adorned</param>
        /// <param name="childElement">The element actually used as an adorner</param>
        public UIElementAdorner(UIElement adornedElement, UIElement childElement) : base(adornedElement)
        {
            // Checked before anything is added, since the child becomes both the logical and
            // visual child.
            if (childElement == null) throw new ArgumentNullException("childElement");
            child = childElement;
            AddLogicalChild(childElement);
            AddVisualChild(childElement);
        }

        /// <summary>
        /// Yields exactly the one child added in the constructor.
        /// </summary>
        protected override IEnumerator LogicalChildren { get { return new ArrayList { child }.GetEnumerator(); } }
    }
}
