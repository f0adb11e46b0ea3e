/*
 * Draws red load symbols with text labels on a SkiaSharp canvas for a structural model: a moment
 * as an arc with an arrowhead, and a joint force as a straight arrow that points vertically or
 * horizontally. Each drawing method scans Class1's node and joint tables for a node at the given
 * point to decide whether to add two short bars. It then asks Plot_load_char for the label, shifts
 * the arrow and the label by element connectivity, and places the text. Plot_load_char tries a
 * short fraction (Dec_Part) and then a surd form from Dec_SQRT, and otherwise prints the decimal.
 * Dec_SQRT squares the value, finds a fraction with Dec_Part_TRUSS_DYN and splits square factors
 * with SQ_R. Shared static state, chiefly NQM_flag and Class1 counters, selects variants, and
 * Plot_load_char changes NQM_flag only for the length of its own calls.
 */
using SkiaSharp;
namespace RENNEREL
{
    public static partial class P
    {
        /// <summary>
        /// 绘制广义荷载符号或广义未知荷载
        /// </summary>
        /// <param name="v">广义荷载数值,正为顺时针,负为逆时针</param>
        /// <param name="x">角点坐标X</param>
        /// <param name="y">角点坐标Y</param>
        public static void Draw_M_ELE_Force(SKCanvas sender, float v, float x, float y, int Lo)
        {
            // Draws a moment as a radius-15 arc with an arrowhead around (x,y), plus a label in vv
            // that Plot_load_char fills from v and Lo. Positive v uses the right-hand arc with
            // text to the right; negative v uses the mirrored left-hand arc.
            string vv = "";
            // Set when a node at this point has one of the listed SUP codes; it then adds two bars
            // across the arc.
            bool round_flag = false;
            // barBrush (width 2) strokes the bars, and Brush (width 1) strokes the radius line;
            // Brush's colour is also passed to the text.
            using (SKPaint barBrush = new SKPaint()
            {
                IsStroke = true,
                IsAntialias = true,
                StrokeWidth = 2,
                Color = SKColors.Red
            })
            using (SKPaint Brush = new SKPaint
            {
                IsStroke = true,
                IsAntialias = true,
                StrokeWidth = 1,
                Color = SKColors.Red,
            })
            {
                int II;
                double angle_rote = 0;
                // Node arrays are 1-based, so the scan runs from 1 to N_nod. Every node whose
                // coordinates match under EQ is checked, and any one with SUP 1, 6, 7 or 10 sets
                // the flag.
                for (II = 1; II <= Class1.N_nod; II++)
                {
                    if (EQ(Class1.PPP[II].X, x) && EQ(Class1.PPP[II].Y, y))
                    {
                        if (Class1.Joi[II].SUP == 1 || Class1.Joi[II].SUP == 6 || Class1.Joi[II].SUP == 7 || Class1.Joi[II].SUP == 10)
                        {
                            round_flag = true;
                        }
                    }
                }
                // A zero moment draws nothing, and this return comes before T_to_xylaph, so there
                // is no transform to undo on this path.
                if (EQ(v, 0)) return;
                // The label is built from the magnitude of v; the sign shows only in which arc is
                // drawn.
                Plot_load_char(v, ref vv, ref Lo);
                // In NQM_flag mode 21, while N_show_MN_F has not passed N_Force_method, the whole
                // symbol is turned +90 degrees for positive v and -90 for negative v; otherwise
                // angle_rote stays 0.
                if (NQM_flag == 21 && Class1.N_show_MN_F <= Class1.N_Force_method)
                {
                    if (v > 0) angle_rote = 90;
                    else
                        angle_rote = -90;
                }
                
                // Units are added only in NQM_flag mode -1 with Unit_flag set, so a label "20"
                // becomes "20kN.m".
                if (NQM_flag == -1 && Class1.Unit_flag)
                {
                    vv += "kN.m";
                }
                                
                // Everything drawn from here up to T_Back_xylaph uses coordinates around a local
                // origin (0,0) at rotation angle_rote; the two calls are paired.
                T_to_xylaph(sender, x, y, angle_rote);
                if (v > 0)
                {
                    // Positive moment: the arc starts at 195 degrees and sweeps 120 degrees.
                    draw_Arc(sender, 0, 0, (15), 195, 120, SKColors.Red);
                    // x and y are reused as the point at 195 degrees on the radius-15 circle: cos
                    // 195° × 15 ≈ -14.49 and sin 195° × 15 ≈ -3.88.
                    x = (float)Math.Cos((225 - 30) * Math.PI / 180) * (15);
                    y = (float)Math.Sin((225 - 30) * Math.PI / 180) * (15);
                    // The radius line from the centre to that point is left out in the rotated
                    // mode-21 drawing.
                    if (NQM_flag != 21 || Class1.N_show_MN_F > Class1.N_Force_method)
                    {
                        sender.DrawLine(0, 0, x, y, Brush);
                    }
                    // Arrowhead at (15,0), radius 15 to the right, with direction components sin
                    // 60° and cos 60° and size arguments 15 and 4.
                    draw_arrow_screen(sender, 15, 0, (float)Math.Sin(60 * Math.PI / 180), (float)Math.Cos(60 * Math.PI / 180), 15, 4, SKColors.Red);
                    // The label sits up and to the right of the centre, at (12,-28).
                    plot_Text(sender, 12, -28, vv, 12, 0, 1, Brush.Color);
                }
                else
                {
                    // In the rotated mode-21 drawing a negative moment is labelled "1", replacing
                    // what Plot_load_char produced.
                    if (NQM_flag == 21 && Class1.N_show_MN_F <= Class1.N_Force_method)
                    {
                        vv = "1";
                    }
                    // Mirror of the positive case: the arc starts at -15 degrees and sweeps -120
                    // degrees.
                    draw_Arc(sender, 0, 0, (15), -15, -120, SKColors.Red);
                    // The x value is negated, so the radius line ends near (14.49, -3.88), the
                    // mirror of the positive case.
                    x = (float)(-Math.Cos((225 - 30) * Math.PI / 180) * (15));
                    y = (float)Math.Sin((225 - 30) * Math.PI / 180) * (15);
                    if (NQM_flag != 21 || Class1.N_show_MN_F > Class1.N_Force_method)
                    {
                        sender.DrawLine(0, 0, x, y, Brush);
                    }
                    // Arrowhead at (-15,0) with its x direction component negated, mirroring the
                    // positive arrow.
                    draw_arrow_screen(sender, -15, 0, (float)Math.Sin(60 * Math.PI / 180), -(float)Math.Cos(60 * Math.PI / 180), 15, 4, SKColors.Red);
                    plot_Text(sender, -12, -28, vv, 12, 0, 1, Brush.Color);
                }
                // Besides round_flag, the bars are drawn in NQM_flag mode 11 or 12 while N_show_MN
                // has not passed N_dis.
                if (round_flag || ((NQM_flag == 11 || NQM_flag == 12) && Class1.N_show_MN <= Class1.N_dis))
                {
                    // Two vertical strokes at x = ±2.5 run from y -11 to -19, which spans the
                    // radius-15 level above the centre.
                    sender.DrawLine(-2.5f, -11f, -2.5f, -19f,barBrush);
                    sender.DrawLine(2.5f, -11f, 2.5f, -19f, barBrush);
                }
                // Undoes the transform set by T_to_xylaph before returning.
                T_Back_xylaph(sender);

                barBrush.Dispose();
                Brush.Dispose();
            }
        }
        #region 输出分数平方根
        #region 检查是否为完全平方数

