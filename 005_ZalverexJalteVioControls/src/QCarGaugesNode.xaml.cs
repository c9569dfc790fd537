/*
 * Shows speed, fuel and oil gauges on a diagram node, each driven by its own slider from the
 * node's template. Both constructors run InitParts, which finds the sliders, gauges, scales and
 * pointers and subscribes the sliders' ValueChanged events, so moving a slider moves the matching
 * pointer. Slider positions and the Value dependency property are written to and read from XML,
 * while item state captures Value alone. QCarGaugesNodeBehavior creates these nodes when drawing
 * starts on empty diagram space.
 */
namespace Zalverex.JalteVio.Controls
{
    using MindFusion.Diagramming.Wpf;
    using MindFusion.Diagramming.Wpf.Behaviors;
    using MindFusion.Gauges.Wpf;
    using Zalverex.JalteVio.Common;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Xml;
    using RenderOptions = MindFusion.Diagramming.Wpf.RenderOptions;

    public class QCarGaugesNode : TemplatedNode
    {

        //The type object is typically stored in a static variable.
        private static readonly System.Type ThisType;
        /// <summary>
        /// These scales, gauges, pointers and sliders are template parts cached by InitParts; every
        /// handler and both XML methods assume they are already set.
        /// </summary>
        private OvalScale FuelScale;//声明刻度
        private OvalScale SpeedScale;
        private OvalScale OilScale;
        private OvalGauge ovalGauge;
        private OvalGauge OilGauge;
        private Pointer FuelPointer;//声明指针
        private Pointer SpeedPointer;
        private Pointer OilPointer;
        private Slider speedSlider;//声名控件
        private Slider fuelSlider;//声名控件
        private Slider oilSlider;
        // Define a dependency property for the Value.
        public static readonly DependencyProperty ValueProperty;
        //In a static constructor, build your dependency property.
        static QCarGaugesNode()
        {
            ThisType = typeof(QCarGaugesNode);
            ValueProperty = DependencyProperty.Register(
                "Value",     // Name of the backup field
                typeof(double),   // Type of the property
                ThisType,     // Type of the parent element that The property applies to
                new PropertyMetadata(0.0d));
            // Overriding the default style key makes WPF look up the implicit style keyed by this
            // type rather than the base type's, so this node gets its own template.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(ThisType,
                new FrameworkPropertyMetadata(ThisType));
        }

        public QCarGaugesNode()
        {
            InitParts();
        }

        private void InitParts()
        {
            speedSlider = this.FindFirstVisualChild<Slider>("SpeedSlider");//查找控件
            fuelSlider = this.FindFirstVisualChild<Slider>("FuelSlider");
            oilSlider = this.FindFirstVisualChild<Slider>("OilSlider");
            speedSlider.ValueChanged += speedSlider_ValueChanged;  //添加控件事件
            fuelSlider.ValueChanged += fuelSlider_ValueChanged;
            oilSlider.ValueChanged += oilSlider_ValueChanged;
            ovalGauge = this.FindFirstVisualChild<OvalGauge>("ovalGauge");
            // The indexes into Items and Children follow the template's layout: the fuel scale is
            // the first child of a Grid at item 1, the speed scale is item 3, and the oil scale is
            // item 1 of the second gauge. If the template reorders them, the as casts give null
            // and the next member access throws.
            Grid FuelFunction = ovalGauge.Items[1] as Grid;
            FuelScale = FuelFunction.Children[0] as OvalScale;//通过外壳拿到刻度
            FuelPointer = FuelScale.Pointers[0];//通过刻度拿到的指针
            SpeedScale = ovalGauge.Items[3] as OvalScale;
            SpeedPointer = SpeedScale.Pointers[0];
            // Only the fuel scale gets replaced labels; the speed and oil scales are not hooked.
            FuelScale.QueryLabelValue += FuelScale_QueryLabelValue;
            OilGauge = this.FindFirstVisualChild<OvalGauge>("OilGauge");
            OilScale = OilGauge.Items[1] as OvalScale;
            OilPointer = OilScale.Pointers[0];
        }

