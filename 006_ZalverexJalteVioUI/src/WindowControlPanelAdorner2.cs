/*
 * A templated window control panel with three named template buttons: PART_Min, PART_Max and
 * PART_Close. OnApplyTemplate finds them and wires each button's Click event. A click on a button
 * raises WindowStateChanged carrying Minimized, Maximized or ShutDown respectively. The control
 * leaves the actual window change to whoever listens, and no button here raises the Save state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zalverex.JalteVio.Common;

namespace Zalverex.JalteVio.UI
{
    public class WindowControlPanelAdorner2 : Control
    {
        private const string PART_Min = "PART_Min";
        private const string PART_Max = "PART_Max";
        private const string PART_Close = "PART_Close";
        /// <summary>
        /// 窗体最小化
        /// </summary>
        private Button _minPath;

        /// <summary>
        /// 窗体最大化
        /// </summary>
        private Button _maxPath;

        /// <summary>
        /// 窗体关闭
        /// </summary>
        private Button _closePath;

        static WindowControlPanelAdorner2()
        {
            // Points the default style at one keyed to this type, which is expected to supply the
            // three named parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowControlPanelAdorner2), new FrameworkPropertyMetadata(typeof(WindowControlPanelAdorner2)));
        }
        public WindowControlPanelAdorner2()
        {

        }

        /// <summary>
        /// 绑定系统窗口行为
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _minPath = GetTemplateChild(PART_Min) as Button;
            _maxPath = GetTemplateChild(PART_Max) as Button;
            _closePath = GetTemplateChild(PART_Close) as Button;
            // This check covers only PART_Min and PART_Close. A part among these that is absent,
            // or is not a Button, throws before any handler is attached.
            if (_minPath == null || _closePath == null)
            {
                throw new NullReferenceException("WindowControlPanelAdorner2");
            }
            _minPath.Click += new RoutedEventHandler(_minPath_Click);
            _maxPath.Click += new RoutedEventHandler(_maxPath_Click);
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

        /// <summary>
        /// A maximize click maps to the Maximized request; what to do with it is up to the
        /// listener.
        /// </summary>
        private void _maxPath_Click(object sender, RoutedEventArgs e)
        {
            RaiseWindowStateChangedEvent(ControlStateEventArgs.WindowState.Maximized);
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