        public static bool SQ_R(int A, ref int B, ref int C)  //输入整数A，是否含平方因数，求得平方因数B2，剩余部分C（A=B2*C）
        {
            int i;
            // Divisors i are tried in rising order, so the first match gives the smallest C and
            // therefore the largest square factor B². Example A=12: i=1 gives 12 and i=2 gives 6,
            // neither a square; i=3 gives 4, so B=2, C=3 and the result is true.
            for (i = 1; i <= A / 3; i++)
            {
                // i divides A here, so A / i is exact. It counts as a square when its truncated
                // root equals its root under EQ.
                if (A % i == 0 && EQ((int)Math.Sqrt(A / i) - Math.Sqrt(A / i), 0))
                {
                    B = (int)(Math.Sqrt(A / (double)i));
                    // With i=1 a perfect square such as 9 returns B=3, C=1. Since i ≤ A/3 forces
                    // A/i ≥ 3, a true result always has B ≥ 2.
                    C = i;
                    return true;
                }
            }
            // Reached when no factor is found. For A below 3, or A zero or negative, the loop does
            // not run at all. Example A=2 gives B=1, C=2 and false.
            B = 1;
            C = A;
            return false;
        }

        #endregion

        #region 分解分数

        /// <summary>
        /// 分解分数
        /// </summary>
        /// <param name="A">数值</param>
        /// <param name="PART"> 最简分数分子PART[0]/分母PART[1]</param>
        /// <returns></returns>
        public static bool Dec_Part_TRUSS_DYN(double A,ref int[] PART)
        {
            // Approximates A by a fraction through a continued-fraction expansion of |A|, then
            // accepts it only if the denominator is small and the fraction matches A.
            int SS;
            double A1;
            long[] frac = { 0, 1 }, Q = { 0 };
            long qq;
            // PART is replaced first, so an early false return leaves it as {0,0}.
            PART = new int[2];
            A1 = A;
            SS = System.Math.Sign(A);
            A = Math.Abs(A);
            // Magnitudes above 100000 are rejected at once.
            if (A > 100000)
            {
                return false;
            }
            int i = 0;
            // Each pass stores the integer part as the next partial quotient in Q and keeps the
            // fractional part. When that part drops below 0.0001 the expansion stops; otherwise
            // its reciprocal is expanded next.
            while (true)
            {
                Array.Resize<long>(ref Q, (i + 1));
                Q[i] = (int)A;
                A = A - (int)A;
                if (A < 0.0001) //零点进位，跳出循环
                    break;
                i++;
                A = 1 / A;

                // At most eight partial quotients, Q[0] to Q[7], are allowed; needing a ninth
                // returns false.
                if (i == 8)//超过8重，直接跳出
                {
                    return false;
                }
            }
            // The fraction is rebuilt from the last quotient outward. Holding num/den for the
            // tail, each step forms Q[i-1] + den/num = (Q[i-1]·num + den)/num: the new numerator
            // goes into frac[1], and the swap then places it in frac[0]. Example 0.75: Q =
            // {0,1,3}; start 3/1, then 4/3, then 3/4.
            frac[0] = Q[i];
            frac[1] = 1;
            for (i = Q.Length - 1; i >= 1; i--)
            {
                frac[1] = Q[i - 1] * frac[0] + frac[1];
                qq = frac[0];
                frac[0] = frac[1];
                frac[1] = qq;
            }
            // Both terms must fit in int before they are narrowed into PART.
            if (Int32.MinValue > frac[0] || Int32.MaxValue < frac[0] || Int32.MinValue > frac[1] || Int32.MaxValue < frac[1])
            {
                return false;
            }
            // The sign goes on the numerator only, so the denominator stays positive.
            frac[0] = SS * frac[0];
            PART[0] = (int)frac[0];
            PART[1] = (int)frac[1];
            // Accepts only denominators below 15000 whose quotient matches the original signed A
            // under EQ_99. A false result here still leaves the fraction in PART.
            if (frac[1] < 15000 && (EQ_99((double)frac[0] / frac[1], A1)))
            {
                return true;
            }
            return false;
        }

        #endregion

        #region 分解开平方 整数

