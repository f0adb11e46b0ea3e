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

        public static void sico_alph(double si, double co, ref double alph) => throw new NotImplementedException();
        public static double sico_alph(double si, double co) => throw new NotImplementedException();
        public static void T_to_xylaph(SKCanvas sender, float x, float y, double alph) => throw new NotImplementedException();
        public static void T_Back_xylaph(SKCanvas sender) => throw new NotImplementedException();
        public static void endxy_xy(out float x1, out float y1, out float x2, out float y2, int ele, int mode) => throw new NotImplementedException();
        public static int[] GET_ele_node(int node, int mode) => throw new NotImplementedException();
        public static bool IS_OV_2_line(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4) => throw new NotImplementedException();
        public static double[,] MatMul(double[,] a, double[,] b) => throw new NotImplementedException();
        public static SKPoint Data_Screen(SKPoint p) => throw new NotImplementedException();
        public static void Circle(SKPoint[] pts) => throw new NotImplementedException();
        public static bool EQ_99(double a, double b) => throw new NotImplementedException();
        public static bool Dec_Part(double A, ref int[] PART) => throw new NotImplementedException();
        public static void S_N_C() => throw new NotImplementedException();
        public static void draw_joint(SKCanvas sender, SKPoint p) => throw new NotImplementedException();
        public static void draw_joint(SKCanvas sender, SKPoint p, double si, double co, int end) => throw new NotImplementedException();
        public static void Draw_Sup_Base(SKCanvas sender, SKPoint p, float alph) => throw new NotImplementedException();
        public static void draw_H_hingeSupport(SKCanvas sender, SKPoint p, int side, int Dx) => throw new NotImplementedException();
        public static void draw_V_hingeSupport(SKCanvas sender, SKPoint p, int side, int Dy) => throw new NotImplementedException();
        public static void draw_Hinge_Support(SKCanvas sender, SKPoint p, int FLAG, int Dx, int Dy) => throw new NotImplementedException();
        public static void draw_H_OriSupport(SKCanvas sender, SKPoint p, int side) => throw new NotImplementedException();
        public static void draw_V_OriSupport(SKCanvas sender, SKPoint p, int side) => throw new NotImplementedException();
        public static void draw_R(SKCanvas sender, SKPoint p) => throw new NotImplementedException();
        public static void plot_ABC(SKCanvas sender) => throw new NotImplementedException();
        public static void plot_dim_XY(SKCanvas sender) => throw new NotImplementedException();
        public static void plot_ELE(SKCanvas sender, int mode) => throw new NotImplementedException();
        public static void PLOT_ARC(SKCanvas sender) => throw new NotImplementedException();
    }
}
