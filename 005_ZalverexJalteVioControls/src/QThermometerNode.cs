/*
 * A diagram node that shows a single pointer on a linear gauge taken from its templated visual
 * tree. Both constructors find the gauge named Gauges, use its second item as the scale and keep
 * that scale's first pointer. The pointer position and the separate Value property are saved to
 * and loaded from XML, while only Value passes through the item state. Nothing in this class moves
 * the pointer from Value, so each is handled on its own.
 */
namespace Zalverex.JalteVio.Controls
{
    using Zalverex.JalteVio.Common;
    using MindFusion.Diagramming.Wpf;
    using MindFusion.Diagramming.Wpf.Adorners;
    using MindFusion.Gauges.Wpf;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Xml;

    public class QThermometerNode : TemplatedNode
    {

        #region Fileds

        private static readonly Type ThisType;

        private LinearGauge linearGauge;
        private LinearScale linearScale;
        private Pointer pointer;

        #endregion

        #region Static Constructor

        /// <summary>
        /// Overriding the default style key makes the node use a style keyed by its own type, which
        /// supplies the Gauges element the constructors look up.
        /// </summary>
        static QThermometerNode()
        {
            ThisType = typeof(QThermometerNode);

            ValueProperty = DependencyProperty.Register("Value", typeof(double), ThisType, new PropertyMetadata(0.0));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(ThisType, new FrameworkPropertyMetadata(ThisType));
        }

        public QThermometerNode()
            : base()
        {
            // Assumes the gauge has at least two items and that the second, index 1, is a
            // LinearScale with at least one pointer; the first item is not used.
            linearGauge = VisualTreeHelperExtension.FindFirstVisualChild<LinearGauge>(this, "Gauges");
            linearScale = linearGauge.Items[1] as LinearScale;
            pointer = linearScale.Pointers[0];
        }

        #endregion

        #region Value

        public static readonly DependencyProperty ValueProperty;

        public double Value
        {
            get { return (double)this.GetValue(QThermometerNode.ValueProperty); }
            set { base.SetValue(QThermometerNode.ValueProperty, value); }
        }

        #endregion

        #region Prototype

        /// <summary>
        /// Repeats the default constructor's lookups and then copies Value; the prototype's pointer
        /// position is not copied.
        /// </summary>
        public QThermometerNode(QThermometerNode prototype)
            : base(prototype)
        {
            linearGauge = VisualTreeHelperExtension.FindFirstVisualChild<LinearGauge>(this, "Gauges");
            linearScale = linearGauge.Items[1] as LinearScale;
            pointer = linearScale.Pointers[0];
            this.Value = prototype.Value;
        }
        #endregion

        #region Draw

        public override void Draw(DrawingContext graphics, MindFusion.Diagramming.Wpf.RenderOptions options)
        {
        }
        #endregion

        #region Xml Serialization

        /// <summary>
        /// The names pointerValue and Value must match those read in LoadFromXml for a saved
        /// diagram to round-trip.
        /// </summary>
        protected override void SaveToXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.SaveToXml(xmlElement, context);
            context.WriteDouble(pointer.Value, "pointerValue", xmlElement);
            context.WriteDouble(Value, "Value", xmlElement);
        }

        /// <summary>
        /// The pointer position is restored directly from its own element, independent of the Value
        /// read after it.
        /// </summary>
        protected override void LoadFromXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.LoadFromXml(xmlElement, context);
            pointer.Value = context.ReadDouble("pointerValue", xmlElement);
            Value = context.ReadDouble("Value", xmlElement);
        }
        #endregion

        #region State

        protected override DiagramItemState CreateState()
        {
            return new QThermometerNodeState();
        }

        /// <summary>
        /// Only Value goes into the state; the pointer position is left out.
        /// </summary>
        protected override void SaveState(DiagramItemState state)
        {
            base.SaveState(state);
            (state as QThermometerNodeState).Value = Value;
        }

        protected override void RestoreState(DiagramItemState itemState)
        {
            base.RestoreState(itemState);
            QThermometerNodeState s = itemState as QThermometerNodeState;
            Value = s.Value;
        }
        #endregion
    }
}
