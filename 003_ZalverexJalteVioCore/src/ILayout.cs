namespace Zalverex.JalteVio.Core
{
    /// <summary>
    /// A custom layout whose placeholders are positioned with left, top, width and height.
    /// </summary>
    public interface ILayout
    {
        /// <summary>
        /// Add a content place holder in custom layout
        /// </summary>
        /// <param name="textLevel">The placeholder text indent level </param>
        /// <param name="text">Default placeholder text</param>
        /// <param name="left">The left position of placeholder</param>
        /// <param name="top">The top position of placeholder</param>
        /// <param name="width">The width of placeholder</param>
        /// <param name="height">The height of placeholder</param>
        /// <returns>The placeholder shape</returns>
        IShape AddPlaceHolder(int textLevel, string text, float left, float top, float width, float height);
        /// <summary>
        /// Add title place holder in custom layout
        /// </summary>
        /// <param name="text">The default text</param>
        /// <param name="left">The left position of placeholder</param>
        /// <param name="top">The top position of placeholder</param>
        /// <param name="width">The width of placeholder</param>
        /// <param name="height">The height of placeholder</param>
        /// <returns>The placeholder shape</returns>
        IShape AddTitlePlaceHolder(string text, float left, float top, float width, float height);
        /// <summary>
        /// Get or Set layout name
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Duplicate customized layout
        /// </summary>
        /// <returns></returns>
        ILayout Duplicate();
        /// <summary>
        /// Get all shapes in the customized layout
        /// </summary>
        IShapes Shapes { get; }

        /// <summary>
        /// Compare the layout
        /// </summary>
        /// <param name="layout">The layout to compare</param>
        /// <returns>return true if the two layout is the same, false otherwise.</returns>
        bool IsSameLayout(ILayout layout);
    }
}
