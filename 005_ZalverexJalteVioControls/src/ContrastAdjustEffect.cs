/*
 * Applies a brightness and contrast pixel shader to the element it is set on as its Effect. The
 * constructor loads the compiled shader from this assembly's resources and then pushes each
 * property's current value to the shader. After that, each property's change callback copies the
 * new value into its own fixed shader register.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Zalverex.JalteVio.Controls
{
    public class ContrastAdjustEffect : ShaderEffect
    {
        public ContrastAdjustEffect()
        {
            PixelShader shader = new PixelShader();
            shader.UriSource = new Uri("/Zalverex.JalteVio.Controls;component/DoCamara/effects/ps/ContrastAdjust.ps", UriKind.Relative);

            this.PixelShader = shader;

            // The register callbacks fire only when a value changes, so these calls copy the
            // initial values (Input, 0.0 and 1.5) into the shader.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(BrightnessProperty);
            UpdateShaderValue(ContrastProperty);
        }


        public Brush Input
        {
            get { return (Brush)this.GetValue(InputProperty); }
            set { this.SetValue(InputProperty, value); }
        }

        public double Brightness
        {
            get
            {
                return (double)GetValue(BrightnessProperty);
            }
            set
            {
                SetValue(BrightnessProperty, value);
            }
        }

        public double Contrast
        {
            get
            {
                return (double)GetValue(ContrastProperty);
            }
            set
            {
                SetValue(ContrastProperty, value);
            }
        }

        /// <summary>
        /// Sampler register 0 receives the rendered element being filtered.
        /// </summary>
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(ContrastAdjustEffect), 0);
        /// <summary>
        /// Brightness goes to constant register c0 and defaults to 0.0.
        /// </summary>
        public static readonly DependencyProperty BrightnessProperty = DependencyProperty.Register("Brightness",
            typeof(double),
            typeof(ContrastAdjustEffect),
            new UIPropertyMetadata(0.0, PixelShaderConstantCallback(0)));
        /// <summary>
        /// Contrast goes to constant register c1 and defaults to 1.5.
        /// </summary>
        public static readonly DependencyProperty ContrastProperty = DependencyProperty.Register("Contrast",
            typeof(double),
            typeof(ContrastAdjustEffect),
            new UIPropertyMetadata(1.5, PixelShaderConstantCallback(1)));
    }
}
