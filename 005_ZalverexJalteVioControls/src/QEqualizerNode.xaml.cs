/*
 * Shows an on/off gauge with a second pointer on a diagram node. Both constructors find two scales
 * by name, take the first pointer of each, and hook a label handler on the on/off scale. Both
 * pointer values and the Value property are written to and read from XML, and item state keeps
 * Value only. QEqualizerNodeBehavior creates these nodes on empty diagram space.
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

    public class QEqualizerNode : TemplatedNode
    {

        //The type object is typically stored in a static variable.
        private static readonly System.Type ThisType;
        /// <summary>
        /// FuelScale holds the scale found under the name ovalScale, whose pointer is the on/off
        /// switch; pointerScale carries the other pointer.
        /// </summary>
        private OvalScale FuelScale;//声明刻度
        private OvalScale pointerScale;
        private Pointer onOffPointer;//声明指针
        private Pointer miniPointer;//声明指针
        // Define a dependency property for the Value.
        public static readonly DependencyProperty ValueProperty;

        //In a static constructor, build your dependency property.
        static QEqualizerNode()
        {
            ThisType = typeof(QEqualizerNode);
            ValueProperty = DependencyProperty.Register(
                "Value",     // Name of the backup field
                typeof(double),   // Type of the property
                ThisType,     // Type of the parent element that The property applies to
                new PropertyMetadata(0.0d));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(ThisType,
                new FrameworkPropertyMetadata(ThisType));
        }

        public QEqualizerNode()
        {
            // The scales are found by template name, not by index, so renaming them in the
            // template breaks these lookups.
            pointerScale = this.FindFirstVisualChild<OvalScale>("pointerScale");
            FuelScale = this.FindFirstVisualChild<OvalScale>("ovalScale");
            miniPointer = pointerScale.Pointers[0];
            onOffPointer = FuelScale.Pointers[0];//通过刻度拿到的指针
            FuelScale.QueryLabelValue += FuelScale_QueryLabelValue;
        }

        /// <summary>
        /// Labels only the two switch positions: a label value of exactly 0 shows Off, exactly 1
        /// shows On, and all other ticks, such as 0.5, are blank.
        /// </summary>
        private void FuelScale_QueryLabelValue(object sender, QueryLabelValueEventArgs e)
        {
            if (e.CalculatedLabelValue == 0)
            {
                e.NewValue = "Off";
                return;
            }

            if (e.CalculatedLabelValue == 1)
            {
                e.NewValue = "On";
                return;
            }
            e.NewValue = "";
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
        /// Repeats the default constructor's lookups; only Value is copied, so neither pointer
        /// position is taken from the prototype.
        /// </summary>
        public QEqualizerNode(QEqualizerNode prototype)
            : base(prototype)
        {
            pointerScale = this.FindFirstVisualChild<OvalScale>("pointerScale");
            FuelScale = this.FindFirstVisualChild<OvalScale>("ovalScale");
            miniPointer = pointerScale.Pointers[0];
            onOffPointer = FuelScale.Pointers[0];
            FuelScale.QueryLabelValue += FuelScale_QueryLabelValue;
            this.Value = prototype.Value;
        }

        /// <summary>
        /// This empty override means the node adds no drawing of its own here.
        /// </summary>
        public override void Draw(DrawingContext graphics, RenderOptions options)
        {
        }
        protected override void SaveToXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.SaveToXml(xmlElement, context);
            // Both pointer readings are stored by key, and LoadFromXml reads them back by name, so
            // the read order there does not have to match this write order.
            context.WriteDouble(miniPointer.Value, "miniPointerValue", xmlElement);
            context.WriteDouble(onOffPointer.Value, "onOffPointerValue", xmlElement);
            context.WriteDouble(Value, "Value", xmlElement);
        }

        protected override void LoadFromXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.LoadFromXml(xmlElement, context);
            onOffPointer.Value = context.ReadDouble( "onOffPointerValue", xmlElement);
            miniPointer.Value = context.ReadDouble( "miniPointerValue", xmlElement);
            Value = context.ReadDouble("Value", xmlElement);
        }

        /* Item States */
        protected override DiagramItemState CreateState()
        {
            return new QEqualizerNodeState();
        }

        protected override void SaveState(DiagramItemState state)
        {
            // Only Value goes into item state; pointer positions are not part of it.
            base.SaveState(state);
            (state as QEqualizerNodeState).Value =
            this.Value;
        }

        protected override void RestoreState(DiagramItemState itemState)
        {
            base.RestoreState(itemState);
            QEqualizerNodeState state =
            itemState as QEqualizerNodeState;
            this.Value = state.Value;
        }
    }

    public class QEqualizerNodeBehavior : DrawNodesBehavior
    {
        public QEqualizerNodeBehavior(Diagram diagram) : base(diagram) { }

        protected override DiagramNode CreateNode()
        {
            return new QEqualizerNode();
        }

        public override InteractionState StartDraw(System.Windows.Point point)
        {
            // A press over an existing node returns null, so no new node is drawn there.
            if (Diagram.GetNodeAt(point) != null) return null;
            return base.StartDraw(point);
        }
    }

    public class QEqualizerNodeState : DiagramItemState
    {
        public double Value;
    }

}
