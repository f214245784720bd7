using System.Collections.Generic;

public class UserInfo
{
    public Dictionary<string, long> ranks = new Dictionary<string, long>();

    public long GetMyRank(string boardId)
    {
        long rank;
        ranks.TryGetValue(boardId, out rank);
        return rank;
    }
}