        /// <summary>
        /// 分解开平方
        /// </summary>
        /// <param name="A">数值</param>
        /// <param name="SQ">返回[0]为分母，[1]为系数，[2]为根号内数值</param>
        /// <returns></returns>
        public static bool Dec_SQRT(double A,ref int[] SQ)
        {

            // Expresses A as SQ[1]·√SQ[2] / SQ[0], with the sign of A on SQ[1], when the result is
            // small enough to print.
            int nn;

            int s = 0, n = 0;
            int[] PART = new int[2];
            SQ = new int[3];
            // The sign is kept apart because squaring A discards it.
            nn = Math.Sign(A);
            // Squaring turns a surd such as √3/2 ≈ 0.8660 into a rational 0.75, which
            // Dec_Part_TRUSS_DYN can match as 3/4.
            A *= A;
            if (Dec_Part_TRUSS_DYN(A, ref PART))
            {
                if (PART[1] == 1)//分母为1的情况，小数化成分数
                {
                    // An integer square p is split as p = s²·n, so √p = s√n; for example p=12
                    // gives {1,2,3}.
                    if (SQ_R(PART[0], ref s, ref n))
                    {
                        SQ[0] = 1; SQ[1] = s; SQ[2] = n;
                    }
                    else
                    {
                        SQ[0] = 1;
                        SQ[1] = 1;
                        // When the square cannot be split, the radicand is the integer square
                        // PART[0] with coefficient 1.
                        SQ[2] = PART[0];
                    }
                }
                else //分母不为1的情况
                {
                    // For p/q with q = s²·n, √(p/q) = √(p·n)/(s·n), so the denominator is s·n and
                    // the radicand n·p. Example 0.75 = 3/4: 4 = 2²·1, so SQ = {2,1,3}, which is
                    // √3/2.
                    if (SQ_R(PART[1], ref s, ref n))
                    {
                        SQ[0] = s * n; SQ[1] = 1; SQ[2] = n * PART[0];
                    }
                    else
                    {
                        // When q has no square factor, √(p/q) = √(p·q)/q.
                        SQ[0] = PART[1];
                        SQ[1] = 1;
                        SQ[2] = PART[0] * PART[1];
                    }
                    // Any square factor left in the radicand moves into the coefficient; for
                    // example a radicand of 8 becomes coefficient 2 and radicand 2.
                    if (SQ_R(SQ[2], ref s, ref n))
                    {
                        SQ[1] = SQ[1] * s;
                        SQ[2] = n;
                    }
                }
                // The sign of A is attached to the coefficient.
                SQ[1] = nn * SQ[1];
                // A radicand of 1 over these denominators is a plain decimal, so the surd form is
                // declined. For example 0.1 squares to 1/100 and gives {10,1,1}; 0.04 squares to
                // 1/625 and gives {25,1,1}.
                if (SQ[2] == 1 && (SQ[0] == 10 || SQ[0] == 100 || SQ[0] == 1000 || SQ[0] == 1000))
                {
                    return false;
                }
                if (SQ[2] == 1 && (SQ[0] == 20 || SQ[0] == 25 || SQ[0] == 50 || SQ[0] == 500))
                {
                    return false;
                }
                // The radicand must lie in 1..500. A zero input yields radicand 0 and fails here.
                if (SQ[2] > 500 || SQ[2] < 1)
                {
                    return false;
                }
                else
                    return true;
            }
            else
                return false;
        }

        #endregion

        #region  把S符号前增加系数V

