namespace RENNEREL
{
    public static partial class Class1
    {
        public static int GET_N_df(int mode) => throw new NotImplementedException();
    }
}
