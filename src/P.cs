/*
 * Draws joint loads (forces and moments) with arrowheads, arcs and labels on a SkiaSharp canvas,
 * and supplies the angle helpers these symbols use. All model data is read from Class1's shared
 * static arrays: members in Ele, joints in Joi, loads in Pnod, screen points in PPP, model
 * coordinates in P_XY and displacement codes in CODE_DISP_NOD. draw_Force_joint walks the nodal
 * loads, picks a pixel offset from the member end kind and joint type, then sends each load to the
 * force or moment drawer for its direction. Draw_M_joint_Force draws around (0,0) in frames set by
 * T_to_xylaph; each must be undone by T_Back_xylaph before the next one is set.
 */
using SkiaSharp;

namespace RENNEREL
{
    public static partial class P
    {
        /// <summary>
        /// Builds s from si and co and builds a as a rotation by alph degrees, then keeps only row
        /// 0 of b = s·a. With MatMul as the row-by-column product, si1 = si·cos α + co·sin α and
        /// co1 = co·cos α − si·sin α, which are sin(θ+α) and cos(θ+α) when si = sin θ and co = cos
        /// θ. Example: si = 0, co = 1, alph = 90 gives si1 = 1, co1 = 0, up to rounding. SC_M_bar_j
        /// passes a cosine as si and a sine as co.
        /// </summary>
        public static void Tran_sc(double si, double co, double alph, ref double si1, ref double co1)
        {
            double[,] s = new double[2, 2], a = new double[2, 2], b = new double[2, 2];
            s[0, 0] = si;
            s[0, 1] = co;
            s[1, 0] = -co;
            s[1, 1] = si;
            double alph1 = alph * Math.PI / 180;
            a[0, 0] = Math.Cos(alph1);
            a[0, 1] = -Math.Sin(alph1);
            a[1, 0] = Math.Sin(alph1);
            a[1, 1] = Math.Cos(alph1);
            b = MatMul(s, a);
            si1 = b[0, 0];
            co1 = b[0, 1];
        }
        /// <summary>
        /// Gives the sine and cosine of the direction used to place a moment symbol at joint Nod.
        /// EE is 1-based and EE[0] is never read. If the members at the joint lie on both sides of
        /// the widest pair, the result is si = 0, co = 1. Otherwise it is the bisector of the two
        /// members that are furthest apart.
        /// </summary>
        public static void SC_M_bar_j(int Nod, int[] EE, ref double si, ref double co)
        {
            double[] c, s, xx, yy, aa;
            double alph0 = 0, alph11 = 0;
            int Is = 0, Ie = 0, Ms = 0, Me = 0;
            Is = 1;
            // Slot 0 of EE is skipped, so members sit in slots 1..Ie. The work arrays are sized Ie
            // + 1 so they can be indexed by the same i.
            Ie = EE.Length - 1;
            c = new double[Ie + 1];
            s = new double[Ie + 1];
            xx = new double[Ie + 1]; yy = new double[Ie + 1]; aa = new double[Ie + 1];
            for (int i = Is; i <= Ie; i++)
            {
                c[i] = Class1.Ele[EE[i]].c[0];
                s[i] = Class1.Ele[EE[i]].c[1];
                // The direction is reversed when Nod is the member's II end, so that every
                // member's angle is measured the same way from the joint.
                if (Nod == Class1.Ele[EE[i]].II)
                {
                    c[i] = -c[i]; s[i] = -s[i];
                }

                // The later checks against 180 and 360 treat aa[i] as an angle in degrees.
                sico_alph(c[i], s[i], ref aa[i]);
            }
            // For every ordered pair, the gap is folded into 0..180; for example, 350 and 10 give
            // 340, which folds to 20. Because the test is strictly greater, the first pair with
            // the largest gap wins. If no gap is positive, as with a single member, Ms and Me stay
            // 0 and the unset aa[0] = 0 yields si = 0, co = 1.
            alph0 = 0;
            alph11 = 0;
            for (int i = Is; i <= Ie; i++)
            {
                for (int j = Is; j <= Ie; j++)
                {
                    if (j != i)
                    {
                        alph0 = Math.Abs(aa[i] - aa[j]);
                        if (alph0 > 180) alph0 = 360 - alph0;
                        if (alph0 > alph11) { Ms = i; Me = j; alph11 = alph0; }
                    }
                }
            }
            // Each member except Ms is turned by −aa[Ms] and counted by the sign of its first
            // output xx. A member giving exactly 0 counts on neither side.
            int n1 = 0, n2 = 0;
            for (var i = Is; i <= Ie; i++)
            {
                if (i != Ms)
                {
                    Tran_sc(c[i], s[i], -aa[Ms], ref xx[i], ref yy[i]);
                    if (xx[i] > 0) n1 += 1;
                    else if (xx[i] < 0) n2 += 1;
                }
            }
            if ((n1 > 0) && (n2 > 0))
            {
                si = 0; co = 1;
            }
            else
            {
                // Example: aa[Ms] = 350 and aa[Me] = 10 differ by 340, so aa[Me] becomes 370 and
                // the mean is 360, giving si = 0, co = 1. Without this step the mean would be 180,
                // pointing away from both members.
                if (Math.Abs(aa[Ms] - aa[Me]) > 180)
                {
                    if (aa[Ms] > aa[Me])
                        aa[Me] += 360;
                    else
                        aa[Ms] += 360;
                }
                si = Math.Sin(((aa[Ms] + aa[Me]) / 2) * Math.PI / 180);
                co = Math.Cos(((aa[Ms] + aa[Me]) / 2) * Math.PI / 180);
            }
        }
        //画箭头
        public static void draw_Arrow(SKCanvas G, float x1, float y1, float x2, float y2, int flag, SKColor color1)
        {
            float lenth;
            float LL = 0, lll = 0;
            lenth = P.lenth(x1, y1, x2, y2);
            // The flag picks the head length LL and half-width lll. Any other flag leaves both at
            // 0, so all three triangle points fall on (x1,y1).
            switch (flag)
            {
                case 1:
                    LL = 10; lll = 3;
                    break;
                case 2:
                    LL = 15; lll = 4;
                    break;
                case 3:
                    LL = 20; lll = 5;
                    break;
            }
            float si, co;
            // (co, si) is the unit vector from (x2,y2) toward (x1,y1). The head's tip lands on
            // (x1,y1) and its base lies back toward (x2,y2).
            si = -(y2 - y1) / lenth; co = -(x2 - x1) / lenth;
            draw_arrow_screen(G, x1, y1, si, co, LL, lll, color1);
        }
        /// <summary>
        /// Works like the float overload but takes SKPoints and also accepts flags −2, −1, 0 and 4.
        /// Unlisted flags again give a zero-size head.
        /// </summary>
        public static void draw_Arrow(SKCanvas sender, SKPoint p1, SKPoint p2, int flag, SKColor color1)
        {
            float lenth;
            float LL = 0, lll = 0;
            lenth = P.lenth(p1, p2);
            switch (flag)
            {
                case -1:
                    LL = 3; lll = 1.5f;
                    break;
                case -2:
                    LL = 6; lll = 2;
                    break;
                case 0:
                    LL = 7; lll = 3;
                    break;
                case 1:
                    LL = 10; lll = 3;
                    break;
                case 2:
                    LL = 15; lll = 4;
                    break;
                case 3:
                    LL = 20; lll = 5;
                    break;
                case 4:
                    LL = 30; lll = 10;
                    break;
            }
            float si, co;
            si = -(p2.Y - p1.Y) / lenth; co = -(p2.X - p1.X) / lenth;
            draw_arrow_screen(sender, p1.X, p1.Y, si, co, LL, lll, color1);
        }
        /// <summary>
        /// Fills a triangle with its tip at (x,y) and its base corners LL back along −(co,si), lll
        /// to either side. Example: tip (0,0), si = 0, co = −1, LL = 10, lll = 3 gives corners
        /// (10,−3) and (10,3), so the head points toward negative x.
        /// </summary>
        public static void draw_arrow_screen(SKCanvas G, float x, float y, float si, float co,
            float LL, float lll, SKColor color1)
        {
            SKPoint[] pp = new SKPoint[3];
            pp[0].X = x; pp[0].Y = y;
            pp[1] = P.Point_RO(pp[0], si, co, lll, -LL);
            pp[2] = P.Point_RO(pp[0], si, co, -lll, -LL);
            using var Pen = new SKPaint
            {
                Color = color1,
                Style = SKPaintStyle.Fill,
                IsAntialias = true
            };
            using var headPath = new SKPath();
            headPath.MoveTo(pp[0]);
            headPath.LineTo(pp[1]);
            headPath.LineTo(pp[2]);
            headPath.Close();
            G.DrawPath(headPath, Pen);
        }
        /// <summary>
        /// Maps local (x,y) to screen, with x running along (−si, co) and y along (co, si) from
        /// origin PP. Both axes are unit length when si² + co² = 1, so a negative y moves opposite
        /// (co, si).
        /// </summary>
        public static SKPoint Point_RO(SKPoint PP, float si, float co, float x, float y)
        {
            return new SKPoint(PP.X - x * si + y * co, PP.Y + x * co + y * si);
        }
        //点的自由度数
        public static int GET_nub_DF(int Nod, int    Ori)
        {
            if (Class1.IS_TRUSS == true) return 1;
            // Starts at 1 for Nod itself. It adds one for each node j in 1..N_nod at the same P_XY
            // whose code for Ori is positive and differs from Nod's code k; Nod itself never adds,
            // since its code equals k. Counting is per node, not per distinct code: Nod coded 5
            // with two coincident nodes coded 6 gives 3.
            int k, j, nub_DF = 1; k = Class1.CODE_DISP_NOD[Ori, Nod];
            for (j = 1; j <= Class1.N_nod; j++)
            {
                if (Class1.P_XY[j].Equals(Class1.P_XY[Nod]) && Class1.CODE_DISP_NOD[Ori, j] > 0 && k != Class1.CODE_DISP_NOD[Ori, j])
                    nub_DF += 1;
            }
            return nub_DF;
        }
        public static void draw_Arc(SKCanvas sender, float x, float y, int R, float ang_S, float ang_E, SKColor color1)
        {
            using var Pen2 = new SKPaint()
            {
                Color = color1,
                StrokeWidth = 2,
                IsStroke = true,
                Style = SKPaintStyle.Stroke,
                IsAntialias = true
            };
            // SkiaSharp's DrawArc reads its third argument as a sweep, so ang_E is the sweep in
            // degrees from ang_S, not an end angle. With y pointing down on screen, positive
            // sweeps turn clockwise, and useCenter false draws no radii.
            var rect = new SKRect(x - R, y - R, x + R, y + R);
            sender.DrawArc(rect, ang_S, ang_E, false, Pen2);
        }
        //画节点力偶
        public static void Draw_M_joint_Force(SKCanvas sender, double v, int Nod, int Lo)
        {
            // A zero moment draws nothing, not even a label.
            if (v == 0) return;
            float x0, y0;
            float xp0 = 0, yp0 = 0;
            string sXY = "";
            int Flag = 0;
            bool is_bianjie = false;
            using SKPaint Pen1 = new SKPaint()
            {
                Color = SKColors.Red,
                IsStroke = true,
                IsAntialias = true,
                StrokeWidth = 1
            };
            using SKPaint redpen = new SKPaint()
            {
                Color = SKColors.Red,
                IsStroke = true,
                IsAntialias = true,
                StrokeWidth = 2
            };
            int[] nums;
            double beta = 0, alph0 = 0;
            x0 = Class1.PPP[Nod].X;
            y0 = Class1.PPP[Nod].Y;
            // An is_bianjie joint (SUP 1, 6, 7 or 10) pulls the symbol 10 px the other way, adds
            // the double strokes, omits the unit suffix and moves the label.
            if (Class1.Joi[Nod].SUP == 1 || Class1.Joi[Nod].SUP == 6 || Class1.Joi[Nod].SUP == 7 || Class1.Joi[Nod].SUP == 10)
                is_bianjie = true;
            // Plot_load_char fills sXY, the label text, from v. Lo goes by ref, so it may be
            // changed.
            Plot_load_char(v, ref sXY, ref Lo);
            // nums[1] is read only when nums has length 2. Otherwise Flag stays 0, the symbol
            // stays on the node and beta stays 0.
            nums = GET_ele_node(Nod, 1);
            if (nums.Length == 2)
            {
                sico_alph(Class1.Ele[nums[1]].c[0], Class1.Ele[nums[1]].c[1], ref alph0);
                if (Class1.Ele[nums[1]].II == Nod) //若II端为节点，则量xp0
                {
                    Flag = 1;
                    if (Class1.Ele[nums[1]].jnt_endxy[0] == 1)
                    {
                        // The offset is 25 when jnt_endxy[0] is 1 and 20 otherwise. It moves the
                        // centre by xp0·(c[1], c[0]); for example, c = (0, 1) with xp0 = 20 adds
                        // 20 to x0 and leaves y0 unchanged.
                        xp0 = (25);
                    }
                    else
                        xp0 = (20);

                    if (is_bianjie) xp0 = -10;
                    x0 += (float)(xp0 * Class1.Ele[nums[1]].c[1]);
                    y0 += (float)(xp0 * Class1.Ele[nums[1]].c[0]);
                    beta += alph0 - 90;
                }
                else if (Class1.Ele[nums[1]].JJ == Nod)
                {
                    //若JJ端为节点，则量yp0
                    Flag = 2;
                    if (Class1.Ele[nums[1]].jnt_endxy[1] == 1)
                    {
                        yp0 = (25);
                    }
                    else
                        yp0 = (20);

                    if (is_bianjie) yp0 = -10;
                    // The JJ end uses the same offset rule with jnt_endxy[1] but subtracts it,
                    // shifting the centre the opposite way from the II case.
                    x0 -= (float)(yp0 * Class1.Ele[nums[1]].c[1]);
                    y0 -= (float)(yp0 * Class1.Ele[nums[1]].c[0]);
                    // Here beta becomes alph0 + 90. At the II end it is alph0 - 90, so the arc
                    // turns to face the member from the opposite end.
                    beta -= (-alph0 - 90);
                }
            }
            // The arc, tail, arrowhead and strokes below are drawn around (0,0) in the frame set
            // here at (x0,y0), turned by beta.
            T_to_xylaph(sender, x0, y0, beta);
            if (v > 0)
            {
                // For positive v, the arc starts at 195° and sweeps 120° clockwise to 315°. The
                // tail endpoint is truncated toward zero to (−14,−3). The tail is drawn only when
                // Flag is 0 and the NQM_flag 21 case does not hold.
                draw_Arc(sender, 0, 0, 15, 195, 120, SKColors.Red);
                xp0 = (int)(Math.Cos(3.4033920413889422) * 15);
                yp0 = (int)(Math.Sin(3.4033920413889422) * 15);
                if (NQM_flag == 21 && Class1.N_show_MN_F <= Class1.N_Force_method) { }
                else
                {
                    if (Flag == 0)
                        sender.DrawLine(0, 0, xp0, yp0, Pen1);
                }

                // The arrowhead tip sits at (15,0), and its base centre lies 15 back along (cos
                // 60°, sin 60°), at about (7.5,−13).
                draw_arrow_screen(sender, 15, 0, (float)Math.Sin(Math.PI / 3), (float)Math.Cos(Math.PI / 3), 15, 4, SKColors.Red);
            }
            else
            {
                // Only negative moments replace the label with "1" in the NQM_flag 21 case.
                if (NQM_flag == 21 && Class1.N_show_MN_F <= Class1.N_Force_method) sXY = "1";
                // This is the positive symbol mirrored across the vertical axis. The arc runs from
                // −15° sweeping −120° to −135°, the tail point is (14,−3), and the arrowhead sits
                // at (−15,0) with co negated.
                draw_Arc(sender, 0, 0, 15, -15, -120, SKColors.Red);
                xp0 = (int)(-Math.Cos(3.4033920413889422) * 15);
                yp0 = (int)(Math.Sin(3.4033920413889422) * 15);
                if (NQM_flag == 21 && Class1.N_show_MN_F <= Class1.N_Force_method) { }
                else
                {
                    if (Flag == 0)
                        sender.DrawLine(0, 0, xp0, yp0, Pen1);
                }

                draw_arrow_screen(sender, -15, 0, (float)Math.Sin(Math.PI / 3), (float)-Math.Cos(Math.PI / 3), 15, 4, SKColors.Red);
            }
            // Both arcs pass through 270°, the point (0,−15). The two strokes at x = ±2.5, from y
            // = −11 to −19, therefore cross the arc at its top.
            if (is_bianjie || ((NQM_flag == 11 || NQM_flag == 12) && Class1.N_show_MN <= Class1.N_dis) ||
                (NQM_flag > 510 && NQM_flag < 560))
            {
                sender.DrawLine(-2.5f, -11, -2.5f, -19, redpen);
                sender.DrawLine(2.5f, -11, 2.5f, -19, redpen);
            }
            T_Back_xylaph(sender);

            // The label frame is re-rotated to the member angle after the arc frame is undone.
            // With no member or several members it is reset to 0, so the text stays horizontal.
            if (nums.Length == 2) sico_alph(Class1.Ele[nums[1]].c[0], Class1.Ele[nums[1]].c[1], ref beta);
            else beta = 0;

            // The label frame keeps the same centre (x0,y0) as the arc, including the member-end
            // offset.
            T_to_xylaph(sender, x0, y0, beta);
            if (Class1.Unit_flag && NQM_flag == (int)Const.Joint_minMoment && !is_bianjie) sXY += "kN.m";
            // s_pen only supplies its colour to plot_Text.
            using (SKPaint s_pen = new SKPaint() { Color = SKColors.Red, StrokeWidth = 1, IsStroke = true, Style = SKPaintStyle.Stroke })
            {
                // At the II end (Flag 1), the label goes left of the symbol, at (−26,−22). Flag 2
                // puts it at (26,−22) and Flag 0 can use (12,−22). The two branches also pass 1
                // versus 2 as plot_Text's tenth argument.
                if (Flag == 1)
                {
                    if (is_bianjie)
                        plot_Text(sender, (float)(-32 * Math.Cos(alph0 * Math.PI / 180)), (float)(32 * Math.Sin(alph0 * Math.PI / 180)),
                            sXY, 12, 0, 1, s_pen.Color, 1, 1, 0);
                    else
                    {
                        if ((NQM_flag != 21 || Class1.N_show_MN_F > Class1.N_Force_method) && Flag == 0)
                            plot_Text(sender, 12, -22, sXY, 12, 0, 1, s_pen.Color, 1, 1, 0);
                        else
                            plot_Text(sender, -26, -22, sXY, 12, 0, 1, s_pen.Color, 1, 1, 0);
                    }
                }
                else
                {
                    // alph0 is still 0 when no single member was found, so an is_bianjie label
                    // then sits at (−32, 0).
                    if (is_bianjie)
                        plot_Text(sender, (float)(-32 * Math.Cos(alph0 * Math.PI / 180)), (float)(32 * Math.Sin(alph0 * Math.PI / 180)),
                            sXY, 12, 0, 1, s_pen.Color, 1, 1, 0);
                    else
                    {
                        if ((NQM_flag != 21 || Class1.N_show_MN_F > Class1.N_Force_method) && Flag == 0)
                            plot_Text(sender, 12, -22, sXY, 12, 0, 1, s_pen.Color, 1, 2, 0);
                        else
                            plot_Text(sender, 26, -22, sXY, 12, 0, 1, s_pen.Color, 1, 2, 0);
                    }
                }
            }

            // Undoes the label frame so later drawing on sender is not rotated or shifted.
            T_Back_xylaph(sender);
        }
        //绘制节点力
        public static void draw_Force_joint(SKCanvas sender)
        {
            // Loads run 1..N_P_nod, and entries with Nod ≤ 0 are skipped. dx, dy and H restart at
            // 0 for each load, so a load matching no case below is drawn with no offset.
            for (var I = 1; I <= Class1.N_P_nod; I++)
            {
                if (Class1.Pnod[I].Nod > 0)
                {
                    int j;
                    int[] Numsj;
                    int dx = 0, dy = 0, H = 0;
                    // If several coincident nodes carry different codes for this direction, the
                    // offset comes from the end kind of the member found by GET_ele_node(Nod, 3).
                    // j selects jnt_endxy[0] for its II end and jnt_endxy[1] for its JJ end.
                    if (P.GET_nub_DF(Class1.Pnod[I].Nod, Class1.Pnod[I].Ori) > 1)
                    {
                        Numsj = P.GET_ele_node(Class1.Pnod[I].Nod, 3);
                        // If the node is neither end of that member, return leaves
                        // draw_Force_joint entirely, so no later load in the list is drawn.
                        if (Class1.Pnod[I].Nod == Class1.Ele[Numsj[1]].II)
                            j = 0;
                        else if (Class1.Pnod[I].Nod == Class1.Ele[Numsj[1]].JJ)
                            j = 1;
                        else return;
                        switch (Class1.Ele[Numsj[1]].jnt_endxy[j])
                        {
                            // Material, Hide and Jnt_N ends leave the offset at 0.
                            case (int)Ele_node_kind.Material:
                                break;
                            case (int)Ele_node_kind.Hide:
                                break;
                            case (int)Ele_node_kind.Jnt_N:
                                break;
                            case (int)Ele_node_kind.Rigid:
                                bool is_continue = false, is_same = false;
                                // Only for IS_joint 0: if the node has exactly two members (numsm
                                // length 3), both with c[2] P.EQ 0, each member's ends are checked
                                // for a different node at the same P_XY. That node's IS_joint of 3
                                // sets is_continue, and 4 sets is_same.
                                if (IS_joint[Class1.Pnod[I].Nod] == 0)
                                {
                                    var numsm = P.GET_ele_node(Class1.Pnod[I].Nod, 0);
                                    if (numsm.Length == 3 && P.EQ(Class1.Ele[numsm[1]].c[2], 0f) &&
                                        P.EQ(Class1.Ele[numsm[2]].c[2], 0f))
                                    {
                                        for (var k = 1; k <= 2; k++)
                                        {
                                            if (Class1.Pnod[I].Nod != Class1.Ele[numsm[k]].II &&
                                                Class1.P_XY[Class1.Pnod[I].Nod].Equals(
                                                    Class1.P_XY[Class1.Ele[numsm[k]].II]))
                                            {
                                                if (IS_joint[Class1.Ele[numsm[k]].II] == 3) is_continue = true;
                                                if (IS_joint[Class1.Ele[numsm[k]].II] == 4) is_same = true;
                                            }
                                            else if (Class1.Pnod[I].Nod != Class1.Ele[numsm[k]].JJ &&
                                                     Class1.P_XY[Class1.Pnod[I].Nod]
                                                         .Equals(Class1.P_XY[Class1.Ele[numsm[k]].JJ]))
                                            {
                                                if (IS_joint[Class1.Ele[numsm[k]].JJ] == 3) is_continue = true;
                                                if (IS_joint[Class1.Ele[numsm[k]].JJ] == 4) is_same = true;
                                            }
                                        }
                                    }
                                }

                                // The checks run in priority order. IS_joint 1 or 2 gives no
                                // offset even when the flags are set; then 3 or is_continue gives
                                // H = 7, then 4 or is_same gives 6, then 9 gives 6. The single |
                                // evaluates both bools, which gives the same result here.
                                if (IS_joint[Class1.Pnod[I].Nod] == 1 || IS_joint[Class1.Pnod[I].Nod] == 2) { }
                                else if ((IS_joint[Class1.Pnod[I].Nod] == 3) | is_continue)
                                {
                                    H = 7;
                                    if (Class1.Ele[Numsj[1]].II == Class1.Pnod[I].Nod)
                                    {
                                        // The II end gets +H·(c[1], c[0]) and the JJ end the
                                        // negative, truncated toward zero. Example: c = (0.6, 0.8)
                                        // with H = 7 gives (5,4) at II and (−5,−4) at JJ.
                                        dx = (int)(H * Class1.Ele[Numsj[1]].c[1]);
                                        dy = (int)(H * Class1.Ele[Numsj[1]].c[0]);
                                    }
                                    else if (Class1.Ele[Numsj[1]].JJ == Class1.Pnod[I].Nod)
                                    {
                                        dx = (int)(-H * Class1.Ele[Numsj[1]].c[1]);
                                        dy = (int)(-H * Class1.Ele[Numsj[1]].c[0]);
                                    }
                                }
                                else if (IS_joint[Class1.Pnod[I].Nod] == 4 || is_same)
                                {
                                    H = 6;
                                    if (Class1.Ele[Numsj[1]].II == Class1.Pnod[I].Nod)
                                    {
                                        dx = (int)(H * Class1.Ele[Numsj[1]].c[1]);
                                        dy = (int)(H * Class1.Ele[Numsj[1]].c[0]);
                                    }
                                    else if (Class1.Ele[Numsj[1]].JJ == Class1.Pnod[I].Nod)
                                    {
                                        dx = (int)(-H * Class1.Ele[Numsj[1]].c[1]);
                                        dy = (int)(-H * Class1.Ele[Numsj[1]].c[0]);
                                    }
                                }
                                else if (IS_joint[Class1.Pnod[I].Nod] == 9)
                                {
                                    H = 6;
                                    if (Class1.Ele[Numsj[1]].II == Class1.Pnod[I].Nod)
                                    {
                                        dx = (int)(H * Class1.Ele[Numsj[1]].c[1]);
                                        dy = (int)(H * Class1.Ele[Numsj[1]].c[0]);
                                    }
                                    else if (Class1.Ele[Numsj[1]].JJ == Class1.Pnod[I].Nod)
                                    {
                                        dx = (int)(-H * Class1.Ele[Numsj[1]].c[1]);
                                        dy = (int)(-H * Class1.Ele[Numsj[1]].c[0]);
                                    }
                                }

                                break;
                            case (int)Ele_node_kind.Fix:
                                // Fix, Jnt_I and Jnt_J ends all use H = 14, while Jnt_IJ uses 7.
                                // All use the same II/JJ sign rule.
                                H = 14;
                                if (Class1.Ele[Numsj[1]].II == Class1.Pnod[I].Nod)
                                {
                                    dx = (int)(H * Class1.Ele[Numsj[1]].c[1]);
                                    dy = (int)(H * Class1.Ele[Numsj[1]].c[0]);
                                }
                                else if (Class1.Ele[Numsj[1]].JJ == Class1.Pnod[I].Nod)
                                {
                                    dx = (int)(-H * Class1.Ele[Numsj[1]].c[1]);
                                    dy = (int)(-H * Class1.Ele[Numsj[1]].c[0]);
                                }

                                break;
                            case (int)Ele_node_kind.Jnt_I:
                                H = 14;
                                if (Class1.Ele[Numsj[1]].II == Class1.Pnod[I].Nod)
                                {
                                    dx = (int)(H * Class1.Ele[Numsj[1]].c[1]);
                                    dy = (int)(H * Class1.Ele[Numsj[1]].c[0]);
                                }
                                else if (Class1.Ele[Numsj[1]].JJ == Class1.Pnod[I].Nod)
                                {
                                    dx = (int)(-H * Class1.Ele[Numsj[1]].c[1]);
                                    dy = (int)(-H * Class1.Ele[Numsj[1]].c[0]);
                                }

                                break;
                            case (int)Ele_node_kind.Jnt_J:
                                H = 14;
                                if (Class1.Ele[Numsj[1]].II == Class1.Pnod[I].Nod)
                                {
                                    dx = (int)(H * Class1.Ele[Numsj[1]].c[1]);
                                    dy = (int)(H * Class1.Ele[Numsj[1]].c[0]);
                                }
                                else if (Class1.Ele[Numsj[1]].JJ == Class1.Pnod[I].Nod)
                                {
                                    dx = (int)(-H * Class1.Ele[Numsj[1]].c[1]);
                                    dy = (int)(-H * Class1.Ele[Numsj[1]].c[0]);
                                }

                                break;
                            case (int)Ele_node_kind.Jnt_IJ:
                                H = 7;
                                if (Class1.Ele[Numsj[1]].II == Class1.Pnod[I].Nod)
                                {
                                    dx = (int)(H * Class1.Ele[Numsj[1]].c[1]);
                                    dy = (int)(H * Class1.Ele[Numsj[1]].c[0]);
                                }
                                else if (Class1.Ele[Numsj[1]].JJ == Class1.Pnod[I].Nod)
                                {
                                    dx = (int)(-H * Class1.Ele[Numsj[1]].c[1]);
                                    dy = (int)(-H * Class1.Ele[Numsj[1]].c[0]);
                                }

                                break;
                        }
                    }
                    else
                    {
                        // With a single degree of freedom, only an IS_joint 3 node qualifies for
                        // an offset. GET_ele_node(Nod, 3) must have length 2 and CODE_DISP_NOD[2,
                        // MorS[Nod]] must equal Value_normal, which gives H = 12; every other node
                        // gets no offset.
                        if (IS_joint[Class1.Pnod[I].Nod] == 3)
                        {
                            Numsj = P.GET_ele_node(Class1.Pnod[I].Nod, 3);
                            if (Numsj.Length == 2)
                            {
                                if (Class1.CODE_DISP_NOD[2, MorS[Class1.Pnod[I].Nod]] == (int)Const.Value_normal)
                                {
                                    H = 12;
                                    if (Class1.Ele[Numsj[1]].II == Class1.Pnod[I].Nod)
                                    {
                                        dx = (int)(H * Class1.Ele[Numsj[1]].c[1]);
                                        dy = (int)(H * Class1.Ele[Numsj[1]].c[0]);
                                    }
                                    else if (Class1.Ele[Numsj[1]].JJ == Class1.Pnod[I].Nod)
                                    {
                                        dx = (int)(-H * Class1.Ele[Numsj[1]].c[1]);
                                        dy = (int)(-H * Class1.Ele[Numsj[1]].c[0]);
                                    }
                                }
                            }
                        }
                    }

                    switch (Class1.Pnod[I].Ori)
                    {
                        // Normal loads are drawn in a frame rotated by theta around the node, so dx
                        // and dy act as offsets local to that frame. X and Y loads instead receive
                        // absolute screen positions.
                        case (int)Const.Value_normal:
                            T_to_xylaph(sender, Class1.PPP[Class1.Pnod[I].Nod].X, Class1.PPP[Class1.Pnod[I].Nod].Y,
                                Class1.Pnod[I].theta);
                            Draw_V_joint_Force(sender, Class1.Pnod[I].P, dx, dy, Class1.Pnod[I].about_L,
                                Class1.Pnod[I].Nod);
                            T_Back_xylaph(sender);
                            break;
                        case (int)Const.Value_X:
                            Draw_H_joint_Force(sender, Class1.Pnod[I].P, Class1.PPP[Class1.Pnod[I].Nod].X + dx,
                                Class1.PPP[Class1.Pnod[I].Nod].Y + dy, Class1.Pnod[I].about_L, Class1.Pnod[I].Nod);
                            break;
                        case (int)Const.Value_Y:
                            Draw_V_joint_Force(sender, Class1.Pnod[I].P, Class1.PPP[Class1.Pnod[I].Nod].X + dx,
                                Class1.PPP[Class1.Pnod[I].Nod].Y + dy, Class1.Pnod[I].about_L, Class1.Pnod[I].Nod);
                            break;
                        case (int)Const.Value_M:
                            // Moments ignore dx and dy and do their own placement from the members
                            // at the node.
                            Draw_M_joint_Force(sender, Class1.Pnod[I].P, Class1.Pnod[I].Nod, Class1.Pnod[I].about_L);
                            break;
                    }
                }
            }
        }
    }
}