        /// <summary>
        /// 把S符号前增加系数V,如 0√A=>V√A
        /// </summary>
        /// <param name="V">前系数</param>
        /// <param name="S">含有√的字符串</param>
        /// <param name="TT">True小数化,False有效数字位数输出</param>
        /// <returns></returns>
        public static string OUTPUT_SQR(double V, string S, bool TT = false)
        {
            // v holds as strings the denominator [0], the signed coefficient [1] and the radicand
            // [2], in the same order as Dec_SQRT's array.
            string[] v;
            int[] vv = new int[] { };
            int NS = 3; //默认小数点后三位;
            string[] numSQRT;
            // With TT the surd split is skipped: the coefficient is printed with at most NS = 3
            // decimals (2.34567 gives "2.346"), and the denominator and radicand are "1".
            if (TT)
            {
                v = new string[3];
                v[1] = V.ToString("0.#####");
                string ss = "0.";
                if (NS >= 0)
                {
                    for (int i = 1; i <= NS; i++)
                    {
                        ss += "#";
                    }
                    v[1] = V.ToString(ss);
                }
                v[0] = "1";
                v[2] = "1";
            }
            else
            if (Dec_SQRT(V, ref vv))
            {
                v = new string[3];
                for (int i = 0; i < 3; i++)
                {
                    v[i] = vv[i].ToString();
                }
            }
            else
            {
                // Fallback: the coefficient is printed with up to five decimals, with no radical
                // and no denominator.
                v = new string[3];
                v[1] = V.ToString("0.#####");
                v[0] = "1";
                v[2] = "1";
            }
            // A coefficient that prints as "0" gives "0", whatever S holds.
            if (v[1] == "0")
            { return "0"; }
            // S is split at '/'. The first part is written after the radical, and a second part,
            // if present, after the denominator. A first part of "1" is dropped, so "1/m" adds
            // only "/m".
            numSQRT = S.Split('/');
            if (numSQRT[0] == "1") numSQRT[0] = "";
            // Every branch below builds the same shape: the coefficient (left out if "1", just "-"
            // if "-1"), then "√radicand~" when the radicand is not "1", then S's first part, then
            // "/" and the denominator when it is not "1", then S's second part. Example:
            // V≈0.8660254 with S="kN/m" gives v = {"2","1","3"} and the result "√3~kN/2m".
            if (numSQRT.Length == 2)
            {
                if (v[0] != "1")
                {
                    if (v[2] == "1")
                    {
                        // With no radical and an empty first part, the coefficient is written even
                        // when it is "1", so the result is "1/2m" rather than "/2m".
                        if (numSQRT[0] != "")
                        {
                            if (v[1] == "1")
                            {
                                return numSQRT[0] + "/" + v[0] + numSQRT[1];
                            }
                            else if (v[1] == "-1")
                            {
                                return "-" + numSQRT[0] + "/" + v[0] + numSQRT[1];
                            }
                            else
                                return v[1] + numSQRT[0] + "/" + v[0] + numSQRT[1];
                        }
                        else
                            return v[1] + "/" + v[0] + numSQRT[1];
                    }
                    else
                    {
                        if (numSQRT[0] != "")
                        {
                            if (v[1] == "1")
                            {
                                return "√" + v[2] + "~" + numSQRT[0] + "/" + v[0] + numSQRT[1];
                            }
                            else if (v[1] == "-1")
                            {
                                return "-√" + v[2] + "~" + numSQRT[0] + "/" + v[0] + numSQRT[1];
                            }
                            else
                                return v[1] + "√" + v[2] + "~" + numSQRT[0] + "/" + v[0] + numSQRT[1];
                        }
                        else
                        {
                            if (v[1] == "1")
                            {
                                return "√" + v[2] + "~/" + v[0] + numSQRT[1];
                            }
                            else if (v[1] == "-1")
                            {
                                return "-√" + v[2] + "~/" + v[0] + numSQRT[1];
                            }
                            else return v[1] + "√" + v[2] + "~/" + v[0] + numSQRT[1];
                        }
                    }
                }
                else
                {
                    // A denominator of "1" writes no "/" of its own; only S's second part follows
                    // its slash.
                    if (v[2] == "1")
                    {
                        if (numSQRT[0] != "")
                        {
                            if (v[1] == "1")
                            {
                                return numSQRT[0] + "/" + numSQRT[1];
                            }
                            else if (v[1] == "-1")
                            {
                                return "-" + numSQRT[0] + "/" + numSQRT[1];
                            }
                            else
                                return v[1] + numSQRT[0] + "/" + numSQRT[1];
                        }
                        else
                            return v[1] + "/" + numSQRT[1];
                    }
                    else
                    {

                        if (numSQRT[0] != "")
                        {
                            if (v[1] == "1")
                            {
                                return "√" + v[2] + "~" + numSQRT[0] + "/" + numSQRT[1];
                            }
                            else if (v[1] == "-1")
                            {
                                return "-√" + v[2] + "~" + numSQRT[0] + "/" + numSQRT[1];
                            }
                            else return v[1] + "√" + v[2] + "~" + numSQRT[0] + "/" + numSQRT[1];
                        }
                        else
                        {
                            if (v[1] == "1")
                            {
                                return "√" + v[2] + "~/" + numSQRT[1];
                            }
                            else if (v[1] == "-1")
                            {
                                return "-√" + v[2] + "~/" + numSQRT[1];
                            }
                            else
                                return v[1] + "√" + v[2] + "~/" + numSQRT[1];
                        }
                    }
                }
            }
            else
            {
                // S without a '/' (or with more than one) reaches here, and only its first part is
                // used.
                if (v[0] != "1")
                {
                    if (v[2] == "1")
                    {
                        if (numSQRT[0] != "")
                        {
                            if (v[1] == "1")
                            {
                                return numSQRT[0] + "/" + v[0];
                            }
                            else if (v[1] == "-1")
                            {
                                return "-" + numSQRT[0] + "/" + v[0];
                            }
                            else
                                return v[1] + numSQRT[0] + "/" + v[0];
                        }
                        else
                            return v[1] + "/" + v[0];
                    }
                    else
                    {
                        if (numSQRT[0] != "")
                        {
                            if (v[1] == "1")
                            {
                                return "√" + v[2] + "~" + numSQRT[0] + "/" + v[0];
                            }
                            else if (v[1] == "-1")
                            {
                                return "-√" + v[2] + "~" + numSQRT[0] + "/" + v[0];
                            }
                            else
                                return v[1] + "√" + v[2] + "~" + numSQRT[0] + "/" + v[0];
                        }
                        else
                        {
                            if (v[1] == "1")
                            {
                                return "√" + v[2] + "~/" + v[0];
                            }
                            else if (v[1] == "-1")
                            {
                                return "-√" + v[2] + "~/" + v[0];
                            }
                            else
                                return v[1] + "√" + v[2] + "~/" + v[0];
                        }
                    }
                }
                else
                {
                    if (v[2] == "1")
                    {
                        if (numSQRT[0] != "")
                        {
                            if (v[1] == "1")
                            {
                                return numSQRT[0];
                            }
                            else if (v[1] == "-1")
                            {
                                return "-" + numSQRT[0];
                            }
                            else
                                return v[1] + numSQRT[0];
                        }
                        else return v[1];
                    }
                    else
                    {

                        if (numSQRT[0] != "")
                        {
                            if (v[1] == "1")
                            {
                                return "√" + v[2] + "~" + numSQRT[0];
                            }
                            else if (v[1] == "-1")
                            {
                                return "-√" + v[2] + "~" + numSQRT[0];
                            }
                            else
                                return v[1] + "√" + v[2] + "~" + numSQRT[0];
                        }
                        else
                            if (v[1] == "1")
                        {
                            // Radical with coefficient 1 and nothing else to append, for example
                            // "√2~".
                            return "√" + v[2] + "~";
                        }
                        else if (v[1] == "-1")
                        {
                            return "-√" + v[2] + "~";
                        }
                        else
                            return v[1] + "√" + v[2] + "~";
                    }
                }
            }
        }

        #endregion

