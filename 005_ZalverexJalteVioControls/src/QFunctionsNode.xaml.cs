/*
 * Shows a gauge on a diagram node whose scale spacing three radio buttons switch between linear,
 * logarithmic and quadratic. InitParts finds the gauge, its first scale and that scale's pointer,
 * installs a quadratic custom function with its inverse, and subscribes each button's Checked
 * event to set the scale's FunctionType. Saving records which button is checked, the pointer value
 * and Value. Loading checks the matching button, which raises Checked and so applies the function
 * type again. Item state keeps Value only.
 */
namespace Zalverex.JalteVio.Controls
{
    using MindFusion.Diagramming.Wpf;
    using MindFusion.Diagramming.Wpf.Behaviors;
    using MindFusion.Gauges.Wpf;
    using Zalverex.JalteVio.Common;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Xml;
    using WPFMediaKit;
    using RenderOptions = MindFusion.Diagramming.Wpf.RenderOptions;

    public class QFunctionsNode : TemplatedNode
    {

        //The type object is typically stored in a static variable.
        private static readonly System.Type ThisType;
        private OvalScale FuelScale;//声明刻度
        private OvalGauge ovalGauge;
        private RadioButton Linear;
        private RadioButton Logarithmic;
        private RadioButton Quadratic;
        private Pointer pointer;//声明指针
        // Define a dependency property for the Value.
        public static readonly DependencyProperty ValueProperty;
        /// <summary>
        /// LoadFromXml fills these flags from the saved values and uses them to pick the button to
        /// check.
        /// </summary>
        private bool LinearCheck = false;
        private bool LogarithmicCheck = false;
        private bool QuadraticCheck = false;
        //In a static constructor, build your dependency property.
        static QFunctionsNode()
        {
            ThisType = typeof(QFunctionsNode);
            ValueProperty = DependencyProperty.Register(
                "Value",     // Name of the backup field
                typeof(double),   // Type of the property
                ThisType,     // Type of the parent element that The property applies to
                new PropertyMetadata(0.0d));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(ThisType,
                new FrameworkPropertyMetadata(ThisType));
        }

        public QFunctionsNode()
        {
            InitParts();
        }

        private void InitParts()
        {
            ovalGauge = this.FindFirstVisualChild<OvalGauge>("gauge");
            FuelScale = ovalGauge.Items[0] as OvalScale;//通过外壳拿到刻度
            pointer = FuelScale.Pointers[0];//通过刻度拿到的指针
            // Maps a value v to k·v² + c, with k and c chosen so that MinValue and MaxValue each
            // map to themselves: k = (b − a)/(b² − a²) = 1/(a + b) and c = a − k·a². For a 0–100
            // range, k = 0.01 and c = 0, so 50 maps to 25 and 100 to 100. The range is read on
            // each call, so later range changes are followed. MinValue and MaxValue must not sum
            // to zero, because b² − a² is then zero.
            FuelScale.CustomFunction = new FunctionDelegate((value, argument)=> {
                //设置自定义的函数。
                double a = FuelScale.MinValue;
                double b = FuelScale.MaxValue;
                double k = (b - a) / (Math.Pow(b, 2) - Math.Pow(a,2));
                double c = a - k * Math.Pow(a,2);
                return k * value * value + c;
            });
            // Inverse of the custom function, sqrt((v − c)/k). With a 0–100 range, 25 gives
            // sqrt(2500) = 50, undoing the forward mapping; a v below c makes the argument
            // negative, and Math.Sqrt then returns NaN.
            FuelScale.ReversedCustomFunction = new FunctionDelegate((value, argument) =>
            {
                //设置 ReversedCustomFunction 反转后的自定义函数。
                double a = FuelScale.MinValue;
                double b = FuelScale.MaxValue;
                double k = (b - a) / (Math.Pow(b, 2) - Math.Pow(a, 2));
                double c = a - k * Math.Pow(a, 2);
                return Math.Sqrt((value - c) / k);
            });
            Linear = this.FindFirstVisualChild<RadioButton>("Linear");
            Logarithmic = this.FindFirstVisualChild<RadioButton>("Logarithmic");
            Quadratic = this.FindFirstVisualChild<RadioButton>("Quadratic");
            // Checked is raised only when a button becomes checked, so choosing the mode that is
            // already selected changes nothing.
            Linear.Checked += Linear_Checked;
            Logarithmic.Checked += Logarithmic_Checked;
            Quadratic.Checked += Quadratic_Checked;
        }

