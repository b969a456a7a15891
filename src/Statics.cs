using System;

// Game-wide values shared by the scenes; GameSaver saves and loads the progress among them.
public static class Statics
{
    public static bool IsInputLocked;
    public static bool IsPaused;
    public static int LevelSelected;
    public static int StageSelected;
    public static int IndexMuseumSelected;
    public static int StartGameCounter;
    public static int IsUnlockNewMap;
    public static bool IsNextStageClicked;
    public static bool RemoveAds;
    public static bool RateUs;
    // One entry a tutorial, 1 once done.
    public static int[] Tutorials = new int[7];
    // One entry a museum, one stage a level file.
    public static LevelPrefs[] LevelPrefs = { NewMuseum(1, 6), NewMuseum(0, 1) };

    private static LevelPrefs NewMuseum(int unlocked, int stageCount)
    {
        var museum = new LevelPrefs { unlocked = unlocked, stages = new StagePrefs[stageCount] };
        for (int i = 0; i < stageCount; i++)
        {
            museum.stages[i] = new StagePrefs { unlocked = i == 0 ? unlocked : 0 };
        }
        return museum;
    }
}

[Serializable]
public class LevelPrefs
{
    public int unlocked;
    public StagePrefs[] stages;
}

[Serializable]
public class StagePrefs
{
    public int unlocked;
    public int star;
}
