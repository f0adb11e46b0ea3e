using System.Globalization;
using SkiaSharp;

namespace RENNEREL
{
    public static partial class Class1
    {
        static readonly string[] LEN_SYM = { "L", "l", "a" }, LOAD_SYM = { "q", "F", "FP", "M" };

        /// <summary>
        /// Reads a model text into the model state, after clearing all of it. Lines end in "\n" or
        /// "\r\n", fields are split on "," and trimmed. Line 1 is the header (Type_STR, -,
        /// Method_Solution, -, -, Unit_flag) unless it has 5 fields: then it is already the counts
        /// line (N_ele, N_nod, N_s, N_P_nod, N_P_ele) and the model is a dynamic one. Then come the
        /// nodes (x, y[, mass]; y grows downward), the members (I, J, EI, EA), the support and tie
        /// lines (node, cx, cy, cθ[, kx, ky, kθ]), the nodal loads (node, dir, value[, θ]) and the
        /// member loads (ele, Typ, q[, L1[, L2]]). An arch (Type_STR 11) has the counts line
        /// (N_P_nod, N_P_ele) and its three points: left springing, right springing, crown; both
        /// halves are pin-ended and both springings pinned. The lines after the model go to
        /// Read_Question.
        /// </summary>
        public static void OPen_txt_file(string text)
        {
            string[] lines = text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            N_nod = N_ele = N_s = N_P_nod = N_P_ele = 0;
            PARA_CHAR = new string[] { "", "", "", "", "" };
            Unit = new string[] { "", "", "" };
            Unit_flag = IS_TRUSS = IS_DYN = false;
            Type_STR = ARC_type = Method_Solution = Flag_deformation = 0;
            N_show_MN = N_dis = N_show_MN_F = N_Force_method = 0;
            ARC_abc = new double[4];
            int k = 0, Lo = 0;
            string[] f = Fields(lines[0]);
            if (f.Length == 5)
            {
                IS_DYN = true;
            }
            else
            {
                Type_STR = (int)Sym(f[0], ref Lo);
                Method_Solution = (int)Sym(f[2], ref Lo);
                Unit_flag = f.Length > 5 && f[5] == "1";
                // Inference: the arch's header f3 is 1 for a circular arch, 0 for a parabola.
                if (Type_STR == 11) ARC_type = f[3] == "1" ? 1 : 0;
                k = 1;
            }
            f = Fields(lines[k++]);
            if (Type_STR == 11)
            {
                N_ele = 2; N_nod = 3; N_s = 2;
                N_P_nod = (int)Sym(f[0], ref Lo); N_P_ele = (int)Sym(f[1], ref Lo);
            }
            else
            {
                N_ele = (int)Sym(f[0], ref Lo); N_nod = (int)Sym(f[1], ref Lo); N_s = (int)Sym(f[2], ref Lo);
                N_P_nod = (int)Sym(f[3], ref Lo); N_P_ele = (int)Sym(f[4], ref Lo);
            }

            P_XY = new SKPoint[N_nod + 1];
            PPP = new SKPoint[N_nod + 1];
            Joi = new JOI[N_nod + 1];
            for (int i = 1; i <= N_nod; i++)
            {
                f = Fields(lines[k++]);
                P_XY[i] = new SKPoint((float)Sym(f[0], ref Lo), (float)Sym(f[1], ref Lo));
            }

            Ele = new ELE[N_ele + 1];
            for (int i = 1; i <= N_ele; i++)
            {
                if (Type_STR == 11)
                {
                    Ele[i].II = i == 1 ? 1 : 3; Ele[i].JJ = i == 1 ? 3 : 2;
                }
                else
                {
                    f = Fields(lines[k++]);
                    Ele[i].II = (int)Sym(f[0], ref Lo); Ele[i].JJ = (int)Sym(f[1], ref Lo);
                    Ele[i].EI = Sym(f[2], ref Lo);
                }
                double dx = P_XY[Ele[i].JJ].X - P_XY[Ele[i].II].X, dy = P_XY[Ele[i].JJ].Y - P_XY[Ele[i].II].Y;
                Ele[i].L = Math.Sqrt(dx * dx + dy * dy);
                Ele[i].c = Ele[i].L > 0 ? new double[] { dy / Ele[i].L, dx / Ele[i].L, Math.Atan2(dy, dx) * 180 / Math.PI } : new double[] { 0, 1, 0 };
                Ele[i].Deformation_RO = new double[2];
            }
            IS_TRUSS = N_ele > 0 && Ele.Skip(1).All(e => e.EI == 0);

            Sn = new int[4, N_s + 1];
            for (int i = 1; i <= N_s; i++)
            {
                f = Type_STR == 11 ? new string[] { i.ToString(), "-1", "-1", "0" } : Fields(lines[k++]);
                for (int j = 0; j <= 3; j++) Sn[j, i] = (int)Sym(f[j], ref Lo);
                // An elastic rotation (cθ -2) keeps its stiffness kθ in ela, which marks the spring.
                if (Sn[3, i] == -2 && f.Length > 6) Joi[Sn[0, i]].ela = Sym(f[6], ref Lo);
            }
            P.S_N_C();

            Pnod = new PNOD[N_P_nod + 1];
            for (int i = 1; i <= N_P_nod; i++)
            {
                f = Fields(lines[k++]);
                Pnod[i].Nod = (int)Sym(f[0], ref Lo);
                Pnod[i].Ori = (int)Sym(f[1], ref Lo);
                Pnod[i].P = Sym(f[2], ref Pnod[i].about_L);
                if (f.Length > 3) Pnod[i].theta = Sym(f[3], ref Lo);
            }

            Pele = new PELE[N_P_ele + 1];
            for (int i = 1; i <= N_P_ele; i++)
            {
                f = Fields(lines[k++]);
                Pele[i].Ele = (int)Sym(f[0], ref Lo);
                Pele[i].Typ = (int)Sym(f[1], ref Lo);
                // Trapezoid (8) and temperature (10) loads give two values, q1 and q2, before L1, L2.
                int s = Pele[i].Typ == 8 || Pele[i].Typ == 10 ? 1 : 0;
                Pele[i].q = Sym(f[2], ref Pele[i].about_L);
                if (s == 1) { Pele[i].q1 = Pele[i].q; Pele[i].q2 = f.Length > 3 ? Sym(f[3], ref Lo) : Pele[i].q; }
                Pele[i].L1 = f.Length > 3 + s ? Sym(f[3 + s], ref Lo) : 0;
                Pele[i].L2 = f.Length > 4 + s ? Sym(f[4 + s], ref Lo) : 1;
                if (Pele[i].Typ == 4 && f.Length > 4) Pele[i].theta = Pele[i].L2;
            }

            if (Type_STR == 11)
            {
                if (ARC_type == 1)
                {
                    P.Circle(new SKPoint[] { new SKPoint(), P_XY[1], P_XY[3], P_XY[2] });
                }
                else
                {
                    // The parabola y = a·x² + b·x + c through the springings and the crown.
                    double x1 = P_XY[1].X, y1 = P_XY[1].Y, x2 = P_XY[3].X, y2 = P_XY[3].Y, x3 = P_XY[2].X, y3 = P_XY[2].Y;
                    double a = ((y3 - y1) / (x3 - x1) - (y2 - y1) / (x2 - x1)) / (x3 - x2);
                    double b = (y2 - y1) / (x2 - x1) - a * (x1 + x2);
                    ARC_abc[1] = a; ARC_abc[2] = b; ARC_abc[3] = y1 - a * x1 * x1 - b * x1;
                }
            }

            Title = new string[] { "", "", "" };
            SOLUTION = new SOL { Answer = "" };
            Read_Question(lines, k);
        }

