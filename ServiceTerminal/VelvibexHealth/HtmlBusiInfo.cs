/*
 * Plain data holder pairing a string Id with an integer leftTime.
 */
namespace WorkStation.UI.VelvibexHealth
{
    public class HtmlBusiInfo
    {
        public string Id;
        public int leftTime;
    }
}
