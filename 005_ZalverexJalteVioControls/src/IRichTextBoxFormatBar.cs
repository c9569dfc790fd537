namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// A format bar that RichTextBoxFormatBarManager attaches to a RichTextBox.
    /// </summary>
    public interface IRichTextBoxFormatBar
    {
        /// <summary>
        /// The text box whose selection the bar formats.
        /// </summary>
        RichTextBox Target { get; set; }

        /// <summary>
        /// Shows the formatting of the target's current selection.
        /// </summary>
        void Update();
    }
}
