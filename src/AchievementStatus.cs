/// <summary>
/// Goal not reached, goal reached, or reward taken and stored.
/// </summary>
public enum AchievementStatus
{
    LOCK,
    UNLOCK,
    RECEIVED,
}
