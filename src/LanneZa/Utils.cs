/*
 * Extension method that turns a bool into "Y" or "N".
 */
namespace SignHelper.LanneZa
{
    public static class BooleanExtensions
    {
        public static string ToYN(this bool value)
        {
            return value ? "Y" : "N";
        }
    }
}
