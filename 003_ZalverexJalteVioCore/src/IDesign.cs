namespace Zalverex.JalteVio.Core
{
    /// <summary>
    /// A design owns a list of layouts reached by index from 0 to LayoutCount minus 1.
    /// </summary>
    public interface IDesign
    {
        /// <summary>
        /// Get design layout name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Get or set whether the color theme is preserved when insert
        /// </summary>
        bool Preserved { get; set; }

        /// <summary>
        /// Creates a new layout named name and adds it to this design.
        /// </summary>
        ILayout CreateLayout(string name);
        ILayout GetLayout(int index);
        int LayoutCount { get; }
    }
}
