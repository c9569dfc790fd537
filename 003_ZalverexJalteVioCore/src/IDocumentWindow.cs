namespace Zalverex.JalteVio.Core
{
    /// <summary>
    /// The interface define the document window
    /// </summary>
    public interface IDocumentWindow
    {
        /// <summary>
        /// Get the document the window belongs to
        /// </summary>
        IDocument Document { get; }
    }
}