        static string[] Fields(string line) => line.Split(',').Select(t => t.Trim()).ToArray();

        /// <summary>
        /// The value of a token such as "2*L", "-.5*q*l" or "1*FP/l": its numbers multiplied (or
        /// divided) into one coefficient. A length symbol (L, l, a) goes to PARA_CHAR[1] and counts
        /// in about_L (+1 after "*", −1 after "/"); a load symbol (q, F, FP, M) goes to PARA_CHAR[4];
        /// any other symbol (EI, EA, m) stands for 1.
        /// </summary>
        static double Sym(string tok, ref int about_L)
        {
            about_L = 0;
            if (tok == "") return 0;
            double v = 1;
            int start = 0;
            for (int i = 1; i <= tok.Length; i++)
            {
                if (i < tok.Length && tok[i] != '*' && tok[i] != '/') continue;
                bool div = start > 0 && tok[start - 1] == '/';
                string p = tok.Substring(start, i - start).Trim();
                start = i + 1;
                if (double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                {
                    v = div ? v / d : v * d;
                    continue;
                }
                if (p.StartsWith("-")) { v = -v; p = p.Substring(1); }
                if (LEN_SYM.Contains(p))
                {
                    PARA_CHAR[1] = p;
                    about_L += div ? -1 : 1;
                }
                else if (LOAD_SYM.Contains(p)) PARA_CHAR[4] = p;
            }
            return v;
        }
    }
}
