/*
 * Static drawing helpers paint small joint and support symbols with SkiaSharp, along with index
 * helpers that read the shared Class1 model arrays, MorS and the bCr colour. Symbols sit at node
 * screen points from Class1.PPP and are pushed 7 or 8 units to one side, chosen from an element's
 * direction components, so they do not cover the member line. Each symbol wraps its drawing in
 * Save, Translate, RotateDegrees and Restore, so callers keep their canvas transform. Node and
 * element arrays are scanned from index 1, and the array helpers keep slot 0 empty to match.
 */
using SkiaSharp;

namespace RENNEREL
{
    public static partial class P
    {
        #region General Functions
        //粗 SKPaint
        public static void draw_Hinged(SKCanvas sender, float x, float y, float R, float Dx, float Dy, int color1)
        {
            // The red set here is a placeholder: the switch below always replaces it (0 black, 1
            // red, 2 blue, 3 green, any other value black).
            SKPaint stroke = new SKPaint() { Color = SKColors.Red, IsStroke = true, IsAntialias = false, StrokeWidth = 2 };
            SKPaint fill = new SKPaint() { Color = bCr,IsAntialias = false , StrokeWidth = 2, Style = SKPaintStyle.Fill };
            switch (color1)
            {
                case 0:
                    stroke.Color = SKColors.Black;
                    break;
                case 1:
                    stroke.Color = SKColors.Red;
                    break;
                case 2:
                    stroke.Color = SKColors.Blue;
                    break;
                case 3:
                    stroke.Color = SKColors.Green;
                    break;
                default:
                    stroke.Color = SKColors.Black;
                    break;
            }
            // The fill goes down before the outline so the ring stays visible on top. Both are
            // centred at (x+Dx, y+Dy), so callers that have already translated the canvas pass
            // x=y=0 and use Dx, Dy as the local offset.
            sender.DrawCircle(new SKPoint(x + Dx, y + Dy), R, fill);
            sender.DrawCircle(new SKPoint(x + Dx, y + Dy), R, stroke);

            // The paints are created on every call and released here.
            stroke.Dispose();
            fill.Dispose();
        }
        public static void draw_Elastic(float x, float y, SKCanvas sender, int I)
        {

            #region Strings
            SKPaint strokePaint = new SKPaint
            {
                Color = SKColors.Blue,
                IsStroke = true,
                IsAntialias = false,
                StrokeWidth = 2,
            };
            using (strokePaint)
            {
                // The legs run from (x∓2, y-2) out to (x∓8, y-10), where the zigzag's ends begin.
                sender.DrawLine(x - 2f, y - 2f, x - 8f, y - 10f, strokePaint);//左弹簧
                sender.DrawLine(x + 8f, y - 10f, x + 2f, y - 2f, strokePaint);//右弹簧
            }
            #endregion

            #region ZigZag
            SKPaint zigzag = new SKPaint
            {
                Color = new SKColor(190, 0, 0, 255), //设置颜色
                IsStroke = true,
                IsAntialias= false,
                StrokeWidth = 2 // 设置线宽
            };
            using (zigzag)
            {
                // The zigzag runs along y-10 from x-8 to x+8. Across the middle eight units it
                // alternates between y-12 and y-8 every two units.
                sender.DrawLine(x - 8, y - 10, x - 4, y - 10, zigzag);
                sender.DrawLine(x - 4, y - 10, x - 4, y - 12, zigzag);
                sender.DrawLine(x - 4, y - 12, x - 2, y - 8, zigzag);
                sender.DrawLine(x - 2, y - 8, x - 0, y - 12, zigzag);
                sender.DrawLine(x - 0, y - 12, x + 2, y - 8, zigzag);
                sender.DrawLine(x + 2, y - 8, x + 4, y - 12, zigzag);
                sender.DrawLine(x + 4, y - 12, x + 4, y - 10, zigzag);
                sender.DrawLine(x + 4, y - 10, x + 8, y - 10, zigzag);
            }
            #endregion

            #region Label（变形前）
            // The label is drawn only when Flag_deformation is 0; any other value leaves the
            // spring unlabelled.
            if (Class1.Flag_deformation == 0)
            {
                SKFont L = new SKFont
                {
                    Size = 10,
                    Edging = SKFontEdging.SubpixelAntialias
                };
                using (L)
                {
                    SKPaint Labelstr = new SKPaint
                    {
                        StrokeWidth = 1,
                        Style = SKPaintStyle.Stroke,
                        Color = new SKColor(150, 0, 0, 255)
            };
                    using (Labelstr)
                    {
                        // The text anchor is (x, y-9), at the height of the zigzag.
                        sender.DrawText("k", new SKPoint(x, y - 9), Labelstr);
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// Draws a link symbol (a bar with a red hinge at each end) at node IJ. When N is an
        /// element, the symbol is pushed 8 units toward that element; TT selects horizontal (true)
        /// or vertical (false) orientation.
        /// </summary>
        public static void draw_1bar_joint(SKCanvas sender, int N, int IJ, bool TT)
        {
            float tempX, tempY;//temp
            double tempvX = 0,
                   tempvY = 0,
                   tempAngle = 0;//temp
            // N == 0 means no element is given, so the symbol sits exactly on the node.
            if (N == 0)
            {
                tempX = Class1.PPP[IJ].X;
                tempY = Class1.PPP[IJ].Y;
            }
            else
            {

                tempX = Class1.PPP[IJ].X;
                tempY = Class1.PPP[IJ].Y;
                // The direction is taken from IJ outward along the element, so it is negated at
                // the JJ end. If IJ is neither end, both components stay 0.
                if (IJ == Class1.Ele[N].II)
                {
                    tempvX = Class1.Ele[N].c[0];
                    tempvY = Class1.Ele[N].c[1];
                }
                else if (IJ == Class1.Ele[N].JJ)
                {
                    tempvX = -Class1.Ele[N].c[0];
                    tempvY = -Class1.Ele[N].c[1];
                }
                // sico_alph turns the vector into tempAngle, which the checks below treat as
                // degrees. Negative results are folded into 0..360, e.g. -30 becomes 330.
                sico_alph(tempvX, tempvY, ref tempAngle);
                if (tempAngle < 0)
                {
                    tempAngle += 360;
                }
                // The angle picks one of four 90-degree sectors. For example, 330 falls in the
                // first sector and shifts x by +8, while 100 shifts y by +8. The boundaries 45 and
                // 315 go to the x+ sector, and 135 and 225 to the x- sector.
                if (tempAngle >= 315 || tempAngle <= 45)
                {
                    tempX += 8;
                }
                else if (tempAngle > 45 && tempAngle < 135)
                {
                    tempY += 8;
                }
                else if (tempAngle >= 135 && tempAngle <= 225)
                {
                    tempX -= 8;
                }
                else if (tempAngle > 225 && tempAngle < 315)
                {
                    tempY -= 8;
                }
            }
            // Save/Restore keeps the translate and rotate local to this symbol, so the following
            // draw calls use unshifted coordinates.
            sender.Save();
            sender.Translate(tempX, tempY);
            // Rotating by 270 turns the horizontal bar vertical; TT true leaves it horizontal.
            sender.RotateDegrees(TT == true ? 0 : 270);
            SKPaint fillPaint = new SKPaint
            {
                Color = bCr,
                IsAntialias = false,
                Style = SKPaintStyle.Fill
            };
            using (fillPaint)
            {
                // A 14×4 rectangle in bCr is painted under the bar and hinges.
                sender.DrawRect(new SKRect(-7, -2, 7, 2), fillPaint);
            }

            // Draw a horizontal red line  
            SKPaint linePaint = new SKPaint
            {
                Color = SKColors.Red,
                IsStroke = true,
                IsAntialias= false,
                StrokeWidth = 2
            };
            using (linePaint)
            {
                sender.DrawLine(-5, 0, 5, 0, linePaint);
            }

            // Draw hinged points at both ends  
            draw_Hinged(sender, 0, 0, 4, -5, 0, 1);
            // The hinges have radius 4, sit at local x = ±5 and use colour code 1 (red outline).
            draw_Hinged(sender, 0, 0, 4, 5, 0, 1);

            sender.Restore();
        }
        /// <summary>
        /// Draws a fixed-joint symbol (two red bars, two side posts and four small hinges) at node
        /// IJ. It uses the same sector offset as draw_1bar_joint when N &gt; 0, and a support-based
        /// offset otherwise.
        /// </summary>
        public static void draw_Ori_joint(SKCanvas sender, int N, int IJ, bool TT)
        {
            float tempX, tempY;//temp
            double tempvX = 0,
                   tempvY = 0,
                   tempAngle = 0;//temp
            tempX = Class1.PPP[IJ].X;
            tempY = Class1.PPP[IJ].Y;
            // The offset rules here match draw_1bar_joint exactly.
            if (N > 0)
            {
                if (IJ == Class1.Ele[N].II)
                {
                    tempvX = Class1.Ele[N].c[0];
                    tempvY = Class1.Ele[N].c[1];
                }
                else if (IJ == Class1.Ele[N].JJ)
                {
                    tempvX = -Class1.Ele[N].c[0];
                    tempvY = -Class1.Ele[N].c[1];
                }
                sico_alph(tempvX, tempvY, ref tempAngle);
                if (tempAngle < 0)
                {
                    tempAngle += 360;
                }
                if (tempAngle >= 315 || tempAngle <= 45)
                {
                    tempX += 8;
                }
                else if (tempAngle > 45 && tempAngle < 135)
                {
                    tempY += 8;
                }
                else if (tempAngle >= 135 && tempAngle <= 225)
                {
                    tempX -= 8;
                }
                else if (tempAngle > 225 && tempAngle < 315)
                {
                    tempY -= 8;
                }
            }
            else
            {
                // Any exception in this block, such as an out-of-range index, is swallowed. The
                // symbol is then drawn with whatever x shift had already been applied.
                try
                {
                    GET_ele_node(IJ, 1);
                    // E is the entry at index 1 of the element list returned for IJ.
                    int E = GET_ele_node(IJ, 1)[1];
                    // The shift is added once for every other node in the same MorS group that has
                    // SUP > 0, so two such nodes move the symbol 16 units.
                    for (int i = 1; i <= Class1.N_nod; i++)
                    {
                        if (i != IJ && MorS[i] == MorS[IJ] && Class1.Joi[i].SUP > 0)
                        {
                            if (IJ == Class1.Ele[E].II)
                            {
                                tempX += 8;
                            }
                            else if (IJ == Class1.Ele[E].JJ)
                            {
                                tempX -= 8;
                            }
                        }
                    }
                }
                catch (Exception) { }
            }
            sender.Save();
            sender.Translate(tempX, tempY);
            sender.RotateDegrees(TT == true ? 0 : 270);
            SKPaint fillPaint = new SKPaint
            {
                Color = bCr,
                IsAntialias = false,
                Style = SKPaintStyle.Fill
            };
            using (fillPaint)
            {
                sender.DrawRect(new SKRect(-7, -2, 7, 2), fillPaint);
            }
            SKPaint linePaint = new SKPaint
            {
                Color = SKColors.Red,
                IsStroke = true,
                IsAntialias= false,
                StrokeWidth = 2
            };
            using (linePaint)
            {
                // The red frame has horizontal bars at local y = ±5 and posts at x = ±7 spanning
                // -7..7.
                sender.DrawLine(-5, -5, 5, -5, linePaint);//上横
                sender.DrawLine(-5, 5, 5, 5, linePaint);//下横
                sender.DrawLine(-7, 7, -7, -7, linePaint);//左竖
                sender.DrawLine(7, 7, 7, -7, linePaint);//右竖
            }
            // Four radius-2 red hinges mark the bar ends at (±5, ±5).
            draw_Hinged(sender, 0, 0, 2, -5, -5, 1);
            draw_Hinged(sender, 0, 0, 2, 5, -5, 1);
            draw_Hinged(sender, 0, 0, 2, -5, 5, 1);
            draw_Hinged(sender, 0, 0, 2, 5, 5, 1);
            sender.Restore();
        }
        #endregion

        //搜索杆附属函数。和太多方法有联系，pre，draw_1bar，0AP等
        public static bool find_Element_sc(/*in*/int a,
            /*out*/ref double C1, ref double C2)
        {
            // Computes element a's direction components from the P_XY coordinates of its II and JJ
            // ends: C1 = dy/length and C2 = dx/length, so C1 carries the y part. For example, a
            // segment from (0,0) to (3,4) whose lenth value is 5 gives C1 = 0.8 and C2 = 0.6.
            float Lenth;
            float x1 = Class1.P_XY[Class1.Ele[a].II].X;
            float y1 = Class1.P_XY[Class1.Ele[a].II].Y;
            float x2 = Class1.P_XY[Class1.Ele[a].JJ].X;
            float y2 = Class1.P_XY[Class1.Ele[a].JJ].Y;
            Lenth = lenth(x1, y1, x2, y2);
            // When the length is below eps in magnitude, the method returns false and leaves C1
            // and C2 as the caller passed them.
            if (Math.Abs(Lenth) < eps)
            {
                return false;
            }
            else
            {
                C1 = (y2 - y1) / Lenth;
                C2 = (x2 - x1) / Lenth;
                return true;
            }
        }
        //用于辅助PLUS
        public static void draw_1GAP_joint(SKCanvas G, int N)
        {
            // GET_ele_node's result is read from index 1, so a length of 3 means exactly two
            // entries; nodes with any other count draw nothing.
            int[] temp = GET_ele_node(N, 0);
            // Each of the two elements gets a short mark at node N, drawn with TWE_on so it starts
            // at the node.
            if (temp.Length == 3)
            {
                bool flip = false;
                for (int i = 1; i <= 2; i = i + 1)
                {
                    // The check compares coordinates, not indices. When N's point equals the
                    // element's JJ point, the mark is flipped 180 degrees.
                    if (Class1.P_XY[N].Equals(Class1.P_XY[Class1.Ele[temp[i]].JJ]))
                    {
                        flip = true;
                    }
                    else
                    {
                        flip = false;
                    }
                    draw_1GAP_blank(G, Class1.PPP[N], temp[i], flip, true);
                }
            }
        }
        //用于辅助PLUS
        public static void draw_1GAP_blank(SKCanvas G, SKPoint P,
                               int ele, bool Offset, bool TWE_on = false)
        {
            // The canvas is rotated by the element's c[2], read as degrees, plus 180 when Offset
            // is set. The mark is a 3-unit-wide line in bCr along the rotated x-axis.
            float x = P.X;
            float y = P.Y;
            float Angle = (float)Class1.Ele[ele].c[2];
            if (Offset == true)
            {
                Angle += 180;
            }
            G.Save();
            G.Translate(x, y);
            G.RotateDegrees(Angle);
            using SKPaint pen = new SKPaint
            {
                Color = bCr,
                IsStroke = true,
                IsAntialias= false,
                StrokeWidth = 3
            };
            // With TWE_on the mark covers 0..5 from the point; otherwise it covers 1.5..6.5,
            // leaving a 1.5-unit gap.
            if (TWE_on == true)
            {
                G.DrawLine(0, 0, 5, 0, pen);
            }
            else
            {
                G.DrawLine(1.5f, 0, 6.5f, 0, pen);
            }
            G.Restore();
        }
        /// <summary>
        /// Absolute tolerance of 1e-12; b is widened to double before subtracting.
        /// </summary>
        public static bool EQ(double a, float b)
        {
            return Math.Abs(a - b) < 0.000000000001;
        }
        //用于辅助PLUS
        public static void Offset(int I, ref int N, ref int IJ, bool HorV)
        {
            IJ = 0;
            int temp = 0;
            for (int i = 1; i <= Class1.N_ele; i++)
            {
                // Both ends of each element are tested, II before JJ, and every hit toggles temp.
                if (MorS[I] == MorS[Class1.Ele[i].II])
                {
                    if (EQ(HorV == true ? Math.Abs(Class1.Ele[i].c[0]) : Math.Abs(Class1.Ele[i].c[1]),
                      0) && temp == 0)
                    {
                        temp = 1;
                        N = i;
                        IJ = Class1.Ele[i].II;
                    }
                    else if (EQ(HorV == true ? Math.Abs(Class1.Ele[i].c[0]) : Math.Abs(Class1.Ele[i].c[1]),
                      0) && temp == 1)
                    {
                        // An even number of hits clears the result, while an odd number keeps the
                        // last hit. For example, one hit at element 5's JJ end gives N=5 and
                        // IJ=Ele[5].JJ, but hits on elements 3 and 7 give N=0. With no hits at
                        // all, N keeps the caller's value.
                        temp = 0;
                        N = 0;
                        IJ = 0;
                    }
                }
                if (MorS[I] == MorS[Class1.Ele[i].JJ])
                {
                    if (EQ(HorV == true ? Math.Abs(Class1.Ele[i].c[0]) : Math.Abs(Class1.Ele[i].c[1]),
                      0) && temp == 0)
                    {
                        temp = 1;
                        N = i;
                        IJ = Class1.Ele[i].JJ;
                    }
                    else if (EQ(HorV == true ? Math.Abs(Class1.Ele[i].c[0]) : Math.Abs(Class1.Ele[i].c[1]),
                      0) && temp == 1)
                    {
                        temp = 0;
                        N = 0;
                        IJ = 0;
                    }
                }
            }
            // Whenever no single match is left, IJ falls back to I.
            if (IJ == 0)
            {
                IJ = I;
            }
        }
        /// <summary>
        /// Returns the positions i ≥ 1 where CC[i] equals II, stored from index 1 with slot 0 left
        /// at 0. For example, CC = {_, 4, 2, 4} with II = 4 gives {0, 1, 3}, so Length - 1 is the
        /// match count.
        /// </summary>
        public static int[] GET_N_ARRAY(int II, int[] CC)
        {
            int i;
            int j = 0;
            int[] temp = new int[1];
            for (i = 1; i <= CC.Length - 1; i++)
            {
                if (II == CC[i])
                {
                    j += 1;
                    Array.Resize(ref temp, j + 1);
                    temp[j] = i;
                }
            }
            return temp;
        }
        //PLUS里。
        public static void draw_1bar_blank(SKCanvas sender, SKPoint P,
                               int Ori_Flag, int Offset)
        {
            // Places a 4×4 bCr square at P. Ori_Flag 1 works along x and 2 along y; Offset 1
            // shifts it +7, Offset 2 shifts it -7, and Offset 0 leaves it in place.
            float x, y;
            double Angle = 0;
            x = P.X;
            y = P.Y;
            // The angles are 0/180 for Ori_Flag 1 and 90/270 for Ori_Flag 2. Any other Ori_Flag
            // keeps angle 0 and no shift.
            if (Ori_Flag == 1 && (Offset == 1 || Offset == 0))
            {
                Angle = 0;
            }
            else if (Ori_Flag == 1 && Offset == 2)
            {
                Angle = 180;
            }
            else if (Ori_Flag == 2 && (Offset == 1 || Offset == 0))
            {
                Angle = 90;
            }
            else if (Ori_Flag == 2 && Offset == 2)
            {
                Angle = 270;
            }
            if (Ori_Flag == 1 && Offset == 1)
            {
                x += 7;
            }
            else if (Ori_Flag == 1 && Offset == 2)
            {
                x -= 7;
            }
            else if (Ori_Flag == 2 && Offset == 1)
            {
                y += 7;
            }
            else if (Ori_Flag == 2 && Offset == 2)
            {
                y -= 7;
            }
            sender.Save();
            sender.Translate(x, y);
            sender.RotateDegrees((float)Angle);
            SKPaint Fill = new SKPaint
            {
                Color = bCr,
                IsAntialias = false,
                Style = SKPaintStyle.Fill
            };
            using (Fill)
            {
                // The square is centred on the translated origin.
                sender.DrawRect(new SKRect(-2, -2, 2, 2), Fill);
            }
            sender.Restore();
        }
        /// <summary>
        /// Counts the entries of CC (from index 1) that equal CODE_DISP_NOD[NO, N], using
        /// GET_N_ARRAY's Length - 1.
        /// </summary>
        public static int GET_N_DOF(int N, int NO, int[] CC)
        {
            return GET_N_ARRAY(Class1.CODE_DISP_NOD[NO, N], CC).Length - 1;
        }
    }
}
