using SkiaSharp;
using static RENNEREL.Class1;

namespace RENNEREL
{
    public enum Const { Value_normal = 0, Value_X = 1, Value_Y = 2, Value_M = 3, Joint_minMoment = 4 }
    public enum Ele_node_kind { Material, Hide, Jnt_N, Rigid, Fix, Jnt_I, Jnt_J, Jnt_IJ }

    /// <summary>The P members that the drawing path calls and the other P files do not hold.</summary>
    public static partial class P
    {
        public static float S_W, S_H;
        public static float Xc, Yc, X_S, Y_S, X_min, X_max, Y_min, Y_max;
        public static int[] IS_joint = new int[1];
        public static int[] MorS = new int[1];
        public static NQM_SHOW_CONTROL NQM_SHOW = new NQM_SHOW_CONTROL(false, false, false, false);

        /// <summary>Angle in degrees, [0, 360), of the direction (co, si); sico_alph_arc does the work on the unit vector.</summary>
        public static void sico_alph(double si, double co, ref double alph)
        {
            double r = Math.Sqrt(si * si + co * co);
            if (r > 0) { si /= r; co /= r; }
            float a = 0;
            sico_alph_arc((float)si, (float)co, ref a);
            alph = a;
        }
        public static double sico_alph(double si, double co)
        {
            double a = 0;
            sico_alph(si, co, ref a);
            return a;
        }
        /// <summary>Moves the origin to (x, y) and turns the axes by alph degrees; T_Back_xylaph undoes it.</summary>
        public static void T_to_xylaph(SKCanvas sender, float x, float y, double alph)
        {
            sender.Save();
            sender.Translate(x, y);
            sender.RotateDegrees((float)alph);
        }
        public static void T_Back_xylaph(SKCanvas sender) => sender.Restore();

