using System;
using System.Collections.Generic;
using UnityEngine;

// The after-fall popups (NeedDiamonds, LeaderBoard, X2Diamond, LuckySpin) and the achievement list of CoreData.
public static class AfterFall
{
    public static void RegisterPrefabs()
    {
        GameObject need = Engine.NewPrefab("Popups/NeedDiamonds");
        need.AddComponent<NeedDiamonds>().priceText = Make.Text("Price", need.transform);
        Make.Text("Title", need.transform, "Not enough diamonds");
        Make.Button("Video", need.transform);
        Make.Button("Close", need.transform);

        GameObject board = Engine.NewPrefab("Popups/LeaderBoard");
        board.AddComponent<BoardManager>().bestScoreText = Make.Text("BestScore", board.transform);
        Make.Button("Close", board.transform);

        Engine.NewPrefab("Popups/X2Diamond").AddComponent<PopupUI>();
        Engine.NewPrefab("Popups/LuckySpin").AddComponent<PopupUI>();
    }

    // CoreData.achievementList: one entry per AchievementType, and the new challenge (songs unlocked up to
    // RemoteCfg Unlock_NewChallenge) that opens the fake-tile grids.
    public static List<AchievementObj> Achievements()
    {
        List<AchievementObj> list = new List<AchievementObj>();
        foreach (AchievementType type in Enum.GetValues(typeof(AchievementType)))
            list.Add(new AchievementObj { type = type });
        list.Add(new AchievementObj { type = AchievementType.UNLOCK_SONG_5, newChallenge = true });
        return list;
    }
}
