/*
 * Delegate type for handlers that receive a sender and selected-color event data.
 */
using System;
using System.Windows;

namespace Zalverex.JalteVio.UI
{
    public delegate void SelectedColorDelegate(Object sender, SelectedColorEventArgs e);
}
