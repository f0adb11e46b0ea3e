/*
 * Builds vector outlines of formula text glyph by glyph and holds the shared drawing state for
 * plots. TEXT_TO_PLOT maps a one-character style code to a typeface, size and baseline shift,
 * appends the glyph's outline to a caller-owned path and reports the advance width through a ref
 * parameter. The static colours, paints, flags and scale values are shared across the partial
 * class P, so any change to them affects every drawing routine that reads them. NQM_SHOW_CONTROL
 * bundles the display toggles for one view, with a constructor that sets four of them and clears
 * the rest.
 */
using SkiaSharp;

namespace RENNEREL
{
    public static partial class P
    {
        //下角标
        private static void TEXT_TO_PLOT(string N, string SS, SKPath PAT, float H, ref float W, SKPoint P, string S1, string S2, string S3)
        {
            // H is passed by value, so a zero height falls back to 8 only inside this call.
            if (H == 0)
            {
                H = 8;
            }
            SKFont font;
            // Skia's Y axis points down, so dd lowers a small glyph below the baseline and ee
            // raises it above; for H = 10, dd = 0.5 and ee = −5.
            float dd = H * 0.05f;
            float ee = -H * 0.5f;
            // Here P is the SKPoint parameter, which shadows the class name; being a struct copy,
            // the shifts below never reach the caller.
            switch (N)
            {
                case "0":
                    font = new SKFont(SKTypeface.FromFamilyName("Times New Roman", SKFontStyle.Normal), H);
                    break;
                case "1":
                    font = new SKFont(SKTypeface.FromFamilyName("宋体", SKFontStyle.Normal), H);
                    break;
                case "2":
                    font = new SKFont(SKTypeface.FromFamilyName("Times New Roman", SKFontStyle.Italic), H);
                    break;
                case "3":
                    font = new SKFont(SKTypeface.FromFamilyName("Symbol", SKFontStyle.Italic), H);
                    break;
                case "4":
                    // Lowered small-size codes also move right by 0.15·H; for H = 10 the glyph is
                    // 6 high, 0.5 lower and 1.5 further right.
                    font = new SKFont(SKTypeface.FromFamilyName("Times New Roman", SKFontStyle.Italic), H * 0.6f);
                    P.Y = P.Y + dd;
                    P.X = P.X + H * 0.15f;
                    break;
                case "5":
                    font = new SKFont(SKTypeface.FromFamilyName("Times New Roman", SKFontStyle.Normal), H * 0.6f);
                    P.Y = P.Y + dd;
                    P.X = P.X + H * 0.15f;
                    break;
                case "6":
                    font = new SKFont(SKTypeface.FromFamilyName("Symbol", SKFontStyle.Italic), H * 0.6f);
                    P.Y = P.Y + dd;
                    P.X = P.X + H * 0.15f;
                    break;
                case "7":
                    font = new SKFont(SKTypeface.FromFamilyName("Times New Roman", SKFontStyle.Normal), H * 0.6f);
                    // Raised small-size codes move up by half of H and, except code "8", right by
                    // 0.35·H; for H = 10 that is 5 up and 3.5 right.
                    P.Y = P.Y + ee;
                    P.X = P.X + H * 0.35f;
                    break;
                case "8":
                    font = new SKFont(SKTypeface.FromFamilyName("Times New Roman", SKFontStyle.Italic), H * 0.6f);
                    P.Y = P.Y + ee;
                    break;
                case "a":
                    font = new SKFont(SKTypeface.FromFamilyName("Symbol", SKFontStyle.Normal), H);
                    break;
                case "b":
                    font = new SKFont(SKTypeface.FromFamilyName("宋体", SKFontStyle.Italic), H);
                    break;
                case "c":
                    font = new SKFont(SKTypeface.FromFamilyName("宋体", SKFontStyle.Bold), H);
                    break;
                case "d":
                    font = new SKFont(SKTypeface.FromFamilyName("Times New Roman", SKFontStyle.Bold), H);
                    break;
                case "e":
                    font = new SKFont(SKTypeface.FromFamilyName("Symbol", SKFontStyle.Bold), H);
                    break;
                case "f":
                    font = new SKFont(SKTypeface.FromFamilyName("宋体", SKFontStyle.BoldItalic), H);
                    break;
                case "g":
                    font = new SKFont(SKTypeface.FromFamilyName("Times New Roman", SKFontStyle.BoldItalic), H);
                    break;
                case "h":
                    font = new SKFont(SKTypeface.FromFamilyName("Symbol", SKFontStyle.BoldItalic), H);
                    break;
                case "i":
                    font = new SKFont(SKTypeface.FromFamilyName("宋体", SKFontStyle.Normal), H * 0.6f);
                    P.Y = P.Y + dd;
                    P.X = P.X + H * 0.15f;
                    break;
                case "j":
                    font = new SKFont(SKTypeface.FromFamilyName("Symbol", SKFontStyle.Normal), H * 0.6f);
                    P.Y = P.Y + dd;
                    P.X = P.X + H * 0.15f;
                    break;
                case "k":
                    font = new SKFont(SKTypeface.FromFamilyName("宋体", SKFontStyle.Italic), H * 0.6f);
                    P.Y = P.Y + dd;
                    P.X = P.X + H * 0.15f;
                    break;
                case "l":
                    font = new SKFont(SKTypeface.FromFamilyName("宋体", SKFontStyle.Bold), H * 0.6f);
                    P.Y = P.Y + dd;
                    P.X = P.X + H * 0.15f;
                    break;
                case "m":
                    font = new SKFont(SKTypeface.FromFamilyName("Times New Roman", SKFontStyle.Bold), H * 0.6f);
                    P.Y = P.Y + dd;
                    P.X = P.X + H * 0.15f;
                    break;
                case "n":
                    font = new SKFont(SKTypeface.FromFamilyName("Symbol", SKFontStyle.Bold), H * 0.6f);
                    P.Y = P.Y + dd;
                    P.X = P.X + H * 0.15f;
                    break;
                case "o":
                    font = new SKFont(SKTypeface.FromFamilyName("宋体", SKFontStyle.BoldItalic), H * 0.6f);
                    P.Y = P.Y + dd;
                    P.X = P.X + H * 0.15f;
                    break;
                case "p":
                    font = new SKFont(SKTypeface.FromFamilyName("Times New Roman", SKFontStyle.BoldItalic), H * 0.6f);
                    P.Y = P.Y + dd;
                    P.X = P.X + H * 0.15f;
                    break;
                case "q":
                    font = new SKFont(SKTypeface.FromFamilyName("Symbol", SKFontStyle.BoldItalic), H * 0.6f);
                    P.Y = P.Y + dd;
                    P.X = P.X + H * 0.15f;
                    break;
                case "r":
                    font = new SKFont(SKTypeface.FromFamilyName("宋体", SKFontStyle.Normal), H * 0.6f);
                    P.Y = P.Y + ee;
                    P.X = P.X + H * 0.35f;
                    break;
                case "s":
                    font = new SKFont(SKTypeface.FromFamilyName("Symbol", SKFontStyle.Normal), H * 0.6f);
                    P.Y = P.Y + ee;
                    P.X = P.X + H * 0.35f;
                    break;
                case "t":
                    font = new SKFont(SKTypeface.FromFamilyName("宋体", SKFontStyle.Italic), H * 0.6f);
                    P.Y = P.Y + ee;
                    P.X = P.X + H * 0.35f;
                    break;
                case "u":
                    font = new SKFont(SKTypeface.FromFamilyName("Symbol", SKFontStyle.Italic), H * 0.6f);
                    P.Y = P.Y + ee;
                    P.X = P.X + H * 0.35f;
                    break;
                case "v":
                    font = new SKFont(SKTypeface.FromFamilyName("宋体", SKFontStyle.Bold), H * 0.6f);
                    P.Y = P.Y + ee;
                    P.X = P.X + H * 0.35f;
                    break;
                case "w":
                    font = new SKFont(SKTypeface.FromFamilyName("Times New Roman", SKFontStyle.Bold), H * 0.6f);
                    P.Y = P.Y + ee;
                    P.X = P.X + H * 0.35f;
                    break;
                case "x":
                    font = new SKFont(SKTypeface.FromFamilyName("Symbol", SKFontStyle.Bold), H * 0.6f);
                    P.Y = P.Y + ee;
                    P.X = P.X + H * 0.35f;
                    break;
                case "y":
                    font = new SKFont(SKTypeface.FromFamilyName("宋体", SKFontStyle.BoldItalic), H * 0.6f);
                    P.Y = P.Y + ee;
                    P.X = P.X + H * 0.35f;
                    break;
                case "z":
                    font = new SKFont(SKTypeface.FromFamilyName("Times New Roman", SKFontStyle.BoldItalic), H * 0.6f);
                    P.Y = P.Y + ee;
                    P.X = P.X + H * 0.35f;
                    break;
                case "A":
                    font = new SKFont(SKTypeface.FromFamilyName("Symbol", SKFontStyle.BoldItalic), H * 0.6f);
                    P.Y = P.Y + ee;
                    P.X = P.X + H * 0.35f;
                    break;
                default:
                    // Any code not listed falls back to the 宋体 family at full size with no shift.
                    font = new SKFont(SKTypeface.FromFamilyName("宋体", SKFontStyle.Normal), H);
                    break;
            }
            // Only one of these adjustments applies, tested in this order. For "^" H is scaled
            // after the font has been built, so the glyph size is unchanged and only the later
            // width padding uses the larger H.
            if (SS == "^")
            {
                H = 1.1f * H;
            }
            else if (SS == "/")
            {
                P.X = P.X + H * 0.1f;
            }
            else if (S1 == "2" && S2 == "5")
            {
                // For S1 = "2" with S2 = "5" the glyph is pulled left by 0.1·H, which is 1 unit
                // when H = 10.
                P.X = P.X - H * 0.1f;
            }
            else if (S1 == "0" && S2 == "0" && S3 == "0")
            {
                P.X = P.X + 0.025f * H;
            }
            // The glyph path is positioned with its baseline origin at the shifted P, so the
            // offsets above move the outline itself.
            using (var textPaint = new SKPaint
            {
                Typeface = font.Typeface,
                TextSize = font.Size,
                Color= SKColors.Black

            })
            {
                using var glyphPath = textPaint.GetTextPath(SS, P.X, P.Y);
                PAT.AddPath(glyphPath);
            }
            // The typeface is the font manager's shared one (the same object for the same family and
            // style), so only the font is released here.
            font.Dispose();
            // PAT.Bounds spans everything already in the path, not only this glyph, so W measures
            // the whole accumulated run plus the padding below. The branches are tested in order
            // and the first match wins.
            if (SS == " ")
            {
                W = PAT.Bounds.Width + 0.15f * H;
            }
            else if (SS == ".")
            {
                W = PAT.Bounds.Width + 0.2f * H;
            }
            else if (S1 == "0" && S2 == "0" && S3 == "0")
            {
                W = PAT.Bounds.Width + 0.05f * H;
            }
            else if (SS[0] >= '0' && SS[0] <= '9' || SS == "-" || SS == ".")
            {
                // Digit example with H = 10: "1" adds 2, any digit or "-" with S1 = "2" adds 2.5,
                // and all others add 1.5.
                if (SS == "1")
                {
                    W = PAT.Bounds.Width + 0.2f * H;
                }
                else if (S1 == "2")
                {
                    W = PAT.Bounds.Width + 0.25f * H;
                }
                else
                {
                    W = PAT.Bounds.Width + 0.15f * H;
                }
            }
            else if (SS == "^")
            {
                W = PAT.Bounds.Width;
            }
            else if (SS[0] >= 'a' && SS[0] <= 'z')
            {
                if (S3 == "0")
                {
                    W = PAT.Bounds.Width + 0.05f * H;
                }
                else
                {
                    W = PAT.Bounds.Width + 0.05f * H;
                }
            }
            else if (SS[0] > 33 && SS[0] <= 125)
            {
                if (S3 == "0")
                {
                    W = PAT.Bounds.Width + 0.05f * H;
                }
                else
                {
                    W = PAT.Bounds.Width - 0.05f * H;
                }
            }
            else
            {
                if (S3 == "0")
                {
                    W = PAT.Bounds.Width + 0.05f * H;
                }
                else
                {
                    W = PAT.Bounds.Width + 0.15f * H;
                }
            }
        }

