using System.Drawing;

namespace Zalverex.JalteVio.Core
{
    /// <summary>
    /// The interface define the hyper link that inserted in slide
    /// </summary>
    public interface IHyperLink
    {
        /// <summary>
        /// The shape the link is attached to.
        /// </summary>
        IShape GetParentShape();
        /// <summary>
        /// Area of the link on the slide, in float coordinates.
        /// </summary>
        RectangleF GetRectangle();
        /// <summary>
        /// Get the address that link to
        /// </summary>
        string Address { get; }
        /// <summary>
        /// Get the sub address that link to
        /// </summary>
        string SubAddress { get; }
    }
}