        /// <summary>
        /// Each slider handler copies the new slider value straight into its pointer with no
        /// scaling, so a slider and its scale must share the same range for the pointer to follow
        /// the thumb.
        /// </summary>
        private void oilSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            OilPointer.Value = e.NewValue;
        }

        private void fuelSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)//为滑块赋值的事件
        {
            FuelPointer.Value = e.NewValue;
        }

        private void speedSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SpeedPointer.Value = e.NewValue;
        }


        /// <summary>
        /// Replaces the computed tick labels: a label value of exactly 0 shows E, exactly 100 shows
        /// F, and every other tick gets an empty string. On a 0–100 scale, ticks at 25, 50 and 75
        /// show blank, so only the two ends are labelled.
        /// </summary>
        private void FuelScale_QueryLabelValue(object sender, QueryLabelValueEventArgs e)
        {
            if (e.CalculatedLabelValue == 0)
            {
                e.NewValue = "E";
                return;
            }
            if (e.CalculatedLabelValue == 100)
            {
                e.NewValue = "F";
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
        /// Copy constructor: it builds its own parts through InitParts, then copies the slider
        /// positions. Assigning a slider's Value raises ValueChanged when the value differs, which
        /// moves the matching pointer as well.
        /// </summary>
        public QCarGaugesNode(QCarGaugesNode prototype)
            : base(prototype)
        {
            InitParts();
            speedSlider.Value = prototype.speedSlider.Value;
            fuelSlider.Value = prototype.fuelSlider.Value;
            oilSlider.Value = prototype.oilSlider.Value;
            this.Value = prototype.Value;
        }

        public override void Draw(DrawingContext graphics, RenderOptions options)
        {
        }
        protected override void SaveToXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.SaveToXml(xmlElement, context);
            // These keys must match the ones read in LoadFromXml; pointers are not stored
            // separately because the slider values stand for them.
            context.WriteDouble(speedSlider.Value, "speedSliderValue", xmlElement);
            context.WriteDouble(fuelSlider.Value, "fuelSliderValue", xmlElement);
            context.WriteDouble(oilSlider.Value, "oilSliderValue", xmlElement);
            context.WriteDouble(Value, "Value", xmlElement);
        }
        protected override void LoadFromXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.LoadFromXml(xmlElement, context);
            // Each pointer is set directly as well as through its slider. ValueChanged fires only
            // when the slider value actually changes, so a saved value equal to the slider's
            // current value would otherwise leave the pointer where it was.
            SpeedPointer.Value = context.ReadDouble( "speedSliderValue", xmlElement);
            speedSlider.Value = context.ReadDouble("speedSliderValue", xmlElement);
            FuelPointer.Value = context.ReadDouble( "fuelSliderValue", xmlElement);
            fuelSlider.Value = context.ReadDouble("fuelSliderValue", xmlElement);
            OilPointer.Value = context.ReadDouble("oilSliderValue", xmlElement);
            oilSlider.Value = context.ReadDouble("oilSliderValue", xmlElement);
            Value = context.ReadDouble("Value", xmlElement);
        }
        /* Item States */
        protected override DiagramItemState CreateState()
        {
            return new QCarGaugesNodeState();
        }

        /// <summary>
        /// Item state holds only Value, not the slider positions; the state object must be the one
        /// made by CreateState, or the as cast gives null.
        /// </summary>
        protected override void SaveState(DiagramItemState state)
        {
            base.SaveState(state);
            (state as QCarGaugesNodeState).Value =
            this.Value;
        }

        protected override void RestoreState(DiagramItemState itemState)
        {
            base.RestoreState(itemState);
            QCarGaugesNodeState state =
            itemState as QCarGaugesNodeState;
            this.Value = state.Value;
        }
    }

    public class QCarGaugesNodeBehavior : DrawNodesBehavior
    {
        public QCarGaugesNodeBehavior(Diagram diagram) : base(diagram) { }

        protected override DiagramNode CreateNode()
        {
            return new QCarGaugesNode();
        }

        public override InteractionState StartDraw(System.Windows.Point point)
        {
            // Returns null when the point lands on an existing node, so drawing starts only on
            // empty space, and the base behavior then gets its node from CreateNode.
            if (Diagram.GetNodeAt(point) != null) return null;
            return base.StartDraw(point);
        }
    }

    public class QCarGaugesNodeState : DiagramItemState
    {
        public double Value;
    }

}
