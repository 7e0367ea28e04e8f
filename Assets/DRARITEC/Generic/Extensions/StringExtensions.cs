namespace DRARITEC.Generic.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// True for null and for "".
        /// </summary>
        public static bool IsEmpty(this string str)
        {
            return string.IsNullOrEmpty(str);
        }
    }
}
