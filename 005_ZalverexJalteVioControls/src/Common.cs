using System;
using System.Windows;
using System.Windows.Media.Imaging;
using MindFusion.Gauges.Wpf;
using MindFusion.Geometry2D;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using MindFusion.Diagramming.Wpf;
using Zalverex.JalteVio.Common;
using MindFusion.Diagramming.Wpf.PdfExport;
using System.Drawing.Imaging;
using Microsoft.WindowsAPICodePack.Dialogs;
using Zalverex.JalteVio.Core.Messaging;

namespace Zalverex.JalteVio.Controls
{
    //摄像头的调试设置
    public class DeviceInfo
    {
        //videoProgAmp.hpp
        public class Resolution
        {
            private int width;
            private int height;
            private string displayResolution;

            /// <summary>
            /// Leaves width, height and DisplayResolution at their defaults (0, 0, null).
            /// </summary>
            public Resolution()
            { }
            /// <summary>
            /// DisplayResolution is built once here as "width*height", e.g. 1920*1080; later
            /// changes to Width or Height do not update it.
            /// </summary>
            public Resolution(int w, int h, long fps)
            {
                this.width = w;
                this.height = h;
                this.FPS = fps;
                this.displayResolution=string.Format("{0}*{1}",  this.width, this.height);
            }

            public int Width
            {
                get
                {
                    return this.width;
                }
                set
                {
                    this.width = value;
                }
            }
            public int Height
            {
                get
                {
                    return this.height;
                }
                set
                {
                    this.height = value;
                }
            }

            public string DisplayResolution
            {
                get
                {
                    return this.displayResolution;
                }
                set
                {
                    this.displayResolution = value;
                }
            }

            public long FPS { get; set; }
        }


        /// <summary>
        /// Auto and Manual are single bits; AutoOrManual is their combination (1 | 2 = 3).
        /// </summary>
        public enum VideoFlag
        {
            None = 0,
            Auto = 1,
            Manual = 2,
            AutoOrManual = 3
        }

        /// <summary>
        /// Range fields (Max, Min, Step, Default) describe the property limits; Current is the live
        /// value within them.
        /// </summary>
        public class Brightness
        {
            //Range
            public int hr;//Returns an HRESULT value
            public int Max;//Receives the maximum value of the property
            public int Min;//Receives the minimum value of the property
            public int Step;//Receives the step value for the property
            public int Default;//Receives the default value of the property
            //Current
            public int Current;
            public bool Enable;
            //对控件属性的设置
            public bool SlideEnable;//设置滑块是否显示

            /// <summary>
            /// ChkAutoEnable and ChkAutoChecked drive the auto checkbox; FlagRange and FlagCurrent
            /// keep the flags for the range and the current value apart.
            /// </summary>
            public bool ChkAutoEnable;
            public bool ChkAutoChecked;

            public VideoFlag FlagRange;
            public VideoFlag FlagCurrent;
        }

        public class Contrast
        {
            //Range
            public int hr;//Returns an HRESULT value
            public int Max;//Receives the maximum value of the property
            public int Min;//Receives the minimum value of the property
            public int Step;//Receives the step value for the property
            public int Default;//Receives the default value of the property
            //Current
            public int Current;
            public bool Enable;
            //对控件属性的设置
            public bool SlideEnable;//设置滑块是否显示

            public bool ChkAutoEnable;
            public bool ChkAutoChecked;

            public VideoFlag FlagRange;
            public VideoFlag FlagCurrent;
        }

        public class Saturation
        {
            //Range
            public int hr;//Returns an HRESULT value
            public int Max;//Receives the maximum value of the property
            public int Min;//Receives the minimum value of the property
            public int Step;//Receives the step value for the property
            public int Default;//Receives the default value of the property
            //Current
            public int Current;
            public bool Enable;
            /// <summary>
            /// One flag here, unlike Brightness, which keeps separate range and current flags.
            /// </summary>
            public VideoFlag Flag;
        }

        public class Sharpness
        {
            //Range
            public int hr;//Returns an HRESULT value
            public int Max;//Receives the maximum value of the property
            public int Min;//Receives the minimum value of the property
            public int Step;//Receives the step value for the property
            public int Default;//Receives the default value of the property
            //Current
            public int Current;
            public bool Enable;
            public VideoFlag Flag;
        }

