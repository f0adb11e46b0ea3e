/*
 * Draws every element load stored in the shared table Class1.Pele onto a SkiaSharp canvas, in
 * screen coordinates. draw_element_load gets each loaded element's screen endpoints and direction
 * from find_Element_sc and endxy_xy, places the load along that element, and passes it by load
 * type to a drawing helper: uniform, axial, linearly varying and arc-distributed loads, point
 * forces, moments, and temperature text. Each helper builds its value label with Plot_load_char
 * and adds a unit suffix when NQM_flag is -1 and Class1.Unit_flag is set. Rotated drawing brackets
 * its work between T_to_xylaph and T_Back_xylaph. C_Circle, sico_alph_arc and EQ_alph supply the
 * centre, radius and angles used for loads on circular arcs.
 */
using SkiaSharp;



namespace RENNEREL
{
    public static partial class P
    {
        /// <summary>
        /// Draws the loads of every element when EEE is zero or negative, or only the loads of
        /// element EEE when it is positive. Entries whose Ele is 0 are skipped, and a Typ that no
        /// case matches draws nothing. L1 and L2 are fractions of the element length, so each
        /// position is the start point plus fraction times length along the element direction (co,
        /// si).
        /// </summary>
        public static void draw_element_load(SKCanvas sender, int EEE = 0)
        {
            int i;
            float x, y, x1, x2, y1, y2, F, L1, L2, li;
            float theta = 0;
            double si = 0, co = 0;
            double sic = 0, coy = 0;
            float r;
            SKPoint ON1 = new SKPoint();
            SKPoint ON3 = new SKPoint();

            // Pele is read from index 1 up to and including N_P_ele, so the table is 1-based.
            for (i = 1; i <= Class1.N_P_ele; i++)
            {
                if (Class1.Pele[i].Ele != 0)
                {
                    if (EEE > 0)
                    {
                        if (Class1.Pele[i].Ele != EEE) continue;
                    }
                    switch (Class1.Pele[i].Typ)
                    {
                        // The whole element is loaded: draw_q starts at the element's first end
                        // and runs the full screen length r along the element direction.
                        case 0://均布力 q 
                            F = (float)Class1.Pele[i].q;
                            find_Element_sc(Class1.Pele[i].Ele, ref si, ref co);
                            endxy_xy(out x1, out y1, out x2, out y2, Class1.Pele[i].Ele, 0);
                            r = lenth(x1, y1, x2, y2);
                            draw_q(sender, x1, y1, (float)si, (float)co, r, F, Class1.Pele[i].about_L);
                            break;
                        // A partial load starts L1·r along the element and runs L2·r. For example,
                        // r = 200, L1 = 0.25 and L2 = 0.5 start it 50 units from the first end and
                        // make it 100 units long.
                        case 1:
                            F = (float)Class1.Pele[i].q;
                            L1 = (float)Class1.Pele[i].L1;
                            L2 = (float)Class1.Pele[i].L2;
                            find_Element_sc(Class1.Pele[i].Ele, ref si, ref co);
                            endxy_xy(out x1, out y1, out x2, out y2, Class1.Pele[i].Ele, 0);
                            r = lenth(x1, y1, x2, y2);
                            x = x1; y = y1;
                            x1 = (float)(x + co * L1 * r);
                            y1 = (float)(y + si * L1 * r);
                            draw_q(sender, x1, y1, (float)si, (float)co, L2 * r, F, Class1.Pele[i].about_L);
                            ON1.X = x;
                            ON1.Y = y;
                            ON3.X = x1;
                            ON3.Y = y1;
                            ON1 = ON3;
                            ON3.X = (float)(x1 + co * L2 * r);
                            ON3.Y = (float)(y1 + si * L2 * r);
                            break;
                        // The loaded stretch is projected onto the horizontal: r is the element's
                        // x extent, and li is its true length, used to find the stretch's two
                        // ends. For an element from (0,0) to (30,40), li = 50 and r = 30. With L1
                        // = 0.2 and L2 = 0.5 the ends are (6,8) and (21,28), and the load is drawn
                        // 0.5·30 = 15 units long, which equals 21 − 6.
                        case 2: //部分分布力 
                            F = (float)Class1.Pele[i].q;
                            L1 = (float)Class1.Pele[i].L1;
                            L2 = (float)Class1.Pele[i].L2;
                            find_Element_sc(Class1.Pele[i].Ele, ref si, ref co);
                            endxy_xy(out x1, out y1, out x2, out y2, Class1.Pele[i].Ele, 0);
                            r = Math.Abs(x2 - x1);
                            li = lenth(x1, y1, x2, y2);
                            x = x1;
                            y = y1;
                            x1 = (float)(x + L1 * co * li);
                            y1 = (float)(y + L1 * si * li);
                            x2 = (float)(x + (L1 + L2) * co * li);
                            y2 = (float)(y + (L1 + L2) * si * li);
                            // The drawing direction is forced horizontal. A positive load runs +x
                            // from the smaller x and y of the two ends. A negative load runs −x
                            // from the larger x and y, and F is made positive so draw_q receives a
                            // positive value whatever the direction.
                            if (F > 0)
                            {
                                if (y2 < y1) y1 = y2;
                                if (x2 < x1) x1 = x2;
                                si = 0;
                                co = 1;
                            }
                            else
                            {
                                if (y2 > y1) y1 = y2;
                                if (x2 > x1) x1 = x2;
                                si = 0;
                                co = -1;
                                F = -F;
                            }
                            draw_q(sender, x1, y1, (float)si, (float)co, L2 * r, F, Class1.Pele[i].about_L);
                            break;
                        case 3://部分分布力 
                            F = (float)Class1.Pele[i].q;
                            L1 = (float)Class1.Pele[i].L1;
                            L2 = (float)Class1.Pele[i].L2;
                            find_Element_sc(Class1.Pele[i].Ele, ref si, ref co);
                            endxy_xy(out x1, out y1, out x2, out y2, Class1.Pele[i].Ele, 0);
                            // Mirrors case 2 on the vertical projection. r is the y extent, and
                            // the direction is forced to si = −1 for positive F or si = 1 for
                            // negative F. In the case 2 example, r = 40 and the load runs 20 units
                            // from y = 28 down to y = 8 when F is positive.
                            r = Math.Abs(y2 - y1);
                            li = lenth(x1, y1, x2, y2);
                            x = x1;
                            y = y1;
                            x1 = (float)(x + L1 * co * li);
                            y1 = (float)(y + L1 * si * li);
                            x2 = (float)(x + (L1 + L2) * co * li);
                            y2 = (float)(y + (L1 + L2) * si * li);
                            if (F > 0)
                            {
                                // Starting from the larger y and stepping with si = −1 makes the
                                // drawn stretch cover exactly the projected span of the loaded
                                // part.
                                si = -1;
                                co = 0;
                                if (y2 > y1) y1 = y2;
                                if (x2 < x1) x1 = x2;
                            }
                            else
                            {
                                si = 1;
                                co = 0;
                                F = -F;
                                if (y2 < y1) y1 = y2;
                                if (x2 > x1) x1 = x2;
                            }
                            draw_q(sender, x1, y1, (float)si, (float)co, L2 * r, F, Class1.Pele[i].about_L);
                            break;
                        case 4://集中力
                            F = (float)Class1.Pele[i].q;
                            L1 = (float)Class1.Pele[i].L1;
                            theta = (float)Class1.Pele[i].theta;
                            find_Element_sc(Class1.Pele[i].Ele, ref si, ref co);
                            endxy_xy(out x1, out y1, out x2, out y2, Class1.Pele[i].Ele, 0);
                            r = lenth(x1, y1, x2, y2);
                            x = x1; y = y1;
                            x1 = (float)(x + co * L1 * r);
                            y1 = (float)(y + si * L1 * r);
                            ON1.X = x;
                            ON1.Y = y;
                            ON3.X = x1;
                            ON3.Y = y1;
                            // With theta equal to zero, the force is turned a quarter turn off the
                            // element axis: −90 for positive F and 90 for negative F. Any other
                            // theta, and also a zero F with zero theta, is passed as −theta.
                            // Tran_sc writes the turned direction into sic and coy.
                            if ((theta == 0) & (F > 0)) Tran_sc(si, co, -90, ref sic, ref coy);
                            else if ((theta == 0) & (F < 0)) Tran_sc(si, co, 90, ref sic, ref coy);
                            else Tran_sc(si, co, -theta, ref sic, ref coy);
                            draw_F_E(sender, x1, y1, (float)sic, (float)coy, F, 4, Class1.Pele[i].about_L);
                            break;
                        case 5:
                            F = (float)Class1.Pele[i].q;
                            L1 = (float)Class1.Pele[i].L1;
                            find_Element_sc(Class1.Pele[i].Ele, ref si, ref co);
                            endxy_xy(out x1, out y1, out x2, out y2, Class1.Pele[i].Ele, 0);
                            r = lenth(x1, y1, x2, y2);
                            x = x1; y = y1;
                            // For structure type 11 the point sits on the arch curve instead of on
                            // the straight element. Its x is interpolated in data units between
                            // P_XY[1] and P_XY[3] for element 1, or between P_XY[3] and P_XY[2]
                            // for element 2. Its y comes from the curve, and then the point is
                            // converted to screen space.
                            if (Class1.Type_STR == 11)
                            {
                                float CCO, QCO;
                                SKPoint TX = new SKPoint();
                                CCO = Class1.P_XY[3].X - Class1.P_XY[1].X;
                                QCO = Class1.P_XY[2].X - Class1.P_XY[3].X;
                                if (Class1.Pele[i].Ele == 1)
                                    x1 = Class1.P_XY[1].X + CCO * L1;
                                else if(Class1.Pele[i].Ele == 2)
                                    x1 = Class1.P_XY[3].X + QCO * L1;
                                switch (Class1.ARC_type)
                                {
                                    case 0:
                                        // ARC_type 0 is a parabola y = a·x² + b·x + c, with a, b
                                        // and c taken from ARC_abc[1..3].
                                        y1 = (float)(Class1.ARC_abc[1] * x1 * x1 + Class1.ARC_abc[2] * x1 + Class1.ARC_abc[3]);
                                        break;
                                    case 1:
                                        // ARC_type 1 reads ARC_abc as a circle whose centre is
                                        // (ARC_abc[1], ARC_abc[2]) and whose radius is ARC_abc[3],
                                        // the same layout C_Circle reads. The minus sign takes the
                                        // root below the centre's y.
                                        y1 = (float)(Class1.ARC_abc[2] - Math.Sqrt(Class1.ARC_abc[3] * Class1.ARC_abc[3] - (x1 - Class1.ARC_abc[1]) * (x1 - Class1.ARC_abc[1])));
                                        break;
                                }
                                TX.X = x1;
                                TX.Y = y1;
                                // The arch point is computed in data units, so Data_Screen is
                                // needed before drawing; the straight-element branch below is
                                // already in screen units.
                                TX = Data_Screen(TX);
                                x1 = TX.X;
                                y1 = TX.Y;
                            }
                            else
                            {
                                x1 = (float)(x + co * L1 * r);
                                y1 = (float)(y + si * L1 * r);
                            }      
                             // Arguments si = 1 and co = 0 hand draw_F_E a fixed direction that
                             // does not depend on the element's slope.
                             draw_F_E(sender, x1, y1, 1, 0, F, 5, Class1.Pele[i].about_L);
                            break;
                        case 6:
                            F = (float)Class1.Pele[i].q;
                            L1 = (float)Class1.Pele[i].L1;
                            find_Element_sc(Class1.Pele[i].Ele, ref si, ref co);
                            endxy_xy(out x1, out y1, out x2, out y2, Class1.Pele[i].Ele, 0);
                            r = lenth(x1, y1, x2, y2);
                            x = x1; y = y1;
                            x1 = (float)(x + co * L1 * r);
                            y1 = (float)(y + si * L1 * r);
                            // Arguments si = 0 and co = 1 give the other fixed direction used for
                            // type 6 forces, again independent of the element.
                            draw_F_E(sender, x1, y1, 0, 1, F, 6, Class1.Pele[i].about_L);
                            break;
                        case 7:
                            F = (float)Class1.Pele[i].q;
                            L1 = (float)Class1.Pele[i].L1;
                            find_Element_sc(Class1.Pele[i].Ele, ref si, ref co);
                            endxy_xy(out x1, out y1, out x2, out y2, Class1.Pele[i].Ele, 0);
                            r = lenth(x1, y1, x2, y2);
                            x = x1; y = y1;
                            x1 = (float)(x + co * L1 * r);
                            y1 = (float)(y + si * L1 * r);
                            // A moment that falls within 4 screen units of a joint end would
                            // overlap the joint symbol, so it is moved to 7 units from the start.
                            // For example, r = 100 and L1 = 0.02 give 2 units, which is moved to
                            // 7.
                            if ((IS_joint[Class1.Ele[Class1.Pele[i].Ele].II] == 1) & (L1 * r <4f))
                            {
                                x1 = (float)(x + co * 7);
                                y1 = (float)(y + si * 7);
                            }
                            // Near the far end (within 4 units), the point is moved 7 units back
                            // toward the start from its own position. For example, r = 100 and L1
                            // = 0.98 give 98 − 7 = 91 units from the start.
                            if ((IS_joint[Class1.Ele[Class1.Pele[i].Ele].JJ] == 1) & ((1f - L1) * r < 4f))
                            {
                                x1 = (float)(x + co * ((L1 * r - 7f)));
                                y1 = (float)(y + si * (L1 * r - 7f));
                            }
                            // The same two shifts are repeated using the element's own jnt_endxy
                            // flags. The later checks run last, so they win when several apply.
                            if (Class1.Ele[Class1.Pele[i].Ele].jnt_endxy[0] == 1 & L1 * r < 4f)
                            {
                                x1 = (float)(x + co * 7);
                                y1 = (float)(y + si * 7);
                            }
                            if (Class1.Ele[Class1.Pele[i].Ele].jnt_endxy[1] == 1 & (1f - L1) * r < 4f)
                            {
                                x1 = (float)(x + co * (L1 * r - 7f));
                                y1 = (float)(y + si * (L1 * r - 7f));
                            }
                            Draw_M_ELE_Force(sender, F, x1, y1, Class1.Pele[i].about_L);
                            break;
                        case 8:
                            float As, Bs;
                            // A linearly varying load has its two end intensities in q1 and q2,
                            // rather than the single q used by the other cases.
                            As = (float)Class1.Pele[i].q1;
                            Bs = (float)Class1.Pele[i].q2;
                            L1 = (float)Class1.Pele[i].L1;
                            L2 = (float)Class1.Pele[i].L2;
                            find_Element_sc(Class1.Pele[i].Ele, ref si, ref co);
                            endxy_xy(out x1, out y1, out x2, out y2, Class1.Pele[i].Ele, 0);
                            r = lenth(x1, y1, x2, y2);
                            x = x1; y = y1;
                            x1 = (float)(x + co * L1 * r);
                            y1 = (float)(y + si * L1 * r);
                            ON1.X = x;
                            ON1.Y = y;
                            ON3.X = x1;
                            ON3.Y = y1;
                            ON1 = ON3;
                            ON3.X = (float)(x1 + co * L2 * r);
                            ON3.Y = (float)(y1 + si * L2 * r);
                            draw_q_Tiangle(sender, x1, y1, (float)si, (float)co, L2 * r, As, Bs,  Class1.Pele[i].about_L);
                            break;
                        case 9:
                            F = (float)Class1.Pele[i].q;
                            L1 = (float)Class1.Pele[i].L1;
                            L2 = (float)Class1.Pele[i].L2;
                            find_Element_sc(Class1.Pele[i].Ele, ref si, ref co);
                            endxy_xy(out x1, out y1, out x2, out y2, Class1.Pele[i].Ele, 0);
                            r = lenth(x1, y1, x2, y2);
                            x = x1; y = y1;
                            x1 = (float)(x + co * L1 * r);
                            y1 = (float)(y + si * L1 * r);
                            // An axial distributed load is placed over the same L1 and L2 stretch
                            // as case 1, but draws its arrows along the element instead of across
                            // it.
                            draw_q_axi(sender, x1, y1, (float)si, (float)co, L2 * r, F, Class1.Pele[i].about_L);
                            ON1.X = x;
                            ON1.Y = y;
                            ON3.X = x1;
                            ON3.Y = y1;
                            ON1 = ON3;
                            ON3.X = (float)(x1 + co * L2 * r);
                            ON3.Y = (float)(y1 + si * L2 * r);
                            break;
                        case 10: //温度荷载
                            // For a temperature load, the canvas is moved to the element's start
                            // and turned to the element's angle. The two values are written about
                            // 10 units on either side of the axis, just past mid-length: 0.5·r +
                            // 12.5 along it.
                            double alph = 0;
                            find_Element_sc(Class1.Pele[i].Ele, ref si, ref co);
                            sico_alph(si, co, ref alph);
                            endxy_xy(out x1, out y1, out x2, out y2, Class1.Pele[i].Ele, 0);
                            r = lenth(x1, y1, x2, y2);
                            T_to_xylaph(sender, x1, y1, alph);
                            SKPaint paint1 = new SKPaint();
                            paint1.Color = SKColors.Red;
                            paint1.IsStroke = true;
                            paint1.IsAntialias = true;
                            using (SKPaint paint = paint1)
                            {
                                float lenth = 10;
                                // The format prints a sign on non-zero values and one decimal. For
                                // example, 25 prints as "+25.0", −3 prints as "−3.0", and zero
                                // prints as "0.0".
                                plot_Text(sender, (float)(0.5 * r + 1.25 * lenth), -10, Class1.Pele[i].q1.ToString("+#.0;-#.0;0.0"), 12, 0, 1, paint.Color, 1, 2, 0);
                                plot_Text(sender, (float)(0.5 * r + 1.25 * lenth), 10, Class1.Pele[i].q2.ToString("+#.0;-#.0;0.0"), 12, 0, 1, paint.Color, 1, 0, 0);
                            }
                            // Restores the transform set by T_to_xylaph, so the following loads
                            // are drawn in plain screen space.
                            T_Back_xylaph(sender);
                            break;
                        case 990:
                            {
                                F = (float)Class1.Pele[i].q;
                                SKPoint O = new SKPoint();
                                {
                                    float R = 0;
                                    float[] Angle = new float[3];
                                    // Fits a circle through P_XY[1], P_XY[3] and P_XY[2], in that
                                    // order. Angle[0], Angle[1] and Angle[2] are the directions
                                    // from the centre to those three points.
                                    C_Circle(Class1.P_XY[1], Class1.P_XY[3], Class1.P_XY[2], ref O, ref R, ref Angle);
                                    O = Data_Screen(O);
                                    // The centre and radius come back in data units. The centre
                                    // goes through Data_Screen, and the radius is scaled by P.SCA
                                    // alone.
                                    R = R * (float)P.SCA;               
                                
                                    // Element 1 covers the arc from P_XY[1] to P_XY[3]; any other
                                    // element number covers the arc from P_XY[3] to P_XY[2]. Each
                                    // sweep is the difference of the adjusted angles.
                                    if (Class1.Pele[i].Ele == 1)
                                    {
                                        draw_q_R(sender, O.X, O.Y, R, Angle[0], Angle[1] - Angle[0], F, Class1.Pele[i].about_L);
                                    }
                                    else
                                    {
                                        draw_q_R(sender, O.X, O.Y, R, Angle[1], Angle[2] - Angle[1], F, Class1.Pele[i].about_L);
                                    }
                                   
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Draws a radial distributed load on an arc centred at (x1, y1) with radius R. It starts
        /// at angle D0 and sweeps D1, both in degrees. Each arrow is a 20-unit radial line from R
        /// out to R + 20, and the sign of F sets which end draw_Arrow receives first.
        /// </summary>
        public static void draw_q_R(SKCanvas sender, float x1,float y1,float R,float D0,float D1, float F, int Lo)
        {
            SKPoint ON1 = new SKPoint();
            SKPoint ON3 = new SKPoint();
            int i, n;
            SKPaint paint1 = new SKPaint
            {
                IsAntialias = true,
                IsStroke = true,
                StrokeWidth = 1.0F,
                Color = SKColors.Red
            };
            string STRW = "";
            // Plot_load_char turns F into the label text, taking Lo by reference.
            Plot_load_char(F, ref STRW, ref Lo);
            // The arrow count is the arc length divided by 12, truncated. For example, R = 100 and
            // D1 = 90 give about 157 / 12, which is 13 gaps and therefore 14 arrows. A short arc
            // is clamped to one gap. A negative D1 sweeps the other way over the same count.
            n = (int)((float)(2 * Math.PI * R * Math.Abs(D1) / 360d) / 12f);
            if (n == 0) n = 1;
            // Adds the unit suffix only in the mode where NQM_flag is −1 and units are switched
            // on.
            if ((NQM_flag == -1) & Class1.Unit_flag) STRW = STRW + "kN/m";
            bool labelPending = true;
            for (i = 0; i <= n; i++)
            {
                // D0 is the running angle; each pass draws at D0 and then advances it by D1 / n,
                // so passes 0 through n cover the full sweep.
                ON1 = new SKPoint
                    (
                        (float)(x1 + R * Math.Cos(D0 / 180F * Math.PI)),
                        (float)(y1 + R * Math.Sin(D0 / 180F * Math.PI))
                    );
                ON3 = new SKPoint
                (
                        (float)(x1 + (R + 20f) * Math.Cos(D0 / 180F * Math.PI)),
                        (float)(y1 + (R + 20f) * Math.Sin(D0 / 180F * Math.PI))
                    );  
                sender.DrawLine(ON1, ON3, paint1);
                if (F > 0) draw_Arrow(sender, ON1, ON3, 1, paint1.Color);
                    else draw_Arrow(sender, ON3, ON1, 1, paint1.Color);
                D0 = D0 + D1 / n;
                // The single label is placed on the first pass past n/2, using integer division,
                // at radius R + 30. D0 has already advanced, so with n = 13 the label appears at
                // pass 7, at the start angle plus 8·D1/13.
                if ((i > n / 2) & (labelPending))
                {
                    ON3 = new SKPoint
                    (
                        (float)(x1 + (R + 30f) * Math.Cos(D0 / 180F * Math.PI)),
                        (float)(y1 + (R + 30f) * Math.Sin(D0 / 180F * Math.PI))
                    );

                    plot_Text(sender, ON3.X, ON3.Y, STRW, 12, 0f, 1, paint1.Color, 1, 1, 0);
                    labelPending = false;
                }
            }
            paint1.Dispose();
        }

        /// <summary>
        /// Writes text A at (x, y), turned to the direction (si, co). It moves and rotates the
        /// canvas with T_to_xylaph, draws at the new origin through Draw_st, then restores the
        /// canvas. Angles from 90 up to 270 are flipped by 180 so the text is never upside down;
        /// for example, 135 becomes 315.
        /// </summary>
        public static void plot_Text(SKCanvas sender, float x, float y, string A, int size,float si,float co, SKColor color1,
            int align = 1, int V_algn = 1, int Fnt = 0)
        {
            using SKPaint paint = new SKPaint
            {
                Color = color1,
                IsAntialias = true,
                TextSize = size
            };
            SKFontMetrics font_otrics = paint.FontMetrics;
            float h = font_otrics.Descent;
            float h1 = font_otrics.Ascent;
            float h2 = font_otrics.Ascent;
            SKPoint O;
            O = new SKPoint();
            double alph = 0;
            O.X = 0;
            O.Y = 0;
            // Records in the shared ALign_flag whether y is non-negative, before any drawing
            // happens.
            if(y>=0) ALign_flag = true;
            else ALign_flag = false;
            sico_alph(si, co, ref alph);
            // Negative angles from sico_alph are first brought into 0 to 360, so the flip test on
            // the next line sees one range.
            if (alph < 0) alph = alph + 360;
            if (alph >= 90&alph<270)  alph = alph + 180;
            T_to_xylaph(sender, x, y, alph);
            Draw_st(sender, paint, size,align, V_algn, A, O, 0);
            T_Back_xylaph(sender);
        }

        /// <summary>
        /// Finds the circle through p1, p2 and p3 and returns its centre P, its radius R, and the
        /// direction angle of each point in al, all in data units. al is replaced with a new
        /// three-element array.
        /// </summary>
        public static void C_Circle(SKPoint p1, SKPoint p2,SKPoint p3, ref SKPoint P, ref float R, ref float[] al)
        {
            // Circle takes a 1-based array, so slot 0 is padding. The centre and radius are read
            // back from Class1.ARC_abc[1..3] right after the call, and those shared values stay
            // set for later readers.
            Circle(new SKPoint[] { new SKPoint(0, 0), p1, p2, p3});
            P = new SKPoint((float)Class1.ARC_abc[1], (float)Class1.ARC_abc[2]);
            R = (float)Class1.ARC_abc[3];
            float[] Vector = new float[2];
            al = new float[3];
            // Dividing each centre-to-point offset by R gives a unit vector, passed to
            // sico_alph_arc as sin (y) and cos (x).
            Vector[0] = (p1.Y - P.Y) / R; Vector[1] = (p1.X - P.X) / R;//归一化向量
            sico_alph_arc(Vector[0], Vector[1], ref al[0]);
            Vector[0] = (p2.Y - P.Y) / R; Vector[1] = (p2.X - P.X) / R;//归一化向量
            sico_alph_arc(Vector[0], Vector[1], ref al[1]);
            Vector[0] = (p3.Y - P.Y) / R; Vector[1] = (p3.X - P.X) / R;//归一化向量
            sico_alph_arc(Vector[0], Vector[1], ref al[2]);
            // The angles are shifted so they run monotonically from al[0] through al[1] to al[2],
            // even when the arc crosses 0 degrees. For example, 300, 350 and 20 become 300, 350
            // and 380, and 20, 350 and 300 become 380, 350 and 300, which makes the differences
            // usable as sweep angles.
            if (al[1] > al[0] && (al[2] < al[1]))
            {
                if (al[2] < al[0]) al[2] = al[2] + 360;
                else al[0] = al[0] + 360;
            }
            else if (al[1] < al[0] && (al[2] > al[1]))
            {
                if (al[2] > al[0]) { al[0] = al[0] + 360; al[1] = al[1] + 360; }
                else { al[1] = al[1] + 360; al[2] = al[2] + 360; }
            }
        }

        /// <summary>
        /// Converts a unit vector (sin, cos) to an angle in [0, 360) degrees. Axis-aligned inputs
        /// are caught first; a zero si left over (co not exactly ±1) gives Atan(±∞) and is kept on
        /// the x axis by the "si >= 0" and "co >= 0" tests.
        /// </summary>
        public static void sico_alph_arc(float si, float co,ref float alph)
        {
            if (EQ_alph(co, 1))
            {
                alph = 0;
            }
            else if (EQ_alph(co, -1))
            {
                alph = 180;
            }
            else if (EQ_alph(si, 1))
            {
                alph = 90;
            }
            else if (EQ_alph(si, -1))
            {
                alph = 270;
            }
            else
            {
                // Atan(co/si) is the angle measured from the y axis; the quadrant tests turn it
                // into an angle from the x axis. For example, si = 0.5 and co = 0.866 give 60,
                // which becomes 90 − 60 = 30 in the first quadrant. With si = −0.5 the same co
                // gives 270 + 60 = 330.
                alph = (float)Math.Abs(Math.Atan(co / si) * 180d / Math.PI);
                if ((co > 0) & (si >= 0))//第1象限
                    alph = 90 - alph;
                else if ((co >= 0) & (si < 0))//第4象限
                    alph = 270 + alph;
                else if ((co < 0) & (si < 0))//第3象限
                    alph = 270 - alph;
                else//第2象限
                    alph = 90 + alph;

            }
        }
        /// <summary>
        /// Compares two floats by relative difference instead of exact equality. Two values near
        /// zero match through EQ. Otherwise they match when 2·|a − b| / |a + b| is below 1e-7, so
        /// 0.99999999 matches 1. Opposite non-zero values divide by zero and give an infinity,
        /// which fails the test.
        /// </summary>
        public static bool EQ_alph(float a, float b)
        {
            if (EQ(a, 0) & EQ(b, 0)) return true;
                if (Math.Abs((a - b) / (a + b) * 2) < 0.0000001) return true;
                else
                    return false;
        }
        /// <summary>
        /// Draws a uniform load of length LL from (x1, y1) along (si, co). It draws a line offset
        /// to one side, evenly spaced ticks with arrowheads between that line and the member, and a
        /// label at mid-span. A zero F draws nothing, and the paints are disposed before returning
        /// early.
        /// </summary>
        public static void draw_q(SKCanvas sender, float x1,float y1,float si,float co,float LL,float F, int Lo)
        {
            int i;
            float s;
            float pos;
            SKPoint ON1;
            SKPoint ON2;
            SKPoint ON3 = new SKPoint();
            SKPaint paint1 = new SKPaint
            {
                StrokeWidth = 1,
                Color = SKColors.Red,
                IsAntialias = true,
                IsStroke = true
            };
            SKPaint paint = new SKPaint
            {
                StrokeWidth = 1,
                Color = SKColors.Red,
                IsAntialias = true,
                IsStroke = true
            };
            float x, y;
            float x2, y2;
            int n;
            double si1 = 0, co1 = 0;
            double si2 = 0, co2 = 0;
            float yy, xx;
            float ox, oy;
            string STRW = "";
            Plot_load_char(F, ref STRW,ref Lo);
            x = x1 + LL * co;
            y = y1 + LL * si;
            x2 = x1;
            y2 = y1;
            xx = x;
            yy = y;
            if (F > 0)
            {
                s = -15; ox = -1.5f; oy = -25;
            }
            else if(F<0)
            {
                s = 15; ox = 1.5f; oy = 25;
            }
            else 
            {
                paint1.Dispose();
                paint.Dispose();
                return;
            }
            ON3.X = x2;
            ON3.Y = y2;
            // Point_RO takes the fixed sideways offset as its third argument; the loop below steps
            // the fourth argument, pos, along the load.
            ON1 = Point_RO(ON3, si, co, s, 0);
            ON3.X = xx;
            ON3.Y = yy;
            ON2 = Point_RO(ON3, si, co, s, 0);
            sender.DrawLine(ON1, ON2, paint1);
            LL = lenth(x2, y2, xx, yy);
            // The cast binds before the division, so n is the truncated length over 10. For
            // example, LL = 95 gives n = 9 and ten ticks about 10.6 units apart; a length under 10
            // still gets one gap.
            n = (int)LL / 10;
            if (n == 0) n = 1;
            ON3.X = (float)x2;
            ON3.Y = (float)y2;
            for (i = 0; i <= n; i++)
            {
                pos = i * LL / n;
                ON1 = Point_RO(ON3, si, co, ox, pos);
                ON2 = Point_RO(ON3, si, co, s, pos);
                // Each tick runs from 3 units beyond the arrow tip out to the top line, leaving
                // room for the arrowhead drawn at ox.
                sender.DrawLine(Point_RO(ON3, si, co, ox + Math.Sign(ox)*3, pos), ON2, paint1);
                if ((F < 0))
                { 
                // The arrowhead direction is the load direction turned a quarter turn toward the
                // member: −90 for negative F and 90 for positive F.
                Tran_sc(si, co, -90, ref si1, ref co1);
                draw_arrow_screen(sender, ON1.X, ON1.Y,
                (float)si1, (float)co1, 6, 2, SKColors.Red);                            
                }
                else
                {
                    Tran_sc(si, co, 90, ref si2, ref co2);
                    draw_arrow_screen(sender, ON1.X, ON1.Y,
                (float)si2, (float)co2, 6, 2, SKColors.Red);
                }
                    
            }
            ON3.X = (x2 + xx) / 2;
            ON3.Y = (y2 + yy) / 2;
            ON1 = Point_RO(ON3, si, co, oy, 0);
            if ((NQM_flag == -1) & Class1.Unit_flag) STRW = STRW + "kN/m";
            // The label is drawn in a frame turned to the load direction at the mid-span point.
            // plot_Text then adds its own turn, with si = 0 and co = 1, inside that frame.
            T_to_xylaph(sender, ON1.X, ON1.Y, sico_alph(si, co));
            plot_Text(sender, 0, -2, STRW, 12, 0f, 1, paint.Color, 1, 0, 0);
            T_Back_xylaph(sender);//伸缩还原
            paint1.Dispose();
            paint.Dispose();
        }

        /// <summary>
        /// Draws a point force at (x1, y1) as a thick shaft along (si, co) with an arrow, plus a
        /// value label. Typ selects the variant: 4 uses the caller's direction as given, while 5
        /// and 6 reverse the shaft for positive F. Any other Typ draws nothing.
        /// </summary>
        public static void draw_F_E(SKCanvas sender, float x1,float y1,float si,float co,float F,int Typ, int Lo)
        {
            int dx1, dy1, dx2;

            float ll = 10;
            SKPoint O;
            SKPoint O1;
            SKPoint O2;
            O = new SKPoint();
            O1 = new SKPoint();
            O2 = new SKPoint();
            double DD0 = 0, DD1 = 0, DD2 = 0;
            string str = "";
            SKPaint paint = new SKPaint
            {
                Color = SKColors.Red,
                IsStroke = true,
                IsAntialias = true,
                StrokeWidth = 2
            };
            SKPaint paint1 = new SKPaint
            {
                Color = SKColors.Red,
                IsStroke = true,
                IsAntialias = true,
                StrokeWidth = 1
            };
            Plot_load_char(F, ref str, ref Lo);
            // Lengths are in screen units along the direction: the shaft spans 12 to 30, and the
            // arrow starts 1 unit from the point.
            dx1 = 30; dy1 = 12; dx2 = 1;
            O.X = x1;
            O.Y = y1;

            if (Typ == 4)
            {
                if (F > 0) DD0 = 90;
                else if (F < 0) DD0 = -90;
                // For type 4 the direction already carries the sign of the force, since
                // draw_element_load turned it, so the distances are not negated.
                O1 = Point_RO(O, si, co, 0, dx1);
                O2 = Point_RO(O, si, co, 0, dy1);
                sender.DrawLine(O2, O1, paint);
                O = Point_RO(O, si, co, 0, dx2);
                draw_Arrow(sender, O.X, O.Y, O1.X, O1.Y, 2, SKColors.Red);
                O2.X = (O2.X + O1.X) / 2;
                O2.Y = (O2.Y + O1.Y) / 2;
                Tran_sc(si, co, DD0, ref DD1, ref DD2);
                if ((NQM_flag == -1) & Class1.Unit_flag) str = str + "kN";
                plot_Text(sender, O2.X + 0.2f * ll, O2.Y - 0.2f * ll, str, 12, 0f, 1, paint1.Color, 0, 2, 0);

            }
            else if (Typ == 5)
            {
                if (F > 0)
                {
                    DD0 = 90;
                    // Negating all three lengths puts the shaft on the opposite side of the point,
                    // so a positive force is drawn reversed from a negative one.
                    dx1 =-dx1; dy1=-dy1;dx2 =-dx2;
                }
                else if (F < 0) DD0 = -90;
                // In NQM_flag modes 850 and 870, the type 5 point is raised 14 screen units before
                // drawing.
                if ((NQM_flag == 850) | (NQM_flag ==870)) O.Y = O.Y - 14;
                O1 = Point_RO(O, si, co, 0, dx1);
                O2 = Point_RO(O, si, co, 0, dy1);
                sender.DrawLine(O2, O1, paint);

                O = Point_RO(O, si, co, 0, dx2);
                draw_Arrow(sender, O.X, O.Y, O1.X, O1.Y, 2, SKColors.Red);
                O2.X = (O2.X + O1.X) / 2;
                O2.Y = (O2.Y + O1.Y) / 2;
                    Tran_sc(si, co, DD0, ref DD1, ref DD2);
                if ((NQM_flag == -1) & Class1.Unit_flag) str = str + "kN";
                plot_Text(sender, O2.X , O2.Y, str, 12, 0, 1, paint1.Color, 1, 1, 0);
            }
            else if (Typ == 6)
            {
                if (F > 0)
                {
                    DD0 = 180;
                    dx1 = -dx1; dy1 = -dy1; dx2 = -dx2;
                }
                else if (F < 0) DD0 = 0;
                O1 = Point_RO(O, si, co, 0, dx1);
                O2 = Point_RO(O, si, co, 0, dy1);
                sender.DrawLine(O2, O1, paint);
                O = Point_RO(O, si, co, 0, dx2);
                draw_Arrow(sender, O.X, O.Y, O1.X, O1.Y, 2, SKColors.Red);
                O2.X = (O2.X + O1.X) / 2;
                // The type 6 label sits 8 units above the shaft's mid-point and is turned to (si,
                // co), while types 4 and 5 keep their labels level.
                O2.Y = (O2.Y + O1.Y) / 2- 8;
                {
                    if ((NQM_flag == -1) & Class1.Unit_flag) str = str + "kN";
                    plot_Text(sender, O2.X, O2.Y, str, 12, si, co, paint1.Color, 1, 1, 0);
                }
            }
            paint.Dispose();
            paint1.Dispose();
        }
        /// <summary>
        /// Draws an axial distributed load of length LL from (x1, y1) along (si, co). It draws a
        /// row of short arrowed segments that lie along the member, offset 5 units to the side set
        /// by the sign of F, with a label 25 units out at mid-span. A zero F draws nothing.
        /// </summary>
        public static void draw_q_axi(SKCanvas sender, float x1,float y1,float si,float co,float LL,float F,int Lo)
        {
            int i;
            float s = 0;
            float pos;
            SKPoint ON1;
            SKPoint ON2;
            SKPoint ON3;
            ON1 = new SKPoint();
            ON2 = new SKPoint();
            ON3 = new SKPoint();
            SKPaint paint1 = new SKPaint
            {
                StrokeWidth = 1,
                Color = SKColors.Red,
                IsAntialias = true,
                IsStroke = true
            };
            float x, y;
            float x2, y2;
            int n = 0;
            float yy, xx;
            float ox, oy;
            string STR = "";
            Plot_load_char(F, ref STR, ref Lo);

                x = x1 + LL * co;
                y = y1 + LL * si;
                x2 = x1;
                y2 = y1;
                xx = x;
                yy = y;
                if (F > 0)
                {
                    s = -15;
                    ox = -5; oy = -25;
                }
                else if (F < 0)
                {
                    s = 15;
                    ox = 5; oy = 25;
                }
                else
                {
                    paint1.Dispose();
                    return;
                }
                ON3.X = x2;
                ON3.Y = y2;

            ON1 = Point_RO(ON3, si, co, 0, s);
            ON3.X = xx;
            ON3.Y = yy;
            ON2 = Point_RO(ON3, si, co, 0, s);
            LL = lenth(x2, y2, xx, yy);
            // There is one segment per 15 units of length, truncated, with at least one. For
            // example, LL = 100 gives n = 6 segments, each starting 16.7 units apart and 13.7
            // units long.
            n = (int)LL / 15;
            if (n == 0) n = 1;
            ON3.X = x2;
            ON3.Y = y2;
            for (i = 0; i <= n - 1; i++)
            {               
                    pos = i * LL / n;
                    ON1 = Point_RO(ON3, si, co, ox, pos);
                    // Each segment stops 3 units short of the next one's start, leaving a visible
                    // gap between arrows.
                    ON2 = Point_RO(ON3, si, co, ox, pos + LL/n-3);
                    sender.DrawLine(ON1, ON2, paint1);
                    if (F < 0)
                        draw_Arrow(sender, ON1, ON2, -2, SKColors.Red);
                    else
                        draw_Arrow(sender, ON2, ON1, -2, SKColors.Red);
            }
            
            // Uses x and y, the far end, so the label point is the middle of the loaded stretch.
            ON3.X = (x2 + x) / 2;
            ON3.Y = (y2 + y) / 2;
            ON1 = Point_RO(ON3, si, co, oy, 0);
            if ((NQM_flag == -1) & Class1.Unit_flag) STR = STR + "kN/m";

            plot_Text(sender, ON1.X, ON1.Y, STR, 12, si, co, paint1.Color, 1, 1, 0);
            paint1.Dispose();
        }

        /// <summary>
        /// Draws a linearly varying load in a canvas frame moved to (x1, y1) and turned to the
        /// element direction. In that frame x runs along the load and y across it. The ordinate is
        /// F1 at x = 0 and F2 at x = LL, joined by a sloped top line and evenly spaced ticks.
        /// </summary>
        public static void draw_q_Tiangle(SKCanvas sender, float x1,float y1,float si,float co,float LL,float F1,float F2, int Lo)
        {
            int i, n;
            float s = 0;
            double alph = 0;
            SKPoint ON1;
            ON1 = new SKPoint();
            SKPoint ON2;
            ON2 = new SKPoint();
            SKPaint paint1 = new SKPaint
            {
                IsStroke = true,
                StrokeWidth = 1.0F,
                Color = SKColors.Red,
                IsAntialias = true
            };
            double yy = 0, yc = 0;
            double xx = 0;
            double qmax = 0;
            string STR = "";

            sico_alph(si, co, ref alph);
            T_to_xylaph(sender, x1, y1, alph);
            // qmax is the largest absolute intensity among F1, F2 and every type 8 load in the
            // table. Because of this, all varying loads share one scale, in which qmax is drawn 25
            // units tall.
            if (Math.Abs(F1) > Math.Abs(F2)) qmax = Math.Abs(F1);
            else qmax = Math.Abs(F2);
            for(int I=1;I <= Class1.N_P_ele; I++)
            {
                if (Class1.Pele[I].Typ == 8)
                {
                    if (qmax < Math.Abs(Class1.Pele[I].q1)) qmax = Math.Abs(Class1.Pele[I].q1);
                    if (qmax < Math.Abs(Class1.Pele[I].q2)) qmax = Math.Abs(Class1.Pele[I].q2);
                }
            }
            // The start ordinate takes its side from the sign of F1, while the end ordinate is
            // −25·F2/qmax with its own sign. For example, F1 = 10, F2 = 20 and qmax = 20 give yy =
            // −12.5 and yc = −25.
            if (F1 > 0)
            {
                yy = -25 * Math.Abs(F1/qmax); xx = -2; yc = -25 * (F2/qmax);
            }
            else if (F1 <= 0)
            {
                yy = 25 * Math.Abs(F1 / qmax); xx = 2; yc = -25 * ( F2 / qmax);
            }
            ON1.X = 0;
            ON1.Y = 0;
            ON2.X = LL;
            ON2.Y = (float)xx;
            // ON2 is set to (LL, ±2), so the recomputed LL comes out slightly longer than the line
            // drawn here.
            sender.DrawLine(0, (float)yy, LL, (float)yc, paint1);
            LL = lenth(ON1, ON2);
            n = (int)LL / 10;
            if (n == 0) n = 1;
            for (i = 0; i <= n; i++)
            {
                // The ticks run from the axis to the top line, with each height linearly
                // interpolated between yy and yc at s.
                s = i * LL / n;
                ON1.X = s;
                ON1.Y = 0;
                ON2.X = s;
                ON2.Y = (float)(yy + s*(yc-yy)/LL);
                sender.DrawLine(ON1, ON2, paint1);           
                    // Ticks shorter than 6 units get no arrowhead. For the others, the arrow
                    // points along the local y axis, set by the tick's sign.
                    if (Math.Abs(ON2.Y) > 6)
                    {
                        if (ON2.Y > 0) draw_arrow_screen(sender, ON1.X, ON1.Y, -1, 0, 6, 2, SKColors.Red);
                        else draw_arrow_screen(sender,ON1.X, ON1.Y, 1, 0, 6, 2, SKColors.Red);
                    }
            }
            // A zero start intensity gets no label; otherwise the label goes 6 units in from the
            // start, 5 units beyond the ordinate on its own side.
            if (!EQ_99(F1, 0))
            {
                Plot_load_char(F1, ref STR,ref Lo);//置数
                if ((NQM_flag == -1) & Class1.Unit_flag) STR = STR + "kN/m";
                
                plot_Text(sender, 6, (float)(yy + Math.Sign(yy) * 5), STR, 10, 0, 1, paint1.Color, 1, 1, 0);
            }
            if (!EQ_99(F2, 0))
            {
                Plot_load_char(F2, ref STR, ref Lo);//置数
                if ((NQM_flag == -1) & Class1.Unit_flag) STR = STR + "kN/m";
                
                // After the loop, s equals LL, so the end label sits 6 units inside the far end,
                // beside the end ordinate yc.
                plot_Text(sender, (float)(s - 6), (float)(yc + Math.Sign(yc) * 5), STR, 10, 0, 1, paint1.Color, 1, 1, 0);
            }
            T_Back_xylaph(sender);
            paint1.Dispose();
        }
    }
}
