namespace RENNEREL
{
    public static partial class Class1
    {
        // AI questions
        public static string[] Q_LLM = new string[0];
        public static List<string>[] Q_C_LLM = new List<string>[11];
        public static int Num_C_LLM, Num_I_LLM;
        public static string[] _courseNames = new string[12];
        public static int _selectedCourseIndex = -1;

        public static void Get_Qa() => throw new NotImplementedException();
    }
}
