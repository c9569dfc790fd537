/*
 * Keeps one shared format bar that floats as an adorner beside whichever RichTextBox is being
 * edited. Callers get the single instance through GetInstance, then call ShowAdorner for a box and
 * HideAdorner to take the bar away. Showing the bar for a new box first hides it for the previous
 * one. Each show builds a fresh adorner and RichTextBoxFormatBar, connects the bar to the box
 * through its Target, and puts it in the box's adorner layer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Zalverex.JalteVio.Common;

namespace Zalverex.JalteVio.Controls
{
    public class RichTextBoxFormatBarManager
    {
        private RichTextBox _richTextBox;
        private UIElementAdorner<Control> _adorner;
        private IRichTextBoxFormatBar _toolbar;
        /// <summary>
        /// Created on the first GetInstance call and reused by every later call.
        /// </summary>
        private static RichTextBoxFormatBarManager instance;

        public UIElementAdorner<Control> BarAdorner
        {
            get { return this._adorner; }
        }

        private RichTextBoxFormatBarManager()
        {

        }
        public static RichTextBoxFormatBarManager GetInstance()
        {
            if (instance == null)
            {
                instance = new RichTextBoxFormatBarManager();
            }
            return instance;
        }

        /// <summary>
        /// Returns true when the adorner already has a parent or could be added to the box's
        /// adorner layer. Returns false when no adorner layer exists above the box, and then the
        /// bar is not attached.
        /// </summary>
        private bool VerifyAdornerLayer()
        {
            if (_adorner.Parent != null)
            {
                return true;
            }
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this._richTextBox);
            if (layer != null)
            {
                layer.Add(_adorner);
                return true;
            }
            return false;
        }

        //create the toolbar window for RichTextBoxFormatBar's show
        public void ShowAdorner(RichTextBox rtb)
        {
            if (_richTextBox != null) 
            {
                HideAdorner();
            }
            _richTextBox = rtb;
            _adorner = new UIElementAdorner<Control>(_richTextBox);
            _toolbar = new RichTextBoxFormatBar();
            _toolbar.Target = _richTextBox;
            VerifyAdornerLayer();
            // Runs after Target is set because the bar reads its state from the target's
            // selection.
            _toolbar.Update();
            Control control = _toolbar as Control;

            if (_adorner.Child == null)
            {
                _adorner.Child = control;
            }
            _adorner.Visibility = Visibility.Visible;
            // Places the bar just below the box: for an ActualHeight of 100 the top offset is 115.
            _adorner.SetOffsets(0, _richTextBox.ActualHeight + 15);
        }

        private void SetAdornerOffsets(Control c, double left, double top)
        {
            _adorner.SetOffsets(left, top);
        }
        public event Action<bool> HidedAdornerEvent; 
        public void HideAdorner()
        {
            try
            {
                // Only a visible adorner is hidden and removed, so a second call has no effect.
                if (_adorner.Visibility == Visibility.Visible)
                {
                    _adorner.SetOffsets(0, 0);
                    _adorner.Visibility = Visibility.Hidden;
                    try
                    {
                        AdornerLayer layer =
                            AdornerLayer.GetAdornerLayer(this._richTextBox);

                        // When the box has no adorners, this returns before HidedAdornerEvent is
                        // raised.
                        if (layer.GetAdorners(this._richTextBox).Length == 0)
                            return;
                        
                        layer.Remove(_adorner);
                    }
                    catch
                    {}
                    if (HidedAdornerEvent != null)
                    {
                        HidedAdornerEvent(true);
                    }
                }
            }
            catch
            {

            }
        }
    }
}
