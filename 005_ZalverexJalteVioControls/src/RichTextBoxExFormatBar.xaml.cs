using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Zalverex.JalteVio.Common;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// Provides user interface used to change formatting properties of text within
    /// a RichTextBox control.
    /// </summary>
    public partial class RichTextBoxFormatBar : System.Windows.Controls.UserControl, IRichTextBoxFormatBar
    {
        // RichTextBox property.
        #region RichTextBox property
        /// <summary>
        /// Gets or sets the RichTextBox control that the FormatBar applies to.
        /// </summary>
        public RichTextBox Target
        {
            get { return (RichTextBox)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }
        /// <summary>
        /// Identifies the Target dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetProperty = DependencyProperty.Register("Target", typeof(RichTextBox),
            typeof(RichTextBoxFormatBar), new PropertyMetadata(null, OnRichTextBoxPropertyChanged));
        private static void OnRichTextBoxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion RichTextBox property

        /// <summary>
        /// Returns an list of doubles representing the possible font size that can be shown in the UI.
        /// </summary>
        // Right now we are returning doubles since this is what is needed by the UI to display the
        // possible font sizes as possible options that the user can set.
        public static double[] FontSize
        {
            get
            {
                // Sizes run in ascending order, and each call returns a new array. They step by 1
                // from 3 to 6, by 0.5 to 14, by 1 to 20, by 2 to 40, by 4 to 80 and by 8 to 144.
                return new double[] {3.0,4.0, 5.0, 6.0, 6.5, 7.0, 7.5, 8.0, 8.5,9.0,9.5, 10.0, 10.5, 11.0, 11.5, 12.0, 12.5, 13.0, 13.5, 14.0, 15.0, 16.0, 17.0, 18.0, 19.0, 20.0, 22.0, 24.0, 26.0, 28.0, 30.0, 32.0, 34.0, 36.0, 38.0, 40.0, 44.0, 48.0, 52.0, 56.0, 60.0, 64.0, 68.0, 72.0, 76.0, 80.0, 88.0, 96.0, 104.0, 112.0, 120.0, 128.0, 136.0, 144.0 };
            }
        }

        /// <summary>
        /// Holds the last non-empty selection reported by the target; empty selections never
        /// replace it.
        /// </summary>
        private TextSelection currentTextSelected;

        public TextSelection CurrentTextSelected
        {
            get { return currentTextSelected; }
            set { currentTextSelected = value; }
        }

        /// <summary>
        /// Initializes a new instance of the RichTextBoxFormatBar class.
        /// </summary>
        /// <remarks>
        /// Use the Target property to attach this RichTextBoxFormatBar to an instance of a
        /// RichTextBox control.
        /// </remarks>
        public RichTextBoxFormatBar()
        {
            InitializeComponent();

            // Update reads Target, so Target must be set before the bar is loaded; the manager
            // sets it right after construction.
            this.Loaded += new RoutedEventHandler(FormatToolbar_Loaded);

            // Families are sorted by their Source name.
            _cmbFontFamilies.ItemsSource = from fontFamily in Fonts.SystemFontFamilies orderby fontFamily.Source select fontFamily;
            _cmbFontSizes.ItemsSource = FontSize;

            InitText();
        }

        private void InitText()
        {
            _dragWidget.ToolTip = ResService.GetString("CLICK_TO_DRAG");
            _cmbFontFamilies.ToolTip = ResService.GetString("FONT_FAMILY");   
             _cmbFontSizes.ToolTip = ResService.GetString("FONT_SIZE");
            _btnBullets.ToolTip = ResService.GetString("BULLETS");
            _btnNumbers.ToolTip = ResService.GetString("NUMBERING");
            _btnBold.ToolTip = ResService.GetString("BOLD");
            _btnItalic.ToolTip = ResService.GetString("ITALIC");
            _btnUnderline.ToolTip = ResService.GetString("UNDERLINE");
            _btnAlignLeft.ToolTip = ResService.GetString("ALIGN_LEFT");
            _btnAlignCenter.ToolTip = ResService.GetString("ALIGN_CENTER");
            _btnAlignRight.ToolTip = ResService.GetString("ALIGN_RIGHT");
            _cmbFontBackgroundColor.ToolTip = ResService.GetString("TEXT_HIGHLIGHT_COLOR");
            _cmbFontColor.ToolTip = ResService.GetString("FONT_COLOR");
            _btnOsk.ToolTip = ResService.GetString("SOFT_KEYBOARD");
        }

        #region IFormatBar Members
        private void FontColor_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            Color c = e.NewValue;
            ApplyPropertyValueToSelectedText(TextElement.ForegroundProperty, new SolidColorBrush(c));
            SetTargetFocused();
        }
        private void FontBackgroundColor_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            Color c = e.NewValue;
            ApplyPropertyValueToSelectedText(TextElement.BackgroundProperty, new SolidColorBrush(c));
            SetTargetFocused();        
        }
       
        private void FormatToolbar_Loaded(object sender, RoutedEventArgs e)
        {
            // Syncs the controls with the current selection first, then follows later selections
            // reported through TextSelectedStyle.
            Update();
            Target.TextSelectedStyle += new Action<TextSelection>(Target_TextSelectedStyle);
        }

        private void Target_TextSelectedStyle(TextSelection selection)
        {
            // Empty selections and selections without text are ignored, so the bar keeps showing
            // the formatting of the last selection that had text.
            if(selection.IsEmpty == false && selection.Text != string.Empty)
            {
            currentTextSelected = selection;
            Update();
            }
        }

        private void Target_TextChanged(TextChangedEventArgs e)
        {
            // when rtb'sSelection is empty,it meaning the cursor is inserter input
            if (Target.Selection.IsEmpty)
            {
                foreach (TextChange change in e.Changes)
                {
                    TextPointer start = Target.Document.ContentStart;
                    for (int i = 0; i < change.AddedLength; i++)
                    {
                        TextPointer pointer = start.GetPositionAtOffset(change.Offset + i + 1);
                        TextPointerContext context = pointer.GetPointerContext(LogicalDirection.Backward);
                        //whenever textchanged, set the new input character style
                        if (context == TextPointerContext.ElementStart) //when typed a new paragraph character
                        {
                            DependencyObject element = pointer.GetAdjacentElement(LogicalDirection.Backward);
                            if (element.GetType() == typeof(Run))
                            {
                                ((Run)element).FontSize = (double)_cmbFontSizes.SelectedValue;

                                 Run run = element as Run;
                                 FontFamily fontFamily = _cmbFontFamilies.SelectedItem as FontFamily;
                                 ((Run)(run)).FontFamily = fontFamily;
                            }
                        }
                        else if (context == TextPointerContext.Text && pointer.Parent is Run)//just typed a new character in current paragraph
                        {
                            Run run = pointer.Parent as Run;
                            if (run.FontSize != (double)_cmbFontSizes.SelectedValue)
                            {
                                Target.Selection.Select(pointer, pointer.GetNextInsertionPosition(LogicalDirection.Backward));
                                Target.Selection.ApplyPropertyValue(Control.FontSizeProperty, _cmbFontSizes.SelectedValue);
                                Target.Selection.Select(pointer, pointer);
                            }

                            FontFamily fontFamily = _cmbFontFamilies.SelectedItem as FontFamily;
                            if (run.FontFamily!= fontFamily)
                            {
                                Target.Selection.Select(pointer, pointer.GetNextInsertionPosition(LogicalDirection.Backward));
                                Target.Selection.ApplyPropertyValue(Control.FontFamilyProperty, fontFamily);
                                Target.Selection.Select(pointer, pointer);
                            }
                        }
                    }
                }
            }           
        }        

        private void FontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // AddedItems is empty when the box's selection is cleared; nothing is applied then.
            if (e.AddedItems.Count == 0)
                return;
            // Items come from the constructor's FontFamily query, so the cast holds. Setting
            // SelectedItem in UpdateSelectedFontFamily also raises this handler, which writes the
            // selection's own family back and refocuses the target.
            FontFamily fontFamily = (FontFamily)e.AddedItems[0];
            ApplyPropertyValueToSelectedText(TextElement.FontFamilyProperty, fontFamily);
            SetTargetFocused();
        }

        private void FontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Empty when UpdateSelectedFontSize clears the box for a mixed-size selection, so
            // nothing is applied.
            if (e.AddedItems.Count == 0)
                return;
            // The item is a boxed double from FontSize, the type FontSizeProperty expects.
            ApplyPropertyValueToSelectedText(TextElement.FontSizeProperty, e.AddedItems[0]);
            SetTargetFocused();
        }

        private void Bullets_Clicked(object sender, RoutedEventArgs e)
        {
            // Bullets and numbering are exclusive. When this click leaves both checked, the
            // numbering toggle is cleared.
            if (BothSelectiionListsAreChecked() == true)
            {
                _btnNumbers.IsChecked = false;
            }

            Target.IsAlign = true;
            SetTargetFocused();

        }

        private void Numbers_Clicked(object sender, RoutedEventArgs e)
        {
            // Same rule as for bullets: the bullet toggle is cleared when both end up checked.
            if (BothSelectiionListsAreChecked() == true)
            {
                _btnBullets.IsChecked = false;
            }

            Target.IsAlign = true;
            SetTargetFocused();
        }

        private void DragWidget_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            ProcessMove(e);
        }

        /// <summary>
        /// Method is used to determine if the user has enabled both bullets and numbered lists.
        /// </summary>
        /// <returns>Returns a Boolean value that represents if both selections list have been selected.</returns>
        private bool BothSelectiionListsAreChecked()
        {
            // True only when both toggles are checked; a null state counts as unchecked.
            if (_btnBullets.IsChecked.GetValueOrDefault())
                return _btnNumbers.IsChecked.GetValueOrDefault();
            return false;
        }

        /// <summary>
        /// Method is used to apply the given value to the RichTextBox control.
        /// </summary>
        /// <param name="formattingProperty">The property that is being changed.</param>
        /// <param name="value">The value that will be set to the property.</param>
        private void ApplyPropertyValueToSelectedText(DependencyProperty formattingProperty, object value)
        {
            // A null value is never applied to the selection; the target is only asked to adjust
            // its height.
            if (value == null)
            {
                Target.AdjustHeight();
                return;
            }
            Target.Selection.ApplyPropertyValue(formattingProperty, value);
        }       

        private void ProcessMove(System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(Target);
            // Takes the first adorner on Target as the bar's adorner.
            Adorner adorner = layer.GetAdorners(Target)[0];
            UIElementAdorner<Control> uiea = adorner as UIElementAdorner<Control>;
            // Drag deltas add to the current offsets, so the bar follows the thumb. Offsets (0,
            // 55) moved by (10, -5) become (10, 50).
            uiea.SetOffsets(uiea.OffsetLeft + e.HorizontalChange,
            uiea.OffsetTop + e.VerticalChange);
        }

        /// <summary>
        /// Updates item on the RichTextBoxFormatBar depending on the current cursor context.
        /// </summary>
        public void Update()
        {
            // Each step reads Target.Selection. Changing a combo selection here raises its
            // SelectionChanged handler, which writes that value back to the text.
            UpdateSelectedFontFamily();
            UpdateSelectedFontSize();
            UpdateToggleButtonState();
            UpdateSelectionListType();
            UpdateFontColor();
            UpdateFontBackgroundColor();
        }

        /// <summary>
        /// Method is used to update the toggle button on the format bar depending on the formatting
        /// of the text in the RichTextBox control.
        /// </summary>
        private void UpdateToggleButtonState()
        {
            UpdateItemCheckedState(_btnBold, TextElement.FontWeightProperty, FontWeights.Bold);
            UpdateItemCheckedState(_btnItalic, TextElement.FontStyleProperty, FontStyles.Italic);
            UpdateItemCheckedState(_btnUnderline, Inline.TextDecorationsProperty, TextDecorations.Underline);

            //right,center,left
            UpdateItemCheckedState(_btnAlignLeft, Block.TextAlignmentProperty, TextAlignment.Left);
            // Each alignment button is checked on its own. A selection spanning paragraphs of
            // different alignment leaves all three unchecked.
            UpdateItemCheckedState(_btnAlignRight, Block.TextAlignmentProperty, TextAlignment.Right);
            UpdateItemCheckedState(_btnAlignCenter, Block.TextAlignmentProperty, TextAlignment.Center);
        }

        /// <summary>
        /// Methods checks or unchecks a toggle button on the format bar depending on the value of the given
        /// dependency property.
        /// </summary>
        /// <param name="button">Represents the toggle button that will be checked or unchecked.</param>
        /// <param name="formattingproperty">Represents the dependency property that will be checked.</param>
        /// <param name="value">Represents the value that will be checked.</param>
        private void UpdateItemCheckedState(System.Windows.Controls.Primitives.ToggleButton button, DependencyProperty formattingproperty, object value)
        {
            object currentValue = Target.Selection.GetPropertyValue(formattingproperty);
            // GetPropertyValue returns UnsetValue when the selection mixes values, so a partly
            // bold selection leaves Bold unchecked.
            button.IsChecked = (currentValue != DependencyProperty.UnsetValue) && (currentValue != null) && currentValue.Equals(value);
        }

        /// <summary>
        /// Method is used to update the Font Family of the combo box.
        /// </summary>
        private void UpdateSelectedFontFamily()
        {
            object value = Target.Selection.GetPropertyValue(TextElement.FontFamilyProperty);
            // Mixed families give UnsetValue, and the box then keeps its previous choice instead
            // of clearing.
            FontFamily fontFamily = value == DependencyProperty.UnsetValue ? null : (FontFamily)value;
            if (fontFamily != null) _cmbFontFamilies.SelectedItem = fontFamily;
        }

        /// <summary>
        /// Method is used to update the Font Size of a selected portion of text, to be used
        /// in the combo box.
        /// </summary>
        private void UpdateSelectedFontSize()
        {
            object value = Target.Selection.GetPropertyValue(TextElement.FontSizeProperty);
            // Mixed sizes clear the box. A size not listed in FontSize, such as 21, also leaves
            // nothing selected.
            _cmbFontSizes.SelectedValue = value == DependencyProperty.UnsetValue ? null : value;
        }

        /// <summary>
        /// Method is used to determine which type of list that the user is currently in and
        /// will check the isChecked property on the toggle button depending on list type.
        /// </summary>
        private void UpdateSelectionListType()
        {
            // Both toggles are cleared first, so only a selection inside a single list can check
            // one of them.
            _btnBullets.IsChecked = false;
            _btnNumbers.IsChecked = false;
            Paragraph startParagraph = Target.Selection.Start.Paragraph;
            Paragraph endParagraph = Target.Selection.End.Paragraph;
            // Start and end must lie in list items of the same List. A selection over two lists or
            // over plain paragraphs checks neither toggle.
            if (startParagraph != null && endParagraph != null && startParagraph.Parent is ListItem && endParagraph.Parent is ListItem && ((ListItem)startParagraph.Parent).List == ((ListItem)endParagraph.Parent).List)
            {
                TextMarkerStyle markerStyle = ((ListItem)startParagraph.Parent).List.MarkerStyle;
                // Only Disc maps to bullets and only Decimal to numbers; any other marker style
                // leaves both unchecked.
                if (markerStyle == TextMarkerStyle.Disc)
                {
                    _btnBullets.IsChecked = true;
                }
                else if (markerStyle == TextMarkerStyle.Decimal)
                {
                    _btnNumbers.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Method is used to update the font color of a text based on the current text selection.
        /// </summary>
        private void UpdateFontColor()
        {
            object currentValue = Target.Selection.GetPropertyValue(TextElement.ForegroundProperty);
            // A selection with mixed colours shows as black.
            Color selectedColor = currentValue == DependencyProperty.UnsetValue ? Colors.Black: ((SolidColorBrush)currentValue).Color;
            _cmbFontColor.SelectedColor = selectedColor;
        }

        /// <summary>
        /// Method is used to update the font background color of a text based on the current selection.
        /// </summary>
        private void UpdateFontBackgroundColor()
        {
            object currentValue = Target.Selection.GetPropertyValue(TextElement.BackgroundProperty);
            // Null (no background set) and mixed backgrounds both show as transparent.
            Color selectedBackgroundColor = currentValue == null || currentValue == DependencyProperty.UnsetValue ? Colors.Transparent : ((SolidColorBrush)currentValue).Color;
            _cmbFontBackgroundColor.SelectedColor = selectedBackgroundColor;
        }
     
        /// <summary>
        /// Unlike SetTargetFocused, this also captures the mouse to Target, so mouse input goes to
        /// the text box until the capture is released.
        /// </summary>
        public void setTargetFocus()
        {
            if (Target != null)
            {
                Target.Focus();
                Mouse.Capture(Target);
            }
        }
        /// <summary>
        /// Returns keyboard focus to the text box after a toolbar action, so typing continues in
        /// the edited text.
        /// </summary>
        private void SetTargetFocused()
        {
            if (Target != null)
            {
                Target.Focus();
            }
        }
        #endregion
       
        /// <summary>
        /// These buttons only hand focus back to the text box.
        /// </summary>
        private void ToolCommon_Click(object sender, RoutedEventArgs e)
        {
            SetTargetFocused();
        }

        private void _btnOsk_Click(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();


            // From OS version 6.2 on, osk.exe is started from the system folder. Earlier versions
            // use a copy under the application folder chosen by OS bitness, not process bitness,
            // so a 32-bit process on a 64-bit OS gets OSK64\osk.exe.
            Version version = Environment.OSVersion.Version;
            string filename;
            Version defaultVersion = new Version("6.2");
            if (version.CompareTo(defaultVersion) >= 0)
            {
                filename = (Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\osk.exe");
            }
            else if (Environment.Is64BitOperatingSystem)
            {
                filename = AppDomain.CurrentDomain.BaseDirectory + "OSK64\\osk.exe";
            }
            else
            {
                filename = AppDomain.CurrentDomain.BaseDirectory + "OSK32\\osk.exe";
            }
            startInfo.FileName = filename;

            // A failed start is logged and not rethrown, and focus still returns to the text box.
            try
            {
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
            SetTargetFocused();
        }


    }
}
