/*
 * Implements a label the user can drag around its window. Left-button down, or entering with the
 * button pressed, captures the mouse; button up or leaving releases it. Each mouse move measures
 * the cursor's shift in window coordinates. While the button is pressed and the cursor is the
 * hand, that shift is stacked on the previous render transform. The position, transform and a
 * cursor-anchored rectangle are saved for the next move. The Diagram dependency property holds a
 * QCanvas.
 */
using MindFusion.Diagramming;
using MindFusion.Diagramming.Wpf;
using MindFusion.Diagramming.Wpf.Layout;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// Trash can label that can be dragged around the window
    /// </summary>
    [TemplatePart(Name = PART_Arrow, Type = typeof(Image))]
    [TemplatePart(Name = PART_Gar, Type = typeof(Image))]
    public class Garbage : Label
    {
        private const string PART_Arrow = "PART_Arrow";
        private const string PART_Gar = "PART_Gar";

        //垃圾桶
        Image garImage;

        //箭头
        Image arrowImage;

        /// <summary>
        /// Cursor position in window coordinates at the previous mouse move; the next move's
        /// translation is measured from it.
        /// </summary>
        private Point _preLocation;
        /// <summary>
        /// Render transform saved after each move; it becomes the first child of the next
        /// TransformGroup, so offsets accumulate.
        /// </summary>
        private Transform _preTransform;
        private List<DiagramNode> _lsRemoveHistory;
        public static readonly DependencyProperty DiagramProperty;

        /// <summary>
        /// Rectangle placed at the last cursor position with the label's actual size, exposed
        /// through CurrentRect.
        /// </summary>
        private Rect _currentRect;

        static Garbage()
        {
            // Registered with no metadata, so Diagram has no default value and stays null until
            // assigned.
            DiagramProperty = DependencyProperty.Register("Diagram", typeof(QCanvas), typeof(Garbage), null);
            // Points the default style key at Label, so this control picks up Label's theme style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Garbage), new FrameworkPropertyMetadata(typeof(Label)));
        }

        public Garbage()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Garbage class.
        /// </summary>
        /// <param name="diagram">Diagram this element belongs to</param>
        public Garbage(QCanvas diagram)
            : this()
        {
            Diagram = diagram;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            // Capturing here keeps mouse moves arriving during a drag that enters with the button
            // already held.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.CaptureMouse();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            this.ReleaseMouseCapture();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            this.ReleaseMouseCapture();
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            this.CaptureMouse();
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Window window = Window.GetWindow(this);
            Point curPoint = e.MouseDevice.GetPosition(window);

            // Example: previous point (100,50) and current point (110,45) give a translation of
            // (10,-5).
            TranslateTransform moved = new TranslateTransform(curPoint.X - _preLocation.X, curPoint.Y - _preLocation.Y);

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The hand cursor is only set by a move without the button pressed, so dragging
                // works only after the cursor has hovered here first.
                if (Cursor == Cursors.Hand)
                {
                    // Previous transform first, then the new shift, so the total offset is their
                    // sum; each drag move nests one more group level.
                    TransformGroup transformGroup = new TransformGroup();
                    if (_preTransform != null)
                        transformGroup.Children.Add(_preTransform);
                    transformGroup.Children.Add(moved);
                    RenderTransform = transformGroup;
                }
            }
            else
            {
                Point newPoint = window.TranslatePoint(curPoint, this);
                Cursor = Cursors.Hand;
            }
            // Updated on every move, hovering included, so a drag starts from the last seen point
            // instead of jumping.
            _preLocation = curPoint;
            _preTransform = RenderTransform;
            // Example: cursor at (120,80) with a 40 by 50 label gives Rect(120,80,40,50).
            _currentRect = new Rect(curPoint.X, curPoint.Y, ActualWidth, ActualHeight);
            base.OnMouseMove(e);


        }


        /// <summary>
        /// Gets or sets reference to the diagram.
        /// Walk around referencing to static reference of the Diagram
        /// </summary>
        public QCanvas Diagram
        {
            get { return (QCanvas)GetValue(DiagramProperty); }
            set { SetValue(DiagramProperty, value); }
        }

        /// <summary>
        /// Animates arrowImage's Canvas.Top from 0 to 5 every 800 ms, repeating forever; this only
        /// shows motion if the arrow sits in a Canvas.
        /// </summary>
        private void StartGargebaAni()
        {
            arrowImage.Visibility = Visibility.Visible;
            Storyboard storyboard = new Storyboard();
            DoubleAnimation arrowMove = new DoubleAnimation();
            arrowMove.From = 0;
            arrowMove.To = 5;
            arrowMove.Duration = TimeSpan.FromMilliseconds(800);
            arrowMove.RepeatBehavior = RepeatBehavior.Forever;
            Storyboard.SetTarget(arrowMove, arrowImage);
            Storyboard.SetTargetProperty(arrowMove, new PropertyPath("(Canvas.Top)"));
            storyboard.Children.Add(arrowMove);
            storyboard.Begin();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            AllowDrop = true;
        }

        public Rect CurrentRect
        {
            get
            {
                return _currentRect;
            }
        }
    }
}