        public static SKColor bCr = SKColors.White;
        public static SKColor eCr = SKColors.Blue;
        public static SKColor sCr = SKColors.Black;

        /// <summary>
        /// These paints are static and shared by all callers for the lifetime of the process, so
        /// changing a property on one changes it for every later draw.
        /// </summary>
        public static SKPaint p_t_red = new SKPaint
        {
            Color = SKColors.DarkRed,
            IsAntialias = true
        };
        public static SKPaint p_t_blue = new SKPaint
        {
            Color = SKColors.Blue,
            IsAntialias = true
        };
        public static SKPaint p_t_black = new SKPaint
        {
            Color = SKColors.Black,
            IsAntialias = true
        };

        public struct NQM_SHOW_CONTROL
        {
            public int Mode;//样式（没用）
            public int NOT_M_add;//最大值加不加  
            public bool Node_Label;//节点名
            public bool Node_code;//节点类型
            public bool ELE_code;//单元类型
            public bool Load;//荷载大小
            public bool Mass;//质量大小
            public bool Dimm;//杆件尺寸
            public bool AI;//轴向刚度
            public bool AI_V;//轴向刚度值，没用
            public bool Big_EI_show;//二阶线性大效应
            public bool Clr;//轴力颜色
            public bool SMBL;//对称符号
            public bool DODG;//双线图
            public int Show_or_Not;//整体显示还是隐藏
            public bool Sup_show;//失稳图出现
            public bool Lock_SC;//锁定缩放
            public int M_Value_dim;//弯矩大小个数
            /// <summary>
            /// The four arguments set, in order, Load, AI, Dimm and Node_Label; every other toggle
            /// starts false and every counter starts at 0.
            /// </summary>
            public NQM_SHOW_CONTROL(bool a, bool b, bool c, bool d)
            {
                Mode = 0;
                Load = a;
                AI = b;
                Dimm = c;
                Node_Label = d;
                Big_EI_show = false;
                Clr = false;
                SMBL = false;
                AI_V = false;
                DODG = false;
                Show_or_Not = 0;
                Sup_show = false;
                Lock_SC = false;
                M_Value_dim = 0;
                NOT_M_add = 0;
                Mass = false;
                Node_code = false;
                ELE_code = false;
            }
        }
        /// <summary>
        /// Holds 56 string slots, all null until assigned elsewhere.
        /// </summary>
        public static string[] DAT_S = new string[56];

        public static float SSca = 1;
        public static bool ALign_flag = true;
        public static double eps = 1e-10;
        public static double SCA = 0;
        public static float PLOT_W = 0;
        // M,Q,N
        public static int NQM_flag = -1;
    }
}
