namespace RENNEREL
{
    public static partial class Class1
    {
        public static void OPen_txt_file(string text) => throw new NotImplementedException();
    }
}