        /// <summary>The two ends of member ele: mode 0 on screen (PPP), mode 1 in model units (P_XY).</summary>
        public static void endxy_xy(out float x1, out float y1, out float x2, out float y2, int ele, int mode)
        {
            SKPoint[] p = mode == 0 ? PPP : P_XY;
            x1 = p[Ele[ele].II].X; y1 = p[Ele[ele].II].Y;
            x2 = p[Ele[ele].JJ].X; y2 = p[Ele[ele].JJ].Y;
        }
        /// <summary>
        /// The members at a node, from slot 1: mode 0 every member with an end at the node's
        /// position (coincident nodes included); mode 1 the members with EI ≠ 0 that end at the
        /// node; mode 2 the pin-ended bars (EI 0) that end at it; other modes every member that ends
        /// at it.
        /// </summary>
        public static int[] GET_ele_node(int node, int mode)
        {
            List<int> r = new List<int> { 0 };
            for (int i = 1; i <= N_ele; i++)
            {
                bool at = mode == 0 ? Same(P_XY[Ele[i].II], P_XY[node]) || Same(P_XY[Ele[i].JJ], P_XY[node])
                    : Ele[i].II == node || Ele[i].JJ == node;
                if (at && (mode == 1 ? Ele[i].EI != 0 : mode != 2 || Ele[i].EI == 0)) r.Add(i);
            }
            return r.ToArray();
        }
        static bool Same(SKPoint a, SKPoint b) => Math.Abs(a.X - b.X) < eps && Math.Abs(a.Y - b.Y) < eps;
        /// <summary>True when the two segments lie on one line and overlap over a positive length.</summary>
        public static bool IS_OV_2_line(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
        {
            double dx = x2 - x1, dy = y2 - y1, L = Math.Sqrt(dx * dx + dy * dy), tol = 1e-4;
            if (L < tol) return false;
            dx /= L; dy /= L;
            if (Math.Abs((x3 - x1) * dy - (y3 - y1) * dx) > tol || Math.Abs((x4 - x1) * dy - (y4 - y1) * dx) > tol) return false;
            double t3 = (x3 - x1) * dx + (y3 - y1) * dy, t4 = (x4 - x1) * dx + (y4 - y1) * dy;
            return Math.Min(L, Math.Max(t3, t4)) - Math.Max(0, Math.Min(t3, t4)) > tol;
        }
        public static double[,] MatMul(double[,] a, double[,] b)
        {
            double[,] c = new double[a.GetLength(0), b.GetLength(1)];
            for (int i = 0; i < a.GetLength(0); i++)
                for (int j = 0; j < b.GetLength(1); j++)
                    for (int k = 0; k < a.GetLength(1); k++)
                        c[i, j] += a[i, k] * b[k, j];
            return c;
        }
        /// <summary>A model point on screen, as Form_PPP_from_XY places the nodes.</summary>
        public static SKPoint Data_Screen(SKPoint p) => new SKPoint((float)(p.X * SCA + X_S), (float)(p.Y * SCA + Y_S));
        /// <summary>The circle through pts[1..3]: centre into ARC_abc[1], ARC_abc[2], radius into ARC_abc[3].</summary>
        public static void Circle(SKPoint[] pts)
        {
            double ax = pts[1].X, ay = pts[1].Y, bx = pts[2].X, by = pts[2].Y, cx = pts[3].X, cy = pts[3].Y;
            double d = 2 * (ax * (by - cy) + bx * (cy - ay) + cx * (ay - by));
            double a2 = ax * ax + ay * ay, b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
            ARC_abc[1] = (a2 * (by - cy) + b2 * (cy - ay) + c2 * (ay - by)) / d;
            ARC_abc[2] = (a2 * (cx - bx) + b2 * (ax - cx) + c2 * (bx - ax)) / d;
            ARC_abc[3] = Math.Sqrt((ax - ARC_abc[1]) * (ax - ARC_abc[1]) + (ay - ARC_abc[2]) * (ay - ARC_abc[2]));
        }
        public static bool EQ_99(double a, double b) => Math.Abs(a - b) <= 1e-6 * Math.Max(1, Math.Max(Math.Abs(a), Math.Abs(b)));
        public static bool Dec_Part(double A, ref int[] PART) => Dec_Part_TRUSS_DYN(A, ref PART);

        /// <summary>
        /// Numbers the displacements CODE_DISP_NOD[1..3, node] (x, y, θ) from the support and tie
        /// codes in Sn: a free (0) or elastic (−2) one gets the next number from 1, a restrained
        /// one (−1, −3, −4) 0, and one tied to node p (code p &gt; 0) the number of p's, through
        /// chains and forward ties.
        /// </summary>
        public static void S_N_C()
        {
            int[,] raw = new int[4, N_nod + 1];
            for (int i = 1; i <= N_s; i++)
                for (int k = 1; k <= 3; k++)
                    if (Sn[k, i] != 0) raw[k, Sn[0, i]] = Sn[k, i];
            CODE_DISP_NOD = new int[4, N_nod + 1];
            int n = 0;
            for (int j = 1; j <= N_nod; j++)
                for (int k = 1; k <= 3; k++)
                    Code(j, k, raw, ref n, 0);
        }
        static int Code(int j, int k, int[,] raw, ref int n, int depth)
        {
            if (CODE_DISP_NOD[k, j] > 0) return CODE_DISP_NOD[k, j];
            int r = raw[k, j];
            if (r > 0 && r <= N_nod && r != j && depth <= N_nod) return CODE_DISP_NOD[k, j] = Code(r, k, raw, ref n, depth + 1);
            if (r < 0 && r != -2) return 0;
            return CODE_DISP_NOD[k, j] = ++n;
        }

        // Symbols: joints and supports

        /// <summary>A hinge circle at p.</summary>
        public static void draw_joint(SKCanvas sender, SKPoint p) => draw_Hinged(sender, p.X, p.Y, 4, 0, 0, 0);
        /// <summary>A hinge circle on a member's end: end 1 (II) or 2 (JJ), set in along the member (si, co).</summary>
        public static void draw_joint(SKCanvas sender, SKPoint p, double si, double co, int end)
        {
            float d = end == 1 ? 5 : -5;
            draw_Hinged(sender, p.X, p.Y, 4, (float)(d * co), (float)(d * si), 0);
        }
        /// <summary>
        /// Hatched ground through p, lying in the direction alph degrees from the node (90: below,
        /// 270: above, 180: on the left, 0: on the right): the ground line runs across that
        /// direction and the hatching lies on its far side.
        /// </summary>
        public static void Draw_Sup_Base(SKCanvas sender, SKPoint p, float alph)
        {
            using SKPaint pen = new SKPaint { Color = sCr, IsStroke = true, IsAntialias = true, StrokeWidth = 2 };
            T_to_xylaph(sender, p.X, p.Y, alph - 90);
            sender.DrawLine(-13, 0, 13, 0, pen);
            pen.StrokeWidth = 1;
            for (float x = -8; x <= 13; x += 5) sender.DrawLine(x, 0, x - 5, 6, pen);
            T_Back_xylaph(sender);
        }
        /// <summary>A link from (x, y) along (dx, dy) to hatched ground at its far end, hinged at both ends.</summary>
        static void Link(SKCanvas sender, float x, float y, float dx, float dy)
        {
            using SKPaint pen = new SKPaint { Color = sCr, IsStroke = true, IsAntialias = true, StrokeWidth = 2 };
            sender.DrawLine(x, y, x + dx, y + dy, pen);
            Draw_Sup_Base(sender, new SKPoint(x + dx, y + dy), (float)sico_alph(dy, dx));
            draw_joint(sender, new SKPoint(x + dx, y + dy));
            draw_joint(sender, new SKPoint(x, y));
        }
        /// <summary>Horizontal link (roller against x): ground on the left (side 0) or right (side 1), moved Dx outward.</summary>
        public static void draw_H_hingeSupport(SKCanvas sender, SKPoint p, int side, int Dx)
        {
            float s = side == 0 ? -1 : 1;
            Link(sender, p.X + s * Dx, p.Y, s * 20, 0);
        }
        /// <summary>Vertical link (roller against y): ground below (side 0) or above (side 1), moved Dy down.</summary>
        public static void draw_V_hingeSupport(SKCanvas sender, SKPoint p, int side, int Dy)
        {
            Link(sender, p.X, p.Y + Dy, 0, side == 0 ? 20 : -20);
        }
        /// <summary>Pinned support: two links from the hinge at p (moved by Dx, Dy) to hatched ground below.</summary>
        public static void draw_Hinge_Support(SKCanvas sender, SKPoint p, int FLAG, int Dx, int Dy)
        {
            float X = p.X + Dx, Y = p.Y + Dy;
            using SKPaint pen = new SKPaint { Color = sCr, IsStroke = true, IsAntialias = true, StrokeWidth = 2 };
            sender.DrawLine(X, Y, X - 8, Y + 18, pen);
            sender.DrawLine(X, Y, X + 8, Y + 18, pen);
            Draw_Sup_Base(sender, new SKPoint(X, Y + 18), 90);
            draw_joint(sender, new SKPoint(X - 8, Y + 18));
            draw_joint(sender, new SKPoint(X + 8, Y + 18));
            draw_joint(sender, new SKPoint(X, Y));
        }
        /// <summary>Guided support sliding along y: two parallel horizontal links to a wall on the left (side 0) or right (side 1).</summary>
        public static void draw_H_OriSupport(SKCanvas sender, SKPoint p, int side)
        {
            float s = side == 0 ? -1 : 1;
            using SKPaint pen = new SKPaint { Color = sCr, IsStroke = true, IsAntialias = true, StrokeWidth = 2 };
            sender.DrawLine(p.X, p.Y - 7, p.X, p.Y + 7, pen);
            sender.DrawLine(p.X, p.Y - 7, p.X + s * 18, p.Y - 7, pen);
            sender.DrawLine(p.X, p.Y + 7, p.X + s * 18, p.Y + 7, pen);
            Draw_Sup_Base(sender, new SKPoint(p.X + s * 18, p.Y), side == 0 ? 180 : 0);
        }
        /// <summary>Guided support sliding along x: two parallel vertical links to ground below (side 0) or above (side 1).</summary>
        public static void draw_V_OriSupport(SKCanvas sender, SKPoint p, int side)
        {
            float s = side == 0 ? 1 : -1;
            using SKPaint pen = new SKPaint { Color = sCr, IsStroke = true, IsAntialias = true, StrokeWidth = 2 };
            sender.DrawLine(p.X - 7, p.Y, p.X + 7, p.Y, pen);
            sender.DrawLine(p.X - 7, p.Y, p.X - 7, p.Y + s * 18, pen);
            sender.DrawLine(p.X + 7, p.Y, p.X + 7, p.Y + s * 18, pen);
            Draw_Sup_Base(sender, new SKPoint(p.X, p.Y + s * 18), side == 0 ? 90 : 270);
        }
        /// <summary>Restraint of the rotation only: a hatched square about the node.</summary>
        public static void draw_R(SKCanvas sender, SKPoint p)
        {
            using SKPaint pen = new SKPaint { Color = sCr, IsStroke = true, IsAntialias = true, StrokeWidth = 2 };
            sender.DrawRect(p.X - 6, p.Y - 6, 12, 12, pen);
            sender.DrawLine(p.X - 6, p.Y + 6, p.X + 6, p.Y - 6, pen);
        }

        // Layers drawn by Plot_BG

        /// <summary>
        /// Node labels A, B, C… in node order, one per position, set 16 units out in the direction
        /// of the eight round the node that lies furthest from its members and its support
        /// (a fixed support's ground line included).
        /// </summary>
        public static void plot_ABC(SKCanvas sender)
        {
            int n = 0;
            for (int i = 1; i <= N_nod; i++)
            {
                int first = 1;
                while (!Same(P_XY[first], P_XY[i])) first++;
                if (first != i) continue;
                List<double> used = new List<double>();
                foreach (int e in GET_ele_node(i, 0).Skip(1))
                {
                    int o = Same(P_XY[Ele[e].II], P_XY[i]) ? Ele[e].JJ : Ele[e].II;
                    if (!Same(P_XY[o], P_XY[i])) used.Add(sico_alph(P_XY[o].Y - P_XY[i].Y, P_XY[o].X - P_XY[i].X));
                }
                for (int j = 1; j <= N_nod; j++)
                {
                    if (!Same(P_XY[j], P_XY[i]) || Joi[j].SUP == 0) continue;
                    double a = Joi[j].Para_sup[0], b = Joi[j].Para_sup[1];
                    int sup = Joi[j].SUP;
                    double d = sup == 1 ? sico_alph(a, b) : sup == 6 ? (b >= 0 ? 0 : 180) : sup == 2 || sup == 9 ? (b > 0 ? 0 : 180)
                        : sup == 7 ? (a >= 0 ? 90 : 270) : a == -1 ? 270 : 90;
                    used.AddRange(sup == 1 ? new double[] { d, d - 90, d + 90 } : new double[] { d });
                }
                double best = 225, score = -1;
                foreach (double c in new double[] { 225, 315, 135, 45, 270, 180, 0, 90 })
                {
                    double s = 360;
                    foreach (double u in used) s = Math.Min(s, 180 - Math.Abs(Math.Abs(c - u) % 360 - 180));
                    if (s > score + 1) { score = s; best = c; }
                }
                string A = ((char)('A' + n % 26)).ToString() + (n >= 26 ? (n / 26).ToString() : "");
                n++;
                plot_Text(sender, PPP[i].X + 16 * (float)Math.Cos(best * Math.PI / 180), PPP[i].Y + 16 * (float)Math.Sin(best * Math.PI / 180),
                    A, 13, 0, 1, SKColors.Black, 1, 1, 0);
            }
        }
        /// <summary>
        /// Dimension chains: the distinct x positions of the nodes below the model, the distinct y
        /// positions on its right, each segment labelled with its length (times the length symbol).
        /// </summary>
        public static void plot_dim_XY(SKCanvas sender)
        {
            using SKPaint pen = new SKPaint { Color = SKColors.Gray, IsStroke = true, IsAntialias = true, StrokeWidth = 1 };
            for (int axis = 0; axis <= 1; axis++)
            {
                List<float> v = new List<float>();
                foreach (SKPoint p in P_XY.Skip(1))
                {
                    float t = axis == 0 ? p.X : p.Y;
                    if (!v.Any(u => Math.Abs(u - t) < 1e-4)) v.Add(t);
                }
                if (v.Count < 2) continue;
                v.Sort();
                float at = axis == 0 ? Y_max + 60 : X_max + 45;
                SKPoint S(float t) => axis == 0 ? new SKPoint((float)(t * SCA + X_S), at) : new SKPoint(at, (float)(t * SCA + Y_S));
                sender.DrawLine(S(v[0]), S(v[^1]), pen);
                for (int i = 0; i < v.Count; i++)
                {
                    SKPoint p = S(v[i]);
                    sender.DrawLine(p.X - 4, p.Y + 4, p.X + 4, p.Y - 4, pen);
                    if (axis == 0) sender.DrawLine(p.X, p.Y - 6, p.X, p.Y + 6, pen);
                    else sender.DrawLine(p.X - 6, p.Y, p.X + 6, p.Y, pen);
                    if (i == 0 || (v[i] - v[i - 1]) * SCA < 24) continue;
                    double d = v[i] - v[i - 1];
                    string A = PARA_CHAR[1] == "" ? d.ToString("0.###") + (Unit_flag ? "m" : "")
                        : (Math.Abs(d - 1) < 1e-6 ? "" : d.ToString("0.###")) + PARA_CHAR[1];
                    SKPoint m = S((v[i] + v[i - 1]) / 2);
                    if (axis == 0) plot_Text(sender, m.X, m.Y - 9, A, 12, 0, 1, SKColors.Black, 1, 1, 0);
                    else plot_Text(sender, m.X + 9, m.Y, A, 12, 1, 0, SKColors.Black, 1, 1, 0);
                }
            }
        }
        /// <summary>
        /// Stiffness labels beside the members: "EI=∞" on a rigid member (EI −1) and, when the
        /// members' EI differ, each member's EI as a multiple ("2EI").
        /// </summary>
        public static void plot_ELE(SKCanvas sender, int mode)
        {
            bool differ = Ele.Skip(1).Where(e => e.EI > 0).Select(e => e.EI).Distinct().Count() > 1;
            for (int i = 1; i <= N_ele; i++)
            {
                if (Ele[i].SUP_add == 1 || (Ele[i].EI != -1 && (Ele[i].EI <= 0 || !differ))) continue;
                string A = Ele[i].EI == -1 ? "EI=∞" : (Ele[i].EI == 1 ? "" : Ele[i].EI.ToString("0.##")) + "EI";
                float si = (float)Ele[i].c[0], co = (float)Ele[i].c[1];
                SKPoint m = new SKPoint((PPP[Ele[i].II].X + PPP[Ele[i].JJ].X) / 2 - 12 * si, (PPP[Ele[i].II].Y + PPP[Ele[i].JJ].Y) / 2 + 12 * co);
                plot_Text(sender, m.X, m.Y, A, 12, si, co, SKColors.Blue, 1, 1, 0);
            }
        }
        /// <summary>The arch of Type_STR 11 from P_XY[1] by the crown P_XY[3] to P_XY[2]: the parabola or the circle in ARC_abc.</summary>
        public static void PLOT_ARC(SKCanvas sender)
        {
            using SKPaint pen = new SKPaint { Color = eCr, IsStroke = true, IsAntialias = true, StrokeWidth = 3 };
            if (ARC_type == 1)
            {
                SKPoint O = new SKPoint();
                float R = 0;
                float[] al = new float[3];
                C_Circle(P_XY[1], P_XY[3], P_XY[2], ref O, ref R, ref al);
                O = Data_Screen(O);
                R *= (float)SCA;
                sender.DrawArc(new SKRect(O.X - R, O.Y - R, O.X + R, O.Y + R), al[0], al[2] - al[0], false, pen);
                return;
            }
            using SKPath path = new SKPath();
            for (int i = 0; i <= 40; i++)
            {
                double x = P_XY[1].X + (P_XY[2].X - P_XY[1].X) * i / 40.0;
                SKPoint p = Data_Screen(new SKPoint((float)x, (float)(ARC_abc[1] * x * x + ARC_abc[2] * x + ARC_abc[3])));
                if (i == 0) path.MoveTo(p); else path.LineTo(p);
            }
            sender.DrawPath(path, pen);
        }
    }
}