        public class Gamma
        {
            //Range
            public int hr;//Returns an HRESULT value
            public int Max;//Receives the maximum value of the property
            public int Min;//Receives the minimum value of the property
            public int Step;//Receives the step value for the property
            public int Default;//Receives the default value of the property
            //Current
            public int Current;
            public bool Enable;
            public VideoFlag Flag;
        }

        public class WhiteBalance
        {
            //Range
            public int hr;//Returns an HRESULT value
            public int Max;//Receives the maximum value of the property
            public int Min;//Receives the minimum value of the property
            public int Step;//Receives the step value for the property
            public int Default;//Receives the default value of the property
            //Current
            public int Current;
            public bool Enable;
            public VideoFlag Flag;
        }

        public class Focus
        {
            //Range
            public int hr;//Returns an HRESULT value
            public int Max;//Receives the maximum value of the property
            public int Min;//Receives the minimum value of the property
            public int Step;//Receives the step value for the property
            public int Default;//Receives the default value of the property
            //Current
            public int Current;
            public bool Enable;
            //对控件属性的设置
            public bool SlideEnable;//设置滑块是否显示

            public bool ChkAutoEnable;
            public bool ChkAutoChecked;

            public VideoFlag FlagRange;
            public VideoFlag FlagCurrent;
        }



    }

    public class Common
    {   
        /// <summary>   
        /// 判断系统是否高于Vista   
        /// </summary> 
        public static bool IsVistaOrBetter
        {
            // Major version 6 or higher means Vista or later.
            get { return System.Environment.OSVersion.Version.Major >= 6; }
        }

        public static GeneralMessenger GM
        {
            get
            {
                // Every call returns the shared GeneralMessenger from SingletonManager, not a new
                // one.
                return SingletonManager.GetInstance<GeneralMessenger>();
            }
        }

        /// <summary>
        /// The format is chosen by the file extension, case-insensitively; an unknown extension
        /// writes nothing, and any exception is passed on to the caller, so a failed save is
        /// visible there.
        /// </summary>
        public static void SaveAs(QCanvas diagram, string fileName)
        {
            try
            {
                // ToLower makes ".PNG" and ".png" take the same branch.
                string strExtension = System.IO.Path.GetExtension(fileName).ToLower();

                if (strExtension == ".png")
                {
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    // The canvas is rendered through CreateImage(100), the same call each image
                    // branch uses.
                    encoder.Frames.Add(BitmapFrame.Create(diagram.CreateImage(100)));
                    // FileMode.Create overwrites an existing file of the same name.
                    using (var f = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
                    {
                        encoder.Save(f);
                    }
                }
                else if (strExtension == ".xml")
                {
                    // save to XML file  
                    diagram.SaveToXml(fileName);
                }
                else if (strExtension == ".bmp")
                {
                    // save to Bmp image file  
                    BmpBitmapEncoder encoder = new BmpBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(diagram.CreateImage(100)));
                    using (var f = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
                    {
                        encoder.Save(f);
                    }
                }
                else if (strExtension == ".jpg" || strExtension == ".jpeg")
                {
                    // Both ".jpg" and ".jpeg" use the JPEG encoder.
                    JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(diagram.CreateImage(100)));
                    using (var f = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
                    {
                        encoder.Save(f);
                    }
                }
                else if (strExtension == ".gif")
                {
                    GifBitmapEncoder encoder = new GifBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(diagram.CreateImage(100)));
                    using (var f = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
                    {
                        encoder.Save(f);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// 设置等比例下最大显示
        /// </summary>
        public static void SetRect(double width, double height, out double w, out double h)
        {
            // Fits the longer side to DefaultSize and keeps the aspect ratio. With DefaultSize
            // 400, 800x400 gives w = 400, h = 200. A square falls to the else branch. A zero
            // height gives an infinite ratio and a zero width a zero w.
            if (width / height > 1)
            {
                w = Zalverex.JalteVio.Common.JalteVioCommon.DefaultSize;
                h = w * height / width;
            }
            else
            {
                h = Zalverex.JalteVio.Common.JalteVioCommon.DefaultSize;
                w = h * width / height;
            }
        }
    }
}
