/*
 * Supplies the three inline editors (color, background image and opacity) that the WPF property
 * grid creates for properties carrying the matching Editor attribute. Each editor parses a XAML
 * DataTemplate string into its inline template and reads a starting value from the static page,
 * objPro, pen and type fields. It then subscribes to a static event on its control, so user
 * changes flow back into Raise or RaiseColor. Those fields are filled when an ObjProperty,
 * PenProperty or PageProperty is bound to a node or canvas, so binding must happen before an
 * editor is constructed.
 */
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Activities.Presentation.PropertyEditing;
using System.IO;
using System.Windows.Markup;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    ///编辑器，不同属性显示不同的样式
    /// </summary>
    public class CustomerEditor
    {
        /// <summary>
        /// Static, so every ColorEditor overwrites the same picker reference with the one it built
        /// last.
        /// </summary>
        private static CustomColorPicker ForeColorPicker;
        /// <summary>
        /// Set by the PageProperty.QCanvas setter; every handler below reads it when it runs, not
        /// when it was subscribed.
        /// </summary>
        public static PageProperty page { get; set; }
        /// <summary>
        /// Set by the ObjProperty.Node setter. After a PenProperty is bound, this and pen refer to
        /// the same instance.
        /// </summary>
        public static ObjProperty objPro { get; set; }
        public static PenProperty pen { get; set; }
        /// <summary>
        /// The last binding wins: binding a PenProperty first sets objObject and then penObject,
        /// while binding a canvas sets pageOpacity.
        /// </summary>
        public static PropertyType type { get; set; }
        /// <summary>
        ///颜色选择器编辑器
        /// </summary>
        public class ColorEditor : ExtendedPropertyValueEditor
        {
            public ColorEditor()
            {
                string strTemplate =
                @"
                <DataTemplate
                    xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
                    xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
                    xmlns:pe='clr-namespace:Zalverex.JalteVio.Controls;assembly=Zalverex.JalteVio.Controls' >
                   <pe:CustomColorPicker  x:Name='ForeColorPicker'  Width='60'   />
                 </DataTemplate>";
                // The pe prefix resolves through the assembly named in the template, so
                // XamlReader.Load fails if that assembly name stops matching.
                using (MemoryStream stream = new MemoryStream(UTF8Encoding.UTF8.GetBytes(strTemplate)))
                {
                    DataTemplate template = XamlReader.Load(stream) as DataTemplate;
                    InlineEditorTemplate = template;
                    // LoadContent builds a fresh picker from the template; the starting color is
                    // applied to that instance.
                    ForeColorPicker = template.LoadContent() as CustomColorPicker;

                    // White is the fallback for every path: the page branch gets it when BackColor
                    // was cleared for a background image, and the pen branch when no pen or pen
                    // color is known.
                    SolidColorBrush brush = System.Windows.Media.Brushes.White;
                    if (type == PropertyType.pageOpacity)
                    {
                        brush = page.BackColor;
                        if (brush == null)
                        {
                            brush = System.Windows.Media.Brushes.White;
                        }
                    }
                    else if (type == PropertyType.penObject || type == PropertyType.objObject)
                    {
                        if (pen != null)
                        {
                            if (pen.penColor != null)
                            {
                                brush = pen.penColor;
                            }
                        }
                    }
                    ForeColorPicker.setColor(brush);
                    // The target is chosen from the static type each time a color arrives. A
                    // picker opened for the canvas therefore sends to the element if an element
                    // was bound in the meantime.
                    CustomColorPicker.ColorAction += (value) =>
                    {
                        if (type == PropertyType.pageOpacity)
                        {
                            // Only the Color part is passed as text; RaiseColor parses it back
                            // with ColorConverter.
                            page.RaiseColor(value.Color.ToString(), PropertyType.DigarmBackColor);
                        }
                        else if (type == PropertyType.objObject || type == PropertyType.penObject)
                        {
                            // Forwards to pen when the pen is the bound object, otherwise to the
                            // bound ObjProperty.
                            if (objPro == null || (object)objPro == pen)
                            {
                                // PenProperty.Raise hides ObjProperty.Raise rather than overriding
                                // it, so only a call through the PenProperty-typed pen reaches the
                                // color handling.
                                pen.Raise(value.ToString(), PropertyType.penColor);
                            }
                            else
                            {
                                objPro.Raise(value.ToString(), PropertyType.penColor);
                            }
                        }
                    };
                }
            }
        }
        /// <summary>
        /// 图像编辑器
        /// </summary>
        public class OpenImageEditor : ExtendedPropertyValueEditor
        {
            public static OpenImageControl image;
            public OpenImageEditor()
            {

                string strTemplate =
                @"
                <DataTemplate
                    xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
                    xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
                    xmlns:pe='clr-namespace:Zalverex.JalteVio.Controls;assembly=Zalverex.JalteVio.Controls' >
                   <pe:OpenImageControl  x:Name='OpenImage' />
                 </DataTemplate>";
                using (MemoryStream stream = new MemoryStream(UTF8Encoding.UTF8.GetBytes(strTemplate)))
                {
                    DataTemplate template = XamlReader.Load(stream) as DataTemplate;
                    InlineEditorTemplate = template;
                    // The chosen file path always goes to the canvas, whatever type currently
                    // holds: RaiseColor with ImagePath loads it as the background.
                    OpenImageControl.imagePathAction += (value) =>
                    {
                        page.RaiseColor(value.ToString(), PropertyType.ImagePath);
                    };
                }
            }
        }
        /// <summary>
        /// 透明度编辑器
        /// </summary>
        public class OpacityEditor : ExtendedPropertyValueEditor
        {
            public static OpacityControl pac;
            public OpacityEditor()
            {
                string strTemplate =
                @"
                <DataTemplate
                    xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
                    xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
                    xmlns:pe='clr-namespace:Zalverex.JalteVio.Controls;assembly=Zalverex.JalteVio.Controls' >
                   <pe:OpacityControl  Width='85'  x:Name='Opacity' />
                 </DataTemplate>";
                using (MemoryStream stream = new MemoryStream(UTF8Encoding.UTF8.GetBytes(strTemplate)))
                {
                    DataTemplate template = XamlReader.Load(stream) as DataTemplate;
                    InlineEditorTemplate = template;
                    // The stored opacity is on a 0–1 scale and goes through setVale into the
                    // static OpacityControl.sendOpacity, so controls built after this point start
                    // from it.
                    pac = template.LoadContent() as OpacityControl;
                    // objPro is dereferenced for element types, so an element must have been bound
                    // through Node before this editor is built.
                    if(type==PropertyType.objObject ||type==PropertyType.penObject)
                    {
                     pac.setVale(objPro.objOpacity);
                    }
                    else if (type == PropertyType.pageOpacity)
                    {
                        pac.setVale(page.pageOpacity);
                    }
                    // The control reports whole percentages: a slider at 37 sends 37, and Raise or
                    // RaiseColor turns it into an opacity of 0.37.
                    OpacityControl.OpacityAction += (value) =>
                    {
                        if (type == PropertyType.objObject || type == PropertyType.penObject)
                        {
                            objPro.Raise(value.ToString(), PropertyType.objOpacity);
                        }
                        else if (type == PropertyType.pageOpacity)
                        {
                            page.RaiseColor(value.ToString(), PropertyType.pageOpacity);
                        }
                    };
                }
            }
        }
    }
}
