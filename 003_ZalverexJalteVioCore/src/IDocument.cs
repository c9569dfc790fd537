namespace Zalverex.JalteVio.Core
{
    /// <summary>
    ///  The interface define the open/close and navigate document
    /// </summary>
    public interface IDocument
    {

        /// <summary>
        /// Create a blank slide and add it into the presentation
        /// </summary>
        /// <param name="slideindex">slide index</param>
        /// <param name="backgroundColor">background color</param>
        /// <returns>Slide</returns>
        ISlide CreateBlankSlide(int slideindex, int backgroundColor);

        /// <summary>
        /// Create customized slide and add it into the presentation
        /// </summary>
        /// <param name="slideindex">slide index</param>
        /// <returns>Slide</returns>
        ISlide CreateCustomizedSlide(int slideindex);
        /// <summary>
        /// Get current editing slide
        /// </summary>
        ISlide CurrentSlide { get; }
        /// <summary>
        /// index is a slide position within the document.
        /// </summary>
        ISlide GetSlide(int index);
        /// <summary>
        /// Open document in a new window
        /// </summary>
        /// <returns>A document window</returns>
        IDocumentWindow NewWindow();
        /// <summary>
        /// Get or set the current active window
        /// </summary>
        IDocumentWindow Window { get; set; }
        /// <summary>
        /// Get application
        /// </summary>
        IApplication Application { get; }
    }
}