        #region  分解成带根号分数 输出函数
        /// <summary>
        /// Fills vv with the label for v. Lo 95 or 93 gives "X" followed by v, Lo 94 or 92 gives
        /// "1"; otherwise Lo sets where the PARA_CHAR[1] symbol goes and its power. Except for the
        /// Lo 95/93 label, the text shows the magnitude of v, so callers convey the sign by
        /// direction. Lo is passed by ref but not changed here.
        /// </summary>
        public static void Plot_load_char(double v, ref string vv, ref int Lo)
        {
            if (Lo == 95 || Lo == 93)
            {
                // The signed value is used here, so v = -3 gives "X-3".
                vv = "X" + v.ToString();
            }
            else if (Lo == 94 || Lo == 92) vv = "1";
            else       
            {
                vv = "";
                bool havaPart = false;
                bool haveSQRT = false;
                int[] vvP = new int[2] { 0, 0 };
                int[] vvQ = new int[1] { 0 };
                int[] vvS = new int[3] { 1, 1, 1 };
                // Only values whose printed magnitude is longer than four characters are tried as
                // fractions or surds. For example 0.5 ("0.5") goes straight to the decimal path,
                // while 0.333333 is tried.
                if (Math.Abs(v).ToString().Length > 4)
                {
                    // NQM_flag is saved in vvQ[0], set to 11 while Dec_Part and Dec_SQRT run, and
                    // restored after them, so callers see their own mode afterwards.
                    vvQ[0] = NQM_flag;
                    NQM_flag = 11;    //用于进入dec_Part()
                    if (Dec_Part(v, ref vvP))
                    {
                        havaPart = true;
                    }

                    if (Dec_SQRT(v, ref vvS))
                    {
                        // The coefficient is made positive, because the label shows the magnitude
                        // only.
                        vvS[1] = Math.Abs(vvS[1]);
                        if (vvS[0] != 1 || vvS[2] != 1)//排除1√1
                        {
                            haveSQRT = true;
                        }
                    }
                    // A fraction whose numerator and denominator together print longer than four
                    // characters is dropped. For example 123/457 ("123457") falls back to the surd
                    // or decimal, while 1/3 ("13") is kept; a minus sign on the numerator counts
                    // toward the length.
                    if (((vvP[0].ToString() + vvP[1].ToString()).Length > 4))
                    {
                        havaPart = false;
                    }
                    NQM_flag = vvQ[0];//NQM_flag 恢复
                }
                
                // When both forms succeed, the fraction wins over the surd.
                if (havaPart)
                {
                    if (Class1.PARA_CHAR[1] != "")
                    {
                        // Lo -2 and -1 put PARA_CHAR[1] squared or plain in the denominator, 1 and
                        // 2 put it in the numerator, and 0 omits it; any other Lo leaves vv empty.
                        // Example: if vvP is {1,3} with Lo=-1 and PARA_CHAR[1]="l", vv becomes
                        // "/3l".
                        switch (Lo)
                        {
                            case -2:
                                vv = "/" + (vvP[1] == 1 ? "" : vvP[1].ToString()) + Class1.PARA_CHAR[1] + "^2";
                                break;
                            case -1:
                                vv = "/" + (vvP[1] == 1 ? "" : vvP[1].ToString()) + Class1.PARA_CHAR[1];
                                break;
                            case 0:
                                vv = (vvP[1] == 1 ? "" : "/" + vvP[1].ToString());
                                break;
                            case 1:
                                vv = Class1.PARA_CHAR[1] + (vvP[1] == 1 ? "" : "/" + vvP[1].ToString());
                                break;
                            case 2:
                                vv = Class1.PARA_CHAR[1] + "^2" + (vvP[1] == 1 ? "" : "/" + vvP[1].ToString());
                                break;
                        }
                    }
                    else
                    {
                        // With no PARA_CHAR[1] symbol the denominator is written as it is,
                        // whatever its value.
                        vv = "/" + vvP[1];
                    }
                    // A PARA_CHAR[4] symbol goes in front, preceded by the numerator's magnitude
                    // unless that is 1. Example: vvP {1,3}, Lo=1, PARA_CHAR[1]="l",
                    // PARA_CHAR[4]="q" gives "l/3" and then "ql/3".
                    if (Class1.PARA_CHAR[4] != "")
                    {
                        if (EQ(Math.Abs(vvP[0]), 1))
                        {
                            vv = Class1.PARA_CHAR[4] + vv;
                        }
                        else
                            vv = Math.Abs(vvP[0]) + Class1.PARA_CHAR[4] + vv;
                    }
                    else
                    {
                        // A bare "1" is used only when nothing else would be shown.
                        if (vv == "" && Math.Abs(vvP[0]) == 1)
                        {
                            vv = "1";
                        }
                        else
                            vv = Math.Abs(vvP[0]) + vv;
                    }
                }
                else if (haveSQRT)
                {
                    vv = OUTPUT_SQR(Math.Abs(v), Class1.Unit[1]);

                    // Same placement by Lo as in the fraction path, but the denominator is vvS[0]
                    // and is omitted when it is 1.
                    if (Class1.PARA_CHAR[1] != "")
                    {
                        switch (Lo)
                        {
                            case -2:
                                vv = "/" + (vvS[0] == 1 ? "" : vvS[0].ToString()) + Class1.PARA_CHAR[1] + "^2";
                                break;
                            case -1:
                                vv = "/" + (vvS[0] == 1 ? "" : vvS[0].ToString()) + Class1.PARA_CHAR[1];
                                break;
                            case 0:
                                vv = (vvS[0] == 1 ? "" : "/" + vvS[0].ToString());
                                break;
                            case 1:
                                vv = Class1.PARA_CHAR[1] + (vvS[0] == 1 ? "" : "/" + vvS[0].ToString());
                                break;
                            case 2:
                                vv = Class1.PARA_CHAR[1] + "^2" + (vvS[0] == 1 ? "" : "/" + vvS[0].ToString());
                                break;
                        }
                    }
                    else
                    {
                        vv = (vvS[0] == 1 ? "" : "/" + vvS[0].ToString());
                    }

                    // The coefficient and "√radicand~" go before the PARA_CHAR[4] symbol, each
                    // left out when equal to 1.
                    if (Class1.PARA_CHAR[4] != "")
                    {
                        if (EQ(vvS[1], 1) && EQ(vvS[2], 1))
                        {
                            vv = Class1.PARA_CHAR[4] + vv;
                        }
                        else if (EQ(vvS[1], 1) && !EQ(vvS[2], 1))
                        {
                            vv = "√" + vvS[2] + "~" + Class1.PARA_CHAR[4] + vv;
                        }
                        else if (!EQ(vvS[1], 1) && EQ(vvS[2], 1))
                        {
                            vv = vvS[1] + Class1.PARA_CHAR[4] + vv;
                        }
                        else
                            vv = vvS[1] + "√" + vvS[2] + "~" + Class1.PARA_CHAR[4] + vv;
                    }
                    else
                    {
                        // Example with no symbols: vvS {2,1,3} gives vv "/2" and then "√3~/2".
                        if (EQ(vvS[1], 1) && EQ(vvS[2], 1))
                        {
                            // A leading "1" keeps the label from starting with a bare "/".
                            if (vv.StartsWith("/"))
                            {
                                vv = 1 + vv;
                            }
                        }
                        else if (EQ(vvS[1], 1) && !EQ(vvS[2], 1))
                        {
                            vv = "√" + vvS[2] + "~" + vv;
                        }
                        else if (!EQ(vvS[1], 1) && EQ(vvS[2], 1))
                        {
                            vv = vvS[1] + vv;
                        }
                        else
                            vv = vvS[1] + "√" + vvS[2] + "~" + vv;
                    }
                }
                else
                {
                    // v is narrowed to float precision before it is printed as the plain number.
                    v = (float)v;
                    // If PARA_CHAR[1] is empty, vv stays "" from its start.
                    if (Class1.PARA_CHAR[1] != "")
                    {
                        switch (Lo)
                        {
                            case -2:
                                vv = "/" + Class1.PARA_CHAR[1] + "^2";
                                break;
                            case -1:
                                vv = "/" + Class1.PARA_CHAR[1];
                                break;
                            case 0:
                                vv = "";
                                break;
                            case 1:
                                vv = Class1.PARA_CHAR[1];
                                break;
                            case 2:
                                vv = Class1.PARA_CHAR[1] + "^2";
                                break;
                        }
                    }
                    if (Class1.PARA_CHAR[4] != "")
                    {
                        // A magnitude of 1 shows the PARA_CHAR[4] symbol alone, with no "1" before
                        // it.
                        if (EQ(Math.Abs(v), 1))
                        {
                            vv = Class1.PARA_CHAR[4] + vv;
                        }
                        else
                            vv = Math.Abs((float)v) + Class1.PARA_CHAR[4] + vv;
                    }
                    else
                        if (vv == "")
                    {
                        // With no symbols the label is just the magnitude; for example v = -2.5
                        // gives "2.5".
                        vv = Math.Abs((float)v) + "";
                    }
                    else if (vv != "" && EQ(Math.Abs(v), 1))
                    {
                        // A magnitude of 1 keeps the symbol alone ("l"), but a denominator form
                        // becomes "1/l".
                        if (vv.StartsWith("/"))
                        {
                            vv = 1 + vv;
                        }
                    }
                    else
                    {
                        // Example: v = -2.5, PARA_CHAR[1]="l", Lo=2 and PARA_CHAR[4]="" give "l^2"
                        // and then "2.5l^2".
                        vv = Math.Abs((float)v) + vv;
                    }

                }
            }
        }
        #endregion
        #endregion
        #region 绘制各种符号

