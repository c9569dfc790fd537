/*
 * A diagram node that shows live processor and memory use on two oval gauges and two text labels.
 * On construction it finds the gauges and labels by name in its own visual tree and sets the
 * memory scale to run from zero to total physical memory in megabytes. It then starts a one-second
 * dispatcher timer. Each tick reads a processor performance counter and the native memory status,
 * then moves both pointers and rewrites the labels. Pointer values, label texts and the Value
 * property are written to and read from XML, while only Value travels through the diagram item
 * state object.
 */
namespace Zalverex.JalteVio.Controls
{
    using Zalverex.JalteVio.Common;
    using MindFusion.Diagramming.Wpf;
    using MindFusion.Diagramming.Wpf.Adorners;
    using MindFusion.Gauges.Wpf;
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Xml;
    using System.Windows.Threading;

    [TemplatePart(Name = "cpuPointer", Type = typeof(Pointer))]
    [TemplatePart(Name = "ramPointer", Type = typeof(Pointer))]
    public class QResourceMonitorNode : TemplatedNode
    {

        private static readonly Type ThisType;

		/// <summary>
		/// Registered in the static constructor with a default of 0.0; nothing in this class links
		/// it to either gauge, so it is saved and restored on its own.
		/// </summary>
		public static readonly DependencyProperty ValueProperty;


        private Pointer cpuPointer;
        private Pointer ramPointer;

        private OvalGauge CpuovalGauge;
        private OvalScale CpuovalScale;

        private OvalGauge RamovalGauge;
        private OvalScale RamovalScale;

        private PerformanceCounter pcProcessor;
        private DispatcherTimer timer;

        private TextBlock ramLabel1;
        private TextBlock ramLabel2;

        /// <summary>
        /// Besides registering Value, overriding the default style key makes the node use a style
        /// keyed by its own type, which supplies the template that InitializeMonitor searches by
        /// name.
        /// </summary>
        static QResourceMonitorNode()
        {
            ThisType = typeof(QResourceMonitorNode);
            ValueProperty = DependencyProperty.Register("Value", typeof(double), ThisType, new PropertyMetadata(0.0));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(ThisType, new FrameworkPropertyMetadata(ThisType));
        }

        public QResourceMonitorNode() : base()
        {
            InitializeMonitor();
        }

        /// <summary>
        /// Every lookup here assumes the template holds elements named ramLabel1, ramLabel2,
        /// cpuGauge and ramGauge, and that each gauge's first item is an OvalScale with at least
        /// one pointer; the tick handler and XML methods use these fields without further checks.
        /// </summary>
        private void InitializeMonitor()
        {
            ramLabel1 = VisualTreeHelperExtension.FindFirstVisualChild<TextBlock>(this, "ramLabel1");
            ramLabel2 = VisualTreeHelperExtension.FindFirstVisualChild<TextBlock>(this, "ramLabel2");

            CpuovalGauge = VisualTreeHelperExtension.FindFirstVisualChild<OvalGauge>(this, "cpuGauge");
            CpuovalScale = CpuovalGauge.Items[0] as OvalScale;
            cpuPointer = CpuovalScale.Pointers[0];

            RamovalGauge = VisualTreeHelperExtension.FindFirstVisualChild<OvalGauge>(this, "ramGauge");
            RamovalScale = RamovalGauge.Items[0] as OvalScale;
            ramPointer = RamovalScale.Pointers[0];
            RamovalScale.MinValue = 0;
            MemoryStatus m;
            m = new MemoryStatus();
            GlobalMemoryStatus(out m);
            float TotalPhysical = (float)m.TotalPhysical;
            // Bytes are converted to megabytes so the scale matches the unit of the used-memory
            // value set on each tick; for example, 2147483648 bytes gives a maximum of 2048.
            RamovalScale.MaxValue = TotalPhysical / 1024.0f / 1024.0f;

            // Reads total processor time across all processors; like any rate counter, the first
            // NextValue on a new counter returns 0, so the CPU pointer sits at zero after the
            // first tick.
            pcProcessor = new PerformanceCounter();
            pcProcessor.CategoryName = "Processor";
            pcProcessor.CounterName = "% Processor Time";
            pcProcessor.InstanceName = "_Total";
            timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 1);
            // DispatcherTimer raises Tick on the dispatcher thread, so the handler can set pointer
            // values and label text directly.
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            cpuPointer.Value = pcProcessor.NextValue();

