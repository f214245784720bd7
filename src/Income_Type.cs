/// <summary>
/// Sources of diamond income, which TopBar.UpdateDiamond reports to analytics.
/// </summary>
public enum Income_Type
{
    NONE,
    COLLECT_DIAMOND,
    COLLECT_STARS,
    DAILY_GIFT,
    VIDEO_X2,
}