        #region 直线
        // x y起始坐标,L长度; si忽略为0正为1负为-1,co忽略为0正为1负为-1, width_line,color1颜色
        public static void draw_Line_L(SKCanvas sender, float x, float y, float L, float si, float co, float width_line, SKColor color1)

        {
            float x1, x2, y1, y2;
            using (SKPaint paint = new SKPaint()
            {
                Color = color1,
                IsStroke = true,
                IsAntialias = true,
                StrokeWidth = width_line
            })
            {
                // The line runs from (x,y) to (x + L·co, y + L·si); a negative L runs against the
                // direction (co, si).
                x1 = x;
                y1 = y;
                x2 = x1 + L * co;
                y2 = y1 + L * si;
                sender.DrawLine(x1, y1, x2, y2, paint);
            }
        }
        #endregion
        #region 集中力
        //集中力画图,it seems to be 35 pixcel long
        public static void draw_force(SKCanvas sender, double foRce, float si, float co, float x, float y, SKColor C1)

        {
            // Draws a force along direction (co, si) that ends at (x,y): an arrow between (x,y)
            // and the point 35 back, plus a width-2 segment from 15 to 33 back along the shaft.
            // Example: si=1, co=0 at (100,200) gives an arrow between (100,200) and (100,165) and
            // a segment from (100,185) to (100,167).
            float x1, y1;
            float L1 = -35, L2 = -15;
            x1 = x + L1 * co;
            y1 = y + L1 * si;
            draw_Arrow(sender, x, y, x1, y1, 2, C1);
            x += L2 * co;
            y += L2 * si;
            draw_Line_L(sender, x, y, 18 * (-1), si, co, 2, C1);
        }
        #endregion
        #region 集中力 垂直

