namespace Zalverex.JalteVio.Core
{
    /// <summary>
    /// The placeholder methods work as a pair: SavePlaceholder returns a handle that
    /// ChangePlaceholderText and RestorePlaceholder take back.
    /// </summary>
    public interface IShapes
    {
        /// <summary>
        /// Inserts the image at filePath with the given bounds.
        /// </summary>
        IShape AddPicture(string filePath, float x, float y, float width, float height);
        /// <summary>
        /// textColor is an int colour value, like backgroundColor in IDocument.
        /// </summary>
        IShape AddTextbox(bool vertical, float left, float top, float width, float height, float marginLeft, float marginTop, float marginRight, float marginBottom, string fontName, float fontSize, int textColor, string text);

        /// <summary>
        /// Change the text of some place holder
        /// </summary>
        /// <param name="handle">Placeholder text collection created before. When create a SavePlaceHolder instance, all the text of placeholder is saved into it which provide the posibility of recover later</param>
        /// <param name="indexPlaceholder">The index of placeholder that need to change text</param>
        /// <param name="text">The new text asign to the placeholder</param>
        void ChangePlaceholderText(object handle, int indexPlaceholder, string text);

        /// <summary>
        /// Empty the  place holder, this will not affect the previous created SavePlaceHolder instance
        /// </summary>
        /// <param name="indexPlaceholder">The index of place holder to recover text</param>
        void EmptyPlaceholder(int indexPlaceholder);
        /// <summary>
        /// index follows the same scheme as ShapeCount.
        /// </summary>
        IShape GetShape(int index);
        /// <summary>
        /// handle must be an object returned by SavePlaceholder. Passing any other object gives
        /// undefined behaviour.
        /// </summary>
        void RestorePlaceholder(object handle);
        /// <summary>
        /// Save the text of placeholder into a handle
        /// </summary>
        /// <param name="maxIndex">The maxindex of place holder need to save in layout</param>
        /// <param name="defaultText">The default text to identify the placeholder</param>
        /// <returns>The return object is actually a SavePlaceHolder instance</returns>
        object SavePlaceholder(int maxIndex, string defaultText);
        /// <summary>
        /// Number of shapes, used as the bound for GetShape.
        /// </summary>
        int ShapeCount { get; }
        string Title { get; }
    }
}
