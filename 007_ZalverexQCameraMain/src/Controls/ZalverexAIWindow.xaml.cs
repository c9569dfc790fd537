/*
 * Code-behind for the chat window. It sets a new ChatViewModel as DataContext and handles the
 * title bar (drag to move, double-click to toggle maximized while remembering the normal bounds),
 * the close button, the input box's placeholder text and a test button. The test button replays a
 * saved response file through ResponsesApiResult.Parse with the view model's handlers attached,
 * using the same output path as a live send. Closing calls the view model's Dispose before Close,
 * so its static event handlers are detached.
 */
using System;
using System.IO;
using System.Management.Instrumentation;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using Newtonsoft.Json;
using Zalverex.JalteVio.Common;
using Zalverex.QCamera.Main.Helper;
using ComboBox = System.Windows.Controls.ComboBox;
using MessageBox = System.Windows.MessageBox;
using ListBox = System.Windows.Controls.ListBox;
using ListBoxItem = System.Windows.Controls.ListBoxItem;
using SelectionMode = System.Windows.Controls.SelectionMode;
using Control = System.Windows.Controls.Control;
using VolcEngine;

namespace Zalverex.QCamera.Main.Controls
{
    public partial class ZalverexAIWindow : System.Windows.Window
    {
        // 事件处理

        private readonly Action<ResponsesApiResult.E_Status, string> _statusChangedHandler;

        public ZalverexAIWindow()
        { 
            InitializeComponent();

            //添加数据上下文
            this.DataContext = new ChatViewModel();


        }

        private void btnTest_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The as cast gives null if DataContext is not a ChatViewModel, and the next line
            // would then throw.
            ChatViewModel chatViewModel = this.DataContext as ChatViewModel;

            //ui可见性设置
            chatViewModel.WelcomeVisibility = Visibility.Collapsed;
            chatViewModel.AIResponseVisibility = Visibility.Visible;

           var json = System.IO.File.ReadAllText("C:\\Users\\devuser\\AppData\\Roaming\\ZalverexBoard\\AI\\cache\\responseai001.txt");
         

            //注册状态变更事件
            ResponsesApiResult.OnStatusChanged += ((ChatViewModel)this.DataContext).StatusChangedHandler;
            //注册函数调用事件
            ResponsesApiResult.OnFunctionCall += ((ChatViewModel)this.DataContext).FunctionCallHandler;

            


            // Parse runs synchronously on the UI thread here; the attached handlers append to
            // AIResponse, and the status handler detaches both when the replay reports
            // Status_AllCompleted.
            ResponsesApiResult.Parse(json);
        }

        private void TestDockPanel1_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void txtSend_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Looks for the TextBlock named placeholder inside the TextBox's visual tree; the hint
            // text is set only if one is found.
            TextBlock textBlock = txtSend.FindFirstVisualChild<TextBlock>("placeholder");
            if (textBlock != null)
            {
                textBlock.Text = "Please enter your question, and we'll provide a detailed answer.";
            }
        }



        private void titleBorder_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            // DragMove is only valid while the left button is down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove(); //点击窗体拖动
            }
        }



        private double Lastleft {
            get; set;
        }

        private double LastTop { get; set; }

        private double LastWidth {
            get; set;
        }

        private double LastHeight { get; set; }
        private void lblTitle_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.WindowState != WindowState.Maximized)
            {
                // Bounds are saved only on the way to Maximized. For example, Left 100 and Width
                // 800 saved here are written back when the next double-click restores the window.
                Lastleft = this.Left;
                LastTop = this.Top;
                LastWidth = this.Width;
                LastHeight = this.Height; 

                this.WindowState = WindowState.Maximized;
            }
            else
            {
                // The saved bounds are applied after returning to Normal, so they set the visible
                // size and position.
                this.WindowState = WindowState.Normal;

                Left = Lastleft;
                Top = LastTop;
                Width = LastWidth;
                Height = LastHeight;
            }
        }

        private void btnClosed_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ((ChatViewModel)this.DataContext).Dispose();
            // Dispose runs first so the view model leaves the static ResponsesApiResult events
            // before the window goes away.
            this.Close();
        }
    }
}