        public static void Draw_V_joint_Force(SKCanvas sender, double v, float x, float y, int Lo, int N)
        {
            // Draws a vertical point force at (x,y) for node N. With Skia's downward y, positive v
            // puts the arrow above the point and negative v below it, with the label at the
            // arrow's far side.
            string vv = "";
            bool round_flag = false;
            SKPoint p;
            p = new SKPoint();

            // T scales the label's x offset: 0.2·T = 2 pixels.
            float T = 10f;
            for (int II = 1; II <= Class1.N_nod; II++)
            {
                if (EQ(Class1.PPP[II].X, x) && EQ(Class1.PPP[II].Y, y))
                {
                    // Vertical forces use SUP codes 1, 3, 4, 5, 7 and 12 to set round_flag.
                    if (Class1.Joi[II].SUP == 1 || Class1.Joi[II].SUP == 3 || Class1.Joi[II].SUP == 4 || Class1.Joi[II].SUP == 5 || Class1.Joi[II].SUP == 7 || Class1.Joi[II].SUP == 12)
                    {
                        round_flag = true;
                    }
                }
            }          
                                  

            // Entries of EE2 are read from index 1 upward.
            int[] EE2 = GET_ele_node(N,0);           
            int ii = 0;
            int kk = 0;
            // ii becomes 1 when some listed element with c[1] equal to 0 has its JJ end at N's
            // coordinates; the next loop sets kk the same way for the II end.
            for (int EE = 1; EE <= EE2.Length - 1; EE++)
            {
                if (EQ(Class1.Ele[EE2[EE]].c[1], 0) && Class1.P_XY[N].Equals( Class1.P_XY[Class1.Ele[EE2[EE]].JJ] ))
                {
                    ii = 1;
                    break ;
                }
            }
            for (int EE = 1; EE <= EE2.Length - 1; EE++)
            {
                if (EQ(Class1.Ele[EE2[EE]].c[1], 0) && Class1.P_XY[N].Equals(Class1.P_XY[Class1.Ele[EE2[EE]].II]))
                {
                    kk = 1;
                    break;
                }
            }
            /************角度*******************/
            if (Lo != 95 && Lo != 94)
            {
                // Lo 95 and 94 skip this shift. When only kk is set a positive force moves 35
                // down; when only ii is set a negative force moves 35 up; with both or neither
                // there is no shift.
                if ((ii == 0 && kk == 0) || (ii == 1 && kk == 1)) //左右都有单元
                {
                }
                else if (ii == 0 && kk == 1)//左无单元，左边端点为节点
                {
                    if (v > 0)                   
                            y += 35;                    
                }
                else if (ii == 1 && kk == 0)//右有单元，右边端点为节点
                {
                    if (v < 0)                   
                            y -= 35;                    
                }
            }
            /*结束计算角度  剪力偏移*/
            Plot_load_char(v, ref vv, ref Lo);
            // Positive v: si=1 places the arrow's far end 35 above the point.
            if (v > 0)
            {

                draw_force(sender, 0, 1, 0, x, y, SKColors.Red);
                // The unit is "m" when round_flag is set and "kN" otherwise, and is added only
                // with Unit_flag in NQM_flag mode -1.
                if (Class1.Unit_flag && NQM_flag == -1 && round_flag == true)
                {
                    vv += "m";
                }
                else if (Class1.Unit_flag && NQM_flag == -1 && round_flag == false)
                {
                    vv += "kN";
                }
                /*结束计算角度  平移*/
                if (ii == 0 && kk == 0) //左右都无单元
                {
                }
                else if (ii == 0 && kk == 1)//左无单元，左边端点为节点
                {
                    // The same shift is applied again after the arrow is drawn, so it moves only
                    // the label, and here without the Lo check. Example: v>0, only kk, Lo=0, at
                    // y0: the arrow runs between y0+35 and y0, and the label lands at y0+70-35 =
                    // y0+35.
                    if (v > 0)
                        y += 35;
                    
                }
                else if (ii == 1 && kk == 0)//右有单元，右边端点为节点
                {
                    if (v < 0)
                        y -= 35;
                    
                }
                /*结束计算角度  平移*/
                if (NQM_flag == 19)
                {
                    // In NQM_flag mode 19 the fixed string is placed at (x+5, y-38) instead of the
                    // value label.
                    p.X = x + 5;
                    p.Y = y - 38;
                    using (SKPaint Brush = new SKPaint { Color = SKColors.Red, IsStroke = true, IsAntialias = true, StrokeWidth = 1, })
                    {
                        plot_Text(sender, p.X, p.Y, "#2Z5", 12, 0, 1, Brush.Color, 0, 2);
                    }
                }
                else
                {
                    using (SKPaint Brush = new SKPaint { Color = SKColors.Red, IsStroke = true, IsAntialias = true, StrokeWidth = 1, })
                    {
                        // Otherwise the text is vv, or "#2X5" followed by v when Lo is 95 or 93,
                        // at (x+2, y-35) in size 13.
                        plot_Text(sender, x + 0.2f * T, y - 35, Lo == 95 || Lo == 93 ? "#2X5" + v : vv, 13, 0, 1, Brush.Color);
                    }
                }

            }
            else if (v < 0)
            {
                // Negative v: si=-1 places the arrow's far end 35 below the point.
                draw_force(sender, 0, -1, 0, x, y, SKColors.Red);
                // && binds tighter than ||, so the bars are drawn for round_flag, for mode 11 or
                // 12 while N_show_MN has not passed N_dis, or for NQM_flag 511 to 559.
                if (round_flag == true || (NQM_flag == 11 || NQM_flag == 12) && Class1.N_show_MN <= Class1.N_dis || (NQM_flag > 510 && NQM_flag < 560))
                {
                    using (SKPaint Brush = new SKPaint { Color = SKColors.Red, IsStroke = true, IsAntialias = true, StrokeWidth = 2, })
                    {
                        // These strokes at y+21 and y+25, across x±4, fall on the shaft segment
                        // that draw_force drew from 15 to 33 below the point.
                        sender.DrawLine(x + 4, y + 25, x - 4, y + 25, Brush);
                        sender.DrawLine(x + 4, y + 21, x - 4, y + 21, Brush);
                    }
                }
                if (Class1.Unit_flag && NQM_flag == -1 && round_flag == true)
                {
                    vv += "m";
                }
                else if (Class1.Unit_flag && NQM_flag == -1 && round_flag == false)
                {
                    vv += "kN";
                }
                /*结束计算角度  平移*/
                if (ii == 0 && kk == 0) //左右都无单元
                {
                }
                else if (ii == 0 && kk == 1)//左无单元，左边端点为节点
                {
                    if (v > 0)
                        y += 35;
                    
                }
                else if (ii == 1 && kk == 0)//右有单元，右边端点为节点
                {
                    // As in the positive branch, this second shift moves only the label.
                    if (v < 0)
                        y -= 35;
                    
                }
                /*结束计算角度  平移*/
                using (SKPaint Brush = new SKPaint { Color = SKColors.Red, IsStroke = true, IsAntialias = true, StrokeWidth = 1, })
                {
                    // The label goes below the arrow at y+35 and shows the magnitude even for Lo
                    // 95 or 93.
                    plot_Text(sender, x + 0.6f, y + 35, Lo == 95 || Lo == 93 ? "#2X5" + Math.Abs(v) : vv, 12, 0, 1, Brush.Color, 1, 1, 0);
                }
            }
        }

