/*
 * Code-behind for a window whose layout comes from its XAML. The constructor builds the component
 * tree and then attaches a handler to the Loaded event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Zalverex.JalteVio.UI
{
    public partial class WaitingWindow : Window
    {
        public WaitingWindow()
        { 
            InitializeComponent();
            
            this.Loaded += WaitingWindow_Loaded;
        }

        void WaitingWindow_Loaded(object sender, EventArgs e)
        {
        }

    }
}
