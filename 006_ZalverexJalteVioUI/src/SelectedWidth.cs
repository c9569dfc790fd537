/*
 * Delegate type for handlers that receive a sender and selected-width event data.
 */
namespace Zalverex.JalteVio.UI
{
    public delegate void SelectedWidthDelegate(object sender,SelectedWidthEventArgs e);
}