            MemoryStatus m;
            m = new MemoryStatus();
            GlobalMemoryStatus(out m);
            // The uint is divided by 1024 twice before the float cast, so megabytes are whole
            // numbers; 3000000000 bytes becomes 2929687, then 2861.
            float AvailablePhysical = (float)(m.AvailablePhysical / 1024 / 1024);
            // Used memory is total minus available, also in whole megabytes. It drives the RAM
            // pointer, whose scale maximum was set in the same unit.
            float UsedPhysical = (float)((m.TotalPhysical - m.AvailablePhysical) / 1024 / 1024);
            // MemoryLoad is the percentage of physical memory in use as reported by Windows, shown
            // without decimals by the format below.
            float mLoad = m.MemoryLoad;
            ramLabel1.Text = string.Format("Free: {0:0}MB\nUsed: {1:0}MB", AvailablePhysical, UsedPhysical);
            ramLabel2.Text = string.Format("RAM used: {0:0}%", mLoad);

            ramPointer.Value = UsedPhysical;
        }

        [DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void GlobalMemoryStatus(out MemoryStatus stat);

        /// <summary>
        /// Field order mirrors the native memory status structure of eight 32-bit values;
        /// reordering fields would put the wrong numbers in each. All sizes are in bytes except
        /// MemoryLoad.
        /// </summary>
        public struct MemoryStatus
        {
            public uint Length;//0x20
            public uint MemoryLoad;
            public uint TotalPhysical;
            public uint AvailablePhysical;
            public uint TotalPageFile;
            public uint AvailablePageFile;
            public uint TotalVirtual;
            public uint AvailableVirtual;
        };

        /// <summary>
        /// Builds its own gauge lookups and starts its own timer just as the default constructor
        /// does, then copies only Value; pointer positions and labels are refreshed by the next
        /// tick.
        /// </summary>
        public QResourceMonitorNode(QResourceMonitorNode prototype) : base(prototype)
        {
            InitializeMonitor();
            this.Value = prototype.Value;
        }

        public double Value
        {
            get { return (double)this.GetValue(QResourceMonitorNode.ValueProperty); }
            set { base.SetValue(QResourceMonitorNode.ValueProperty, value); }
        }

        /// <summary>
        /// Left empty so that the templated content alone renders the node.
        /// </summary>
        public override void Draw(DrawingContext graphics, MindFusion.Diagramming.Wpf.RenderOptions options)
        {
        }

        /// <summary>
        /// The element names written here must match those read in LoadFromXml, or a saved diagram
        /// will not round-trip.
        /// </summary>
        protected override void SaveToXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.SaveToXml(xmlElement, context);
            context.WriteDouble(cpuPointer.Value, "cpuValue", xmlElement);
            context.WriteDouble(ramPointer.Value, "ramValue", xmlElement);
            context.WriteString(ramLabel1.Text, "FreeValue", xmlElement);
            context.WriteString(ramLabel2.Text, "usedRAMValue", xmlElement);
            context.WriteDouble(Value, "Value", xmlElement);
        }

        /// <summary>
        /// Loaded pointer and label values are shown only until the next timer tick replaces them
        /// with live readings.
        /// </summary>
        protected override void LoadFromXml(XmlElement xmlElement, XmlPersistContext context)
        {
            base.LoadFromXml(xmlElement, context);
            cpuPointer.Value = context.ReadDouble("cpuValue", xmlElement);
            ramPointer.Value = context.ReadDouble("ramValue", xmlElement);
            ramLabel1.Text = context.ReadString("FreeValue", xmlElement);
            ramLabel2.Text = context.ReadString("usedRAMValue", xmlElement);
            Value = context.ReadDouble("Value", xmlElement);
        }

        /// <summary>
        /// Supplies the subclass that SaveState and RestoreState cast to when storing Value.
        /// </summary>
        protected override DiagramItemState CreateState()
        {
            return new QResourceMonitorNodeState();
        }

        /// <summary>
        /// Only Value is kept; pointer positions and label texts are not part of the item state.
        /// </summary>
        protected override void SaveState(DiagramItemState state)
        {
            base.SaveState(state);
            (state as QResourceMonitorNodeState).Value = Value;
        }

        protected override void RestoreState(DiagramItemState itemState)
        {
            base.RestoreState(itemState);
            QResourceMonitorNodeState s = itemState as QResourceMonitorNodeState;
            Value = s.Value;
        }
    }
}
