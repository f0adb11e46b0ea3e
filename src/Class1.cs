using SkiaSharp;

namespace RENNEREL
{
    /// <summary>
    /// The app's static state and helpers: the model last parsed (arrays 1-based, slot 0 unused),
    /// the signed-in user, the quiz and the AI questions.
    /// </summary>
    public static partial class Class1
    {
        public struct ELE
        {
            public int II, JJ;
            public double EI, L;
            public double[] c;              // sin, cos, angle° of I→J
            public int[] jnt_endxy;
            public double[] Deformation_RO;
            public int SUP_add;
            public bool NOT_show;
        }
        public struct JOI
        {
            public int SUP;
            public int[] RES_SUP;
            public double[] Para_sup;
            public double ela;
        }
        public struct PNOD
        {
            public int Nod, Ori, about_L;
            public double P, theta;
        }
        public struct PELE
        {
            public int Ele, Typ, about_L;
            public double q, q1, q2, L1, L2, theta;
        }
        public struct SOL
        {
            public string Answer;
            public int Type;
            public double DorF;
            public string SYM;
        }
        public struct QuizWork
        {
            public int N_prb;
            public string Title, Name, MoDe;
            public List<int> prbID;
            public List<string> content;
            public List<bool> IS_DO;
            public List<double> SCO;
        }

        // Model state
        public static int N_nod, N_ele, N_s, N_P_nod, N_P_ele;
        public static SKPoint[] P_XY = new SKPoint[1];
        public static SKPoint[] PPP = new SKPoint[1];
        public static ELE[] Ele = new ELE[1];
        public static JOI[] Joi = new JOI[1];
        public static int[,] Sn = new int[4, 1];
        public static int[,] CODE_DISP_NOD = new int[4, 1];
        public static PNOD[] Pnod = new PNOD[1];
        public static PELE[] Pele = new PELE[1];
        public static string[] PARA_CHAR = { "", "", "", "", "" };
        public static string[] Unit = { "", "", "" };
        public static bool Unit_flag;
        public static int Type_STR;
        public static int ARC_type;
        public static double[] ARC_abc = new double[4];
        public static bool IS_TRUSS, IS_DYN;
        public static int Flag_deformation;
        public static int N_show_MN, N_dis, N_show_MN_F, N_Force_method;
        public static int Method_Solution;
        public static string[] Title = { "", "", "" };
        public static SOL SOLUTION = new SOL { Answer = "" };

        /// <summary>
        /// The one server setting: RENNEREL_SERVER (e.g. http://127.0.0.1:5080), when set, replaces the
        /// scheme and host of a URL; when unset the URL stays as written.
        /// </summary>
        public static string Server_URL(string url)
        {
            string server = Environment.GetEnvironmentVariable("RENNEREL_SERVER");
            if (string.IsNullOrEmpty(server)) return url;
            var u = new Uri(url);
            return server.TrimEnd('/') + u.PathAndQuery;
        }
    }
}
