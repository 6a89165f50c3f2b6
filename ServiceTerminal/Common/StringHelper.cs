/*
 * Wraps string.IsNullOrWhiteSpace in a static helper so callers share one definition of an empty
 * string.
 */
namespace WorkStation.UI.Common
{
    /// <summary>
    /// 字符串判断
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// null、空串或只有空白字符时为true
        /// </summary>
        public static bool IsEmpty(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }
}
