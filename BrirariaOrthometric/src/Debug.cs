/*
 * Discards every trace message and its arguments; Write does nothing.
 */
namespace Briraria.Orthometric
{
    public static class Debug
    {
        public static void Write(string val, params object[] args)
        {
        }
    }
}
