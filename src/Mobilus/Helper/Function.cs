namespace Mobilus.Helper
{
    public class Function
    {
        //True for a null reference or an empty string
        public static bool IsNull(object Obj)
        {
            return Obj == null || (Obj is string && (string) Obj == "");
        }
    }
}
