namespace RENNEREL
{
    public static partial class Class1
    {
        // AI questions: Q_LLM holds the built-in "chapter@@@question" lines, Q_C_LLM the questions of the
        // eleven chapters (AI_ fills it), Num_C_LLM / Num_I_LLM the chapter and the question shown.
        public static string[] Q_LLM = new string[0];
        public static List<string>[] Q_C_LLM = new List<string>[11];
        public static int Num_C_LLM, Num_I_LLM;
        // The tutors of 自由问答, in the order of the system prompts in LLM_Free. The chosen one starts at the first:
        // LLM_Free indexes its prompts with it even for 13900000000, who picks none (AI_ skips the sheet for that
        // number); −1 (the sheet cancelled) LLM_Free itself turns into 0.
        public static string[] _courseNames = { "工程力学与结构分析", "土力学与地基基础", "钢筋混凝土设计原理", "钢结构设计原理",
            "工程项目管理", "土木工程材料", "工程地质与水文地质", "桥梁工程", "土木工程施工技术", "土木工程建筑抗震",
            "土木工程经济与造价管理", "土木工程隧道与地下工程" };
        public static int _selectedCourseIndex = 0;

        /// <summary>
        /// Reads the built-in questions shipped in the assembly (Resources/Q_LLM.txt, one "chapter@@@question" a line)
        /// into Q_LLM.
        /// </summary>
        public static void Get_Qa()
        {
            using var stream = typeof(Class1).Assembly.GetManifestResourceStream("Q_LLM.txt");
            using var reader = new StreamReader(stream);
            Q_LLM = reader.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }
    }
}
