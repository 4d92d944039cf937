using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace wpfDoctorApp
{
    /// <summary>
    /// Contrast and brightness of the patient screen's image. With WPF's premultiplied colours:
    /// rgb' = (rgb - 0.5 a) * max(1 + Contrast, 0) + (0.5 + Brightness) * a; alpha unchanged.
    /// Contrast 0 and Brightness 0 leave the image as it is.
    ///
    /// BrightContrastEffect.ps is ps_2_0 bytecode (little-endian 32-bit tokens):
    ///   ps_2_0                                   FFFF0200
    ///   def c2, 0.5, 1, 0, -0.5                  05000051 A00F0002 3F000000 3F800000 00000000 BF000000
    ///   dcl t0.xy                                0200001F 80000000 B0030000
    ///   dcl_2d s0                                0200001F 90000000 A00F0800
    ///   texld r0, t0, s0                         03000042 800F0000 B0E40000 A0E40800
    ///   add r1, c1.xxxx, c2.yyyy   ; 1 + C       03000002 800F0001 A0000001 A0550002
    ///   max r1, r1, c2.zzzz        ; k           0300000B 800F0001 80E40001 A0AA0002
    ///   mad r2, r0.wwww, c2.wwww, r0 ; rgb-a/2   04000004 800F0002 80FF0000 A0FF0002 80E40000
    ///   add r3, c0.xxxx, c2.xxxx   ; 0.5 + B     03000002 800F0003 A0000000 A0000002
    ///   mul r3, r3, r0.wwww        ; (0.5+B) a   03000005 800F0003 80E40003 80FF0000
    ///   mad r2, r2, r1, r3                       04000004 800F0002 80E40002 80E40001 80E40003
    ///   mov r2.w, r0.wwww          ; alpha       02000001 80080002 80FF0000
    ///   mov oC0, r2                              02000001 800F0800 80E40002
    ///   end                                      0000FFFF
    /// </summary>
    public class BrightContrastEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(BrightContrastEffect), 0);
        public static readonly DependencyProperty BrightnessProperty = DependencyProperty.Register("Brightness", typeof(double), typeof(BrightContrastEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty ContrastProperty = DependencyProperty.Register("Contrast", typeof(double), typeof(BrightContrastEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(1)));

        public BrightContrastEffect()
        {
            PixelShader = new PixelShader { UriSource = Global.Instance.Get("BrightContrastEffect.ps") };
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(BrightnessProperty);
            UpdateShaderValue(ContrastProperty);
        }

        public double Brightness
        {
            get { return (double)GetValue(BrightnessProperty); }
            set { SetValue(BrightnessProperty, value); }
        }

        public double Contrast
        {
            get { return (double)GetValue(ContrastProperty); }
            set { SetValue(ContrastProperty, value); }
        }
    }
}
