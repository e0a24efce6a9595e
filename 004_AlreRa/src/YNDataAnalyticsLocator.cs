/*
 * Holds one process-wide YNDataAnalytics instance; Current stays null until SetCurrent is called.
 */
namespace AlreRa
{
    /// <summary>
    /// 当前的数据分析
    /// </summary>
    public static class YNDataAnalyticsLocator
    {
        public static YNDataAnalytics Current { get; private set; }

        public static void SetCurrent(YNDataAnalytics analytics)
        {
            Current = analytics;
        }
    }
}
