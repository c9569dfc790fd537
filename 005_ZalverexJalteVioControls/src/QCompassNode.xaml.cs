/*
 * Shows a compass gauge on a diagram node and labels its scale with compass points. Both
 * constructors find the gauge, take its second item as the scale and that scale's first pointer,
 * and hook the label handler. The pointer value and the Value property are saved to and loaded
 * from XML, and item state records Value only. QCompassNodeBehavior creates these nodes when
 * drawing starts on empty diagram space.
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

    public class QCompassNode : TemplatedNode
    {

        //The type object is typically stored in a static variable.
        private static readonly System.Type ThisType;
        /// <summary>
        /// Holds the gauge's item 1 scale, whose labels become compass points.
        /// </summary>
        private OvalScale FuelScale;//声明刻度
        private OvalGauge ovalGauge;
        private Pointer pointer;//声明指针
        // Define a dependency property for the Value.
        public static readonly DependencyProperty ValueProperty;

        //In a static constructor, build your dependency property.
        static QCompassNode()
        {
            ThisType = typeof(QCompassNode);
            ValueProperty = DependencyProperty.Register(
                "Value",     // Name of the backup field
                typeof(double),   // Type of the property
                ThisType,     // Type of the parent element that The property applies to
                new PropertyMetadata(0.0d));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(ThisType,
                new FrameworkPropertyMetadata(ThisType));
        }

        public QCompassNode()
        {
            // Item 1 must be an OvalScale in the template; otherwise the as cast gives null and
            // the next line throws.
            ovalGauge = this.FindFirstVisualChild<OvalGauge>("ovalGauge");
            FuelScale = ovalGauge.Items[1] as OvalScale;//通过外壳拿到刻度
            pointer = FuelScale.Pointers[0];//通过刻度拿到的指针
            FuelScale.QueryLabelValue += FuelScale_QueryLabelValue;
        }

        /// <summary>
        /// Maps each label value that is an exact multiple of 45 from 0 to 315 to a compass point:
        /// 0 is N, 90 E, 180 S and 270 W, with NE, SE, SW and NW in between. Any other tick, such
        /// as 30 or 360, gets an empty label. The comparison is exact equality, so a tick computed
        /// as 44.999 stays blank.
        /// </summary>
        private void FuelScale_QueryLabelValue(object sender, QueryLabelValueEventArgs e)
        {
            if (e.CalculatedLabelValue == 0)
            {
                e.NewValue = "N";
                return;
            }
            if (e.CalculatedLabelValue == 45)
            {
                e.NewValue = "NE";
                return;
            }
            if (e.CalculatedLabelValue == 90)
            {
                e.NewValue = "E";
                return;
            }
            if (e.CalculatedLabelValue == 135)
            {
                e.NewValue = "SE";
                return;
            }
            if (e.CalculatedLabelValue == 180)
            {
                e.NewValue = "S";
                return;
            }
            if (e.CalculatedLabelValue == 225)
            {
                e.NewValue = "SW";
                return;
            }
            if (e.CalculatedLabelValue == 270)
            {
                e.NewValue = "W";
                return;
            }
            if (e.CalculatedLabelValue == 315)
            {
                e.NewValue = "NW";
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
        /// Repeats the default constructor's part lookup and handler hookup, so a change to either
        /// must be mirrored in the other. Only Value is copied from the prototype, not the pointer
        /// position.
        /// </summary>
        public QCompassNode(QCompassNode prototype)
            : base(prototype)
        {
            ovalGauge = this.FindFirstVisualChild<OvalGauge>("ovalGauge");
            FuelScale = ovalGauge.Items[1] as OvalScale;
            pointer = FuelScale.Pointers[0];
            FuelScale.QueryLabelValue += FuelScale_QueryLabelValue;
            this.Value = prototype.Value;
        }

        public override void Draw(DrawingContext graphics, RenderOptions options)
        {
        }
        protected override void SaveToXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.SaveToXml(xmlElement, context);
            // The pointer reading is stored under its own key, separate from Value, and
            // LoadFromXml reads it back by the same name.
            context.WriteDouble(pointer.Value, "pointerValue", xmlElement);
            context.WriteDouble(Value, "Value", xmlElement);
        }

        protected override void LoadFromXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.LoadFromXml(xmlElement, context);
            pointer.Value = context.ReadDouble( "pointerValue", xmlElement);
            Value = context.ReadDouble("Value", xmlElement);
        }

        /* Item States */
        protected override DiagramItemState CreateState()
        {
            return new QCompassNodeState();
        }

        protected override void SaveState(DiagramItemState state)
        {
            // Item state holds only Value; the state object must be the QCompassNodeState made by
            // CreateState.
            base.SaveState(state);
            (state as QCompassNodeState).Value =
            this.Value;
        }

        protected override void RestoreState(DiagramItemState itemState)
        {
            base.RestoreState(itemState);
            QCompassNodeState state =
            itemState as QCompassNodeState;
            this.Value = state.Value;
        }
    }

    public class QCompassNodeBehavior : DrawNodesBehavior
    {
        public QCompassNodeBehavior(Diagram diagram) : base(diagram) { }

        protected override DiagramNode CreateNode()
        {
            return new QCompassNode();
        }

        public override InteractionState StartDraw(System.Windows.Point point)
        {
            // Returns null when the point is on an existing node, so new nodes are not drawn on
            // top of others.
            if (Diagram.GetNodeAt(point) != null) return null;
            return base.StartDraw(point);
        }
    }

    public class QCompassNodeState : DiagramItemState
    {
        public double Value;
    }

}
