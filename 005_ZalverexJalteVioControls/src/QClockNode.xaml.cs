/*
 * Shows a live analog clock on a diagram node. InitParts takes the hour, minute and second
 * pointers from the first scale of the clock gauge. It then starts a DispatcherTimer that reads
 * the local time every tenth of a second and moves the three pointers. Each instance, copies
 * included, gets its own running timer. Pointer values and the Value property go to and from XML,
 * and item state holds Value only.
 */
namespace Zalverex.JalteVio.Controls
{
    using MindFusion.Diagramming.Wpf;
    using MindFusion.Diagramming.Wpf.Behaviors;
    using MindFusion.Gauges.Wpf;
    using Zalverex.JalteVio.Common;
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Xml;
    using WPFMediaKit;
    using RenderOptions = MindFusion.Diagramming.Wpf.RenderOptions;

    [TemplatePart(Name = "hourHand", Type = typeof(Pointer))]
    [TemplatePart(Name = "minuteHand", Type = typeof(Pointer))]
    [TemplatePart(Name = "secondHand", Type = typeof(Pointer))]
    public class QClockNode : TemplatedNode
    {
        //The type object is typically stored in a static variable.
        private static readonly System.Type ThisType;
        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher thread it was created on, so the tick
        /// handler can set pointer values directly.
        /// </summary>
        private DispatcherTimer timer;
        private Pointer hourHand = null;
        private Pointer minuteHand = null;
        private Pointer secondHand = null;
        private OvalGauge x = null;
        // Define a dependency property for the Value.
        public static readonly DependencyProperty ValueProperty;

        //In a static constructor, build your dependency property.
        static QClockNode()
        {
            ThisType = typeof(QClockNode);
            ValueProperty = DependencyProperty.Register(
                "Value",     // Name of the backup field
                typeof(double),   // Type of the property
                ThisType,     // Type of the parent element that The property applies to
                new PropertyMetadata(0.0d));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(ThisType,
                new FrameworkPropertyMetadata(ThisType));
        }

        public QClockNode()
        {
            InitParts();
        }

        private void InitParts()
        {
            x = this.FindFirstVisualChild<OvalGauge>("clock");
            OvalScale clockScale = x.Items[0] as OvalScale;
            // Pointer order on the scale is fixed by the template: index 0 is the hour hand, 1 the
            // minute hand and 2 the second hand.
            hourHand = clockScale.Pointers[0];
            minuteHand = clockScale.Pointers[1];
            secondHand = clockScale.Pointers[2];
            timer = new DispatcherTimer();
            // A 0.1 second interval keeps the hands within a tenth of a second of the system
            // clock. The second hand still jumps once per second because it uses whole seconds.
            timer.Interval = TimeSpan.FromSeconds(0.1);
            timer.Tick += timer_Tick;
            timer.Start();
            timer.IsEnabled = true;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // All three hands use a 0–60 dial. Hours are multiplied by 5 so that twelve hours fill
            // the dial, then wrapped with % 60 for the afternoon. At 15:30:00, TotalHours is 15.5,
            // 15.5 × 5 = 77.5, and 77.5 % 60 = 17.5, halfway between the 3 and 4 marks. For the
            // minute hand, TotalMinutes 930 % 60 gives 30, and Seconds gives 0.
            TimeSpan timeSpan = DateTime.Now.TimeOfDay;
            hourHand.Value = (timeSpan.TotalHours * 5) % 60;
            minuteHand.Value = timeSpan.TotalMinutes % 60;
            secondHand.Value = timeSpan.Seconds;
            timer.IsEnabled = true;
        }

        public double Value
        {
            get
            {
                return (double)GetValue(ValueProperty);
            }
            set
            {
                base.SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Copy constructor: InitParts starts a fresh timer, so the copy shows the current time
        /// rather than the prototype's hands; only Value is copied.
        /// </summary>
        public QClockNode(QClockNode prototype)
            : base(prototype)
        {
            InitParts();
            this.Value = prototype.Value;
        }

        public override void Draw(DrawingContext graphics, RenderOptions options)
        {
        }

        protected override void SaveToXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.SaveToXml(xmlElement, context);
            // Hand positions are saved and loaded under these keys, and the running timer sets the
            // hands to the current time again on its next tick.
            context.WriteDouble(hourHand.Value, "hourValue", xmlElement);
            context.WriteDouble(minuteHand.Value, "minuteValue", xmlElement);
            context.WriteDouble(secondHand.Value, "secondValue", xmlElement);
            context.WriteDouble(Value, "Value", xmlElement);
        }

        protected override void LoadFromXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.LoadFromXml(xmlElement, context);
            hourHand.Value = context.ReadDouble( "hourValue", xmlElement);
            minuteHand.Value = context.ReadDouble( "minuteValue", xmlElement);
            secondHand.Value = context.ReadDouble( "secondValue", xmlElement);
            Value = context.ReadDouble("Value", xmlElement);
        }

        /* Item States */
        protected override DiagramItemState CreateState()
        {
            return new QClockNodeState();
        }

        protected override void SaveState(DiagramItemState state)
        {
            base.SaveState(state);
            (state as QClockNodeState).Value =
            this.Value;
        }

        protected override void RestoreState(DiagramItemState itemState)
        {
            base.RestoreState(itemState);
            QClockNodeState state =
            itemState as QClockNodeState;
            this.Value = state.Value;
        }
    }

    public class QClockNodeBehavior : DrawNodesBehavior
    {
        public QClockNodeBehavior(Diagram diagram) : base(diagram) { }

        protected override DiagramNode CreateNode()
        {
            return new QClockNode();
        }

        public override InteractionState StartDraw(System.Windows.Point point)
        {
            // Drawing starts only on empty diagram space; a press on an existing node returns
            // null.
            if (Diagram.GetNodeAt(point) != null) return null;
            return base.StartDraw(point);
        }
    }

    public class QClockNodeState : DiagramItemState
    {
        public double Value;
    }

}