        private void Quadratic_Checked(object sender, RoutedEventArgs e)
        {
            FuelScale.FunctionType = FunctionType.Quadratic;//性能方式设定为Quadratic的时候
        }

        private void Logarithmic_Checked(object sender, RoutedEventArgs e)
        {
            FuelScale.FunctionType = FunctionType.Logarithmic;//性能方式设定为Logarithmic的时候
        }

        private void Linear_Checked(object sender, RoutedEventArgs e)
        {
            FuelScale.FunctionType = FunctionType.Linear;//性能方式设定为Linear的时候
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
        /// Copy constructor: it builds its own parts and handlers, and only Value is copied, so the
        /// function mode and pointer position are not taken from the prototype.
        /// </summary>
        public QFunctionsNode(QFunctionsNode prototype)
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
            // The else-if chain sets at most one flag, tested in the order Linear, Logarithmic,
            // Quadratic; if no button is checked, all three are saved as false. IsChecked is a
            // nullable bool, so comparing it with true treats null as unchecked.
            bool logarithmicCheck = false;
            bool linearCheck = false;
            bool quadraticCheck = false;
            base.SaveToXml(xmlElement, context);
            if (Linear.IsChecked == true)
            {
                linearCheck = true;
            }
            else if (Logarithmic.IsChecked == true)
            {
                logarithmicCheck = true;
            }
            else if (Quadratic.IsChecked == true)
            {
                quadraticCheck = true;
            }
            context.WriteBool(logarithmicCheck, "LogarithmicCheck", xmlElement);
            context.WriteBool(linearCheck, "LinearCheck", xmlElement);
            context.WriteBool(quadraticCheck, "QuadraticCheck", xmlElement);
            context.WriteDouble(pointer.Value, "pointerValue", xmlElement);
            context.WriteDouble(Value, "Value", xmlElement);
        }

        protected override void LoadFromXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.LoadFromXml(xmlElement, context);
            LinearCheck = context.ReadBool("LinearCheck", xmlElement);
            LogarithmicCheck = context.ReadBool( "LogarithmicCheck", xmlElement);
            QuadraticCheck = context.ReadBool( "QuadraticCheck", xmlElement);
            // The first saved flag that is true wins, in the same order as SaveToXml. If all three
            // are false, no button changes and the scale keeps its current function type. Setting
            // IsChecked raises Checked when the button was unchecked, and that handler sets
            // FunctionType.
            if (LinearCheck)
            {
                Linear.IsChecked = true;
            }
            else if (LogarithmicCheck)
            {
                Logarithmic.IsChecked = true;
            }
            else if (QuadraticCheck)
            {
                Quadratic.IsChecked = true;
            }
            pointer.Value = context.ReadDouble( "pointerValue", xmlElement); ;
            Value = context.ReadDouble("Value", xmlElement);
            
        }

        /* Item States */
        protected override DiagramItemState CreateState()
        {
            return new QFunctionsNodeState();
        }

        protected override void SaveState(DiagramItemState state)
        {
            // Item state holds only Value; the function mode and pointer position are restored
            // only through XML.
            base.SaveState(state);
            (state as QFunctionsNodeState).Value =
            this.Value;
        }

        protected override void RestoreState(DiagramItemState itemState)
        {
            base.RestoreState(itemState);
            QFunctionsNodeState state =
            itemState as QFunctionsNodeState;
            this.Value = state.Value;
        }

    }

    public class QFunctionsNodeBehavior : DrawNodesBehavior
    {
        public QFunctionsNodeBehavior(Diagram diagram) : base(diagram) { }

        protected override DiagramNode CreateNode()
        {
            return new QFunctionsNode();
        }

        public override InteractionState StartDraw(System.Windows.Point point)
        {
            // Drawing starts only on empty diagram space; a press on a node returns null.
            if (Diagram.GetNodeAt(point) != null) return null;
            return base.StartDraw(point);
        }
    }

    public class QFunctionsNodeState : DiagramItemState
    {
        public double Value;
    }

}
