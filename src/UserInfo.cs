// Sign-in is off in this build: no leaderboard is loaded, so no rank (0).
public class UserInfo
{
    public long GetMyRank(string boardId)
    {
        return 0;
    }
}
