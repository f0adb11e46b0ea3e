namespace RENNEREL
{
    public static partial class Class1
    {
        // Quiz
        public static List<pRRRR> data_JB = new List<pRRRR>();
        public static int Num_pr;
        public static string[] User_A, Sys_A, _userAnswerTexts, _correctAnswerTexts;

        public static string Text_tr(string text) => throw new NotImplementedException();
        public static string DCMP(string sym) => throw new NotImplementedException();
        public static Task<bool> GetQu() => throw new NotImplementedException();
        public static Task<bool> GetQuck() => throw new NotImplementedException();
        public static void SUBMIT_to(int score, string text, string answer) => throw new NotImplementedException();

        /// <summary>
        /// Called by OPen_txt_file with the model text's lines and the index of the first line after the
        /// model's own lines: reads the question's stem, answer and image into Title and SOLUTION.
        /// </summary>
        static void Read_Question(string[] lines, int next) { }
    }
}