        #endregion
        #region 集中力 水平
        public static void Draw_H_joint_Force(SKCanvas sender, double v, float x, float y, int Lo, int N)
        {
            // Horizontal counterpart of Draw_V_joint_Force: the direction is co = Sign(v) and the
            // shifts act on x.
            string vv = "";
            float T = 10f;
            bool round_flag = false;
            SKPoint p;
            p = new SKPoint();
            for (int II = 1; II <= Class1.N_nod; II++)
            {
                if (EQ(Class1.PPP[II].X, x) && EQ(Class1.PPP[II].Y, y))
                {
                    // Horizontal forces use SUP codes 1, 2, 4, 5, 6 and 13 to set round_flag.
                    if (Class1.Joi[II].SUP == 1 || Class1.Joi[II].SUP == 2 || Class1.Joi[II].SUP == 4 || Class1.Joi[II].SUP == 5 || Class1.Joi[II].SUP == 6 || Class1.Joi[II].SUP == 13)
                    {
                        round_flag = true;
                    }
                }
            }            
            Plot_load_char(v, ref vv, ref Lo);

            int EE1;
            /*计算符号*/
            int sh, sk, jmh;
            // sh and sk are the bar x offsets and jmh the label x offset. Positive v (co=1) puts
            // the arrow's far end at x-35, so all three lie to the left; negative v mirrors them
            // to the right. Zero sets them to 0, but nothing is drawn then.
            if (v > 0)
            {
                sh = -25;
                sk = -21;
                jmh = -35;
            }
            else if (v < 0)
            {
                sh = 25;
                sk = 21;
                jmh = 30;
            }
            else
            {
                sh = 0; sk = 0; jmh = 0;
            }
            /*结束计算符号*/

            /************角度*******************/

            /*求有几个杆件 公共端点*/
            int[] EE2 = GET_ele_node(N,0);
            int ii = 0; //判断第一个都有ii=1否则ii=0
            int kk = 0;
            // Here the elements must have c[1] equal to 1; ii is set for a JJ end at N's
            // coordinates and kk for an II end.
            for (EE1 = 1; EE1 < EE2.Length; EE1++)
            {
                if (EQ(Class1.Ele[EE2[EE1]].c[1], 1) && Class1.P_XY[N].Equals(Class1.P_XY[Class1.Ele[EE2[EE1]].JJ]))
                {
                    ii = 1;
                    break;
                }
            }
            for (EE1 = 1; EE1 < EE2.Length; EE1++)
            {
                if (EQ(Class1.Ele[EE2[EE1]].c[1], 1) && Class1.P_XY[N].Equals(Class1.P_XY[Class1.Ele[EE2[EE1]].II]))
                {
                    kk = 1;
                    break;
                }
            }
            /*结束求几个杆件*/
            if (Lo != 95 && Lo != 94)//剪力已经经过端点处理
            {
                // When only kk is set a negative force moves 35 left; when only ii is set a
                // positive force moves 35 right.
                if ((ii == 0 && kk == 0) || (ii == 1 && kk == 1)) //左右都有单元
                {
                }
                else if (ii == 0 && kk == 1)//左无单元，左边端点为节点
                {
                    if (v < 0)
                        x -= 35;
                }
                else if (ii == 1 && kk == 0)//右有单元，右边端点为节点
                {
                    if (v > 0)
                        x += 35;
                }
            }
            /*结束计算角度  剪力偏移*/

            if (!EQ(v, 0))
            {
                // Same bar condition as for vertical forces.
                if (round_flag == true || (NQM_flag == 11 || NQM_flag == 12) && Class1.N_show_MN <= Class1.N_dis || (NQM_flag > 510 && NQM_flag < 560))
                {
                    using (SKPaint Brush = new SKPaint { Color = SKColors.Red, IsStroke = true, IsAntialias = true, StrokeWidth = 2, })
                    {
                        // Vertical strokes y±4 at 21 and 25 from the point lie on the shaft
                        // segment drawn by draw_force.
                        sender.DrawLine(x + sh, y - 4, x + sh, y + 4, Brush);//左边竖线
                        sender.DrawLine(x + sk, y - 4, x + sk, y + 4, Brush);
                    }
                }
                // si=0 and co=Sign(v) make the arrow horizontal.
                draw_force(sender, 0, 0, Math.Sign(v), x, y, SKColors.Red);
                if (Class1.Unit_flag && NQM_flag == -1 && round_flag == true)
                {
                    vv += "m";
                }
                else if (Class1.Unit_flag && NQM_flag == -1 && round_flag == false)
                {
                    vv += "kN";
                }
                /*结束计算角度  平移*/
                if ((ii == 0 && kk == 0) || (ii == 1 && kk == 1)) //左右都有单元
                {
                }
                else if (ii == 0 && kk == 1)//左无单元，左边端点为节点
                {
                    // Repeating the shift after drawing moves only the label. Example: v=-5, only
                    // kk, Lo=0, at x0: the arrow spans x0-35 to x0, and the label x is x0-70+30 =
                    // x0-40.
                    if (v < 0)
                        x -= 35;
                }
                else if (ii == 1 && kk == 0)//右有单元，右边端点为节点
                {
                    if (v > 0)
                        x += 35;
                }
                if (NQM_flag == 19)
                {
                    // Mode 19 writes the fixed string followed by N_show_MN at (x+sh, y-16).
                    p.X = x + sh;
                    p.Y = y - 16;
                    using (SKPaint Brush = new SKPaint { Color = SKColors.Red, IsStroke = true, IsAntialias = true, StrokeWidth = 1, })
                    {
                        plot_Text(sender, p.X, p.Y, "#2Z5" + Class1.N_show_MN, 12, 0, 1, Brush.Color, 0, 2);
                    }
                }
                else
                {
                    using (SKPaint Brush = new SKPaint { Color = SKColors.Red, IsStroke = true, IsAntialias = true, StrokeWidth = 1, })
                    {
                        // Otherwise the label goes at (x+jmh, y-3), showing the magnitude with the
                        // "#2X5" prefix for Lo 95 or 93.
                        plot_Text(sender, x + jmh, y - 0.3f * T, Lo == 95 || Lo == 93 ? "#2X5" + Math.Abs(v) : vv, 12, 0, 1, Brush.Color, 0, 2);
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
