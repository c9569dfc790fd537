/*
 * A templated control that turns clicks on two named template buttons into a WindowStateChanged
 * event. OnApplyTemplate looks up PART_Min and PART_Close, requires both, and wires their Click
 * events. A close click raises ShutDown and a minimize click raises Minimized. The control changes
 * no window itself; a listener on the event must act on the requested state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zalverex.JalteVio.Common;

namespace Zalverex.JalteVio.UI
{
    public class WindowControlPanelAdorner : Control
    {
        private const string PART_Min = "PART_Min";
        private const string PART_Close = "PART_Close";
        /// <summary>
        /// 窗体最小化
        /// </summary>
        private Button _minPath;

        /// <summary>
        /// 窗体关闭
        /// </summary>
        private Button _closePath;

        static WindowControlPanelAdorner()
        {
            // Points the default style at one keyed to this type, which must define the two named
            // parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowControlPanelAdorner), new FrameworkPropertyMetadata(typeof(WindowControlPanelAdorner)));
        }
        public WindowControlPanelAdorner()
        {

        }

        /// <summary>
        /// 绑定系统窗口行为
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _minPath = GetTemplateChild(PART_Min) as Button;
            _closePath = GetTemplateChild(PART_Close) as Button;
            // The as-casts yield null both when a part is absent and when it is not a Button, so
            // either case throws here.
            if (_minPath == null || _closePath == null)
            {
                throw new NullReferenceException("WindowControlPanelAdorner");
            }
            // Click handlers are attached only here, so the buttons raise nothing until the
            // template has been applied.
            _minPath.Click += new RoutedEventHandler(_minPath_Click);
            _closePath.Click += new RoutedEventHandler(_closePath_Click);
        }

        private void _closePath_Click(object sender, RoutedEventArgs e)
        {
            RaiseWindowStateChangedEvent(ControlStateEventArgs.WindowState.ShutDown);
        }

        private void _minPath_Click(object sender, RoutedEventArgs e)
        {
            RaiseWindowStateChangedEvent(ControlStateEventArgs.WindowState.Minimized);
        }

        public delegate void WinStateChangedDelegate(object sender, ControlStateEventArgs args);
        public event WinStateChangedDelegate WindowStateChanged;

        /// <summary>
        /// When no listener is attached nothing is raised. Otherwise each click builds a new
        /// ControlStateEventArgs with the mapped state.
        /// </summary>
        private void RaiseWindowStateChangedEvent(ControlStateEventArgs.WindowState state)
        {
            if (WindowStateChanged != null)
            {
                WindowStateChanged.Invoke(this, new ControlStateEventArgs(state));
            }
        }

    }
}
