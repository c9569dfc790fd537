/*
 * Event argument types that carry a new value together with the value it replaced: colours and
 * widths raised by QColorPanel, and images.
 */
using System;
using System.Windows.Media;

namespace Zalverex.JalteVio.UI
{
    public class SelectedColorEventArgs : EventArgs
    {
        public Color CurrentColor { get; private set; }
        /// <summary>
        /// Holds the colour from before the change; QColorPanel passes the old property value here.
        /// </summary>
        public Color PreviewColor { get; private set; }
        public SolidColorBrush CurrentBrush
        {
            get;
            private set;
        }
        /// <summary>
        /// Builds a fresh CurrentBrush from the new colour on each construction.
        /// </summary>
        public SelectedColorEventArgs(Color selcolor, Color precolor)
        {
            CurrentBrush = new SolidColorBrush(selcolor);
            CurrentColor = selcolor;
            PreviewColor = precolor;
        }
    }

    public class SelectedWidthEventArgs : EventArgs
    {
        public double PreviewWidth { get; private set; }
        public double CurrentWidth { get; private set; }

        /// <summary>
        /// The new width comes first and the previous width second, matching the order
        /// RaiseSelWidthEvent passes them.
        /// </summary>
        public SelectedWidthEventArgs(double selWith, double preWith)
        {
            PreviewWidth = preWith;
            CurrentWidth = selWith;
        }
    }

    public class SelectedImageEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike the other argument types, these setters are public, so handlers can replace the
        /// values.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage PreviewSource
        {
            get;
            set;
        }
        public System.Windows.Media.Imaging.BitmapImage CurrentSource
        {
            get;
            set;
        }
        public System.Windows.Media.ImageBrush CurrentBrush
        {
            get;
            set;
        }
        public SelectedImageEventArgs(System.Windows.Media.Imaging.BitmapImage selectedSource,
                                          System.Windows.Media.Imaging.BitmapImage previewSource)
        {
            PreviewSource = previewSource;
            CurrentSource = selectedSource;
            CurrentBrush = new System.Windows.Media.ImageBrush(selectedSource);
        }
    }
}
