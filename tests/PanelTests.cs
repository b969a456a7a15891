/*
 * Tests drive the game's win, lose, pause and watch-ad panels through a simulated host. They tap
 * named UI objects, advance time with Host.Wait, and check the engine log, the active scene, saved
 * prefs and on-screen text. Before an action, Engine.TakeLog() is called to drain the log, so the
 * assertions that follow see only the lines that action produced. Host.Start(SaveFolder) starts
 * the host again from the save folder, which lets a test check what progress was saved.
 */
using System.Collections.Generic;
using System.Linq;
using Framework.Gameplay;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PanelTests : GameTest
{
    static GameplayManager Gm => GameplayManager.Instance;
    /// <summary>
    /// Reads the first TextMeshProUGUI found on the named object or its children.
    /// </summary>
    static string Text(string name) => Engine.Find(name).GetComponentInChildren<TextMeshProUGUI>().text;
    /// <summary>
    /// Names of the objects the engine reports as reachable; the tests use this to assert which
    /// buttons a player can tap.
    /// </summary>
    static List<string> Reach() => Engine.Reachable().Select(g => g.name).ToList();
    static bool Open(string root) => Engine.Find(root).activeInHierarchy;
    /// <summary>
    /// Counts active text objects in the scene that show exactly "*", which is the number of stars
    /// on display.
    /// </summary>
    static int Stars() => Engine.SceneObjects().Count(g => g.activeInHierarchy && g.GetComponent<TextMeshProUGUI>()?.text == "*");

    /// <summary>
    /// Passes the name as the failure message, so a failed tap reports which button it was.
    /// </summary>
    static void Taps(params string[] names) { foreach (var n in names) Assert.True(Host.Tap(n), n); }

    // Wins stage 1 (Up, Right, Up, Up); left: seconds left on the countdown at the last step.
    static void WinStage1(float left = 0, bool undo = false)
    {
        StartStage(1);
        // An Up followed by Undo adds an undo before the winning moves.
        if (undo) Taps("Up", "Undo");
        Taps("Up", "Right", "Up");
        // Waits until only left seconds remain before the final tap. For example, with 299.9
        // remaining and left 180.5, it waits 119.4 seconds. A left of 0 skips the wait.
        if (left > 0) Host.Wait(Gm.CountdownTimer.GetTimeRemaining() - left);
        Taps("Up");
        // Three seconds is enough for all three star sounds to play, as ReachTheOpenGoal asserts.
        Host.Wait(3);
    }

    // Wins stage 6 (Up, Up, Up), unlocking it first.
    static void WinStage6()
    {
        // Index 5 of the first level's stages is stage 6.
        Statics.LevelPrefs[0].stages[5].unlocked = 1;
        StartStage(6);
        Taps("Up", "Up", "Up");
        Host.Wait(3);
    }

    /// <summary>
    /// Three hundred seconds outlasts the countdown, which shows 4:59 at start, so the lose panel
    /// opens.
    /// </summary>
    static void Lose() => Host.Wait(300);

    /// <summary>
    /// Asserts the line is present first, so a missing line fails clearly rather than comparing an
    /// index of -1.
    /// </summary>
    static int Index(List<string> log, string line) { Assert.Contains(line, log); return log.IndexOf(line); }

    [Fact]
    public void ReachTheOpenGoal()
    {
        StartStage(1);
        var goal = Gm.GoalObject;
        Taps("Up", "Right", "Up", "Up");
        // Uses Unity's overloaded ==, which is true once the goal object has been destroyed.
        Assert.True(goal == null);
        var log = Engine.TakeLog();
        Assert.Contains("audio: success_01", log);
        // The rate prompt does not appear after stage 1 but does after stage 6.
        Assert.DoesNotContain("rate prompt: shown", log);
        Assert.Contains("text: Victory!", Host.Screen());
        Assert.True(Open("WinRoot"));
        // Next starts hidden, and the tutorial's hit area sits at its position, so TutorialHit is
        // the only thing that can be tapped.
        Assert.False(Open("Next"));
        Host.Wait(3);
        Assert.Equal(3, Engine.TakeLog().Count(l => l == "audio: star_01"));
        Assert.Equal(3, Stars());
        Assert.Equal(3, Statics.LevelPrefs[0].stages[0].star);
        Assert.Equal(1, Statics.LevelPrefs[0].stages[1].unlocked);
        Assert.Equal(new[] { "TutorialHit" }, Reach());
        Assert.Equal(Engine.Find("Next").transform.position, Engine.Find("TutorialHit").transform.position);
        Taps("TutorialHit");
        // After a restart, the saved result shows as three stars for 1-1 and "-" for 1-2, which is
        // unlocked but has no stars.
        Host.Start(SaveFolder);
        Assert.Equal("1-1 ***", Text("Stage1-1"));
        Assert.Equal("1-2 -", Text("Stage1-2"));
        WinStage6();
        Assert.Contains("rate prompt: shown", Engine.TakeLog());
        // Assert.Subset takes the superset first, so the three win buttons must be among the
        // reachable objects.
        Assert.Subset(Reach().ToHashSet(), new HashSet<string> { "Next", "WinRestart", "WinHome" });
    }

    [Fact]
    public void Countdown()
    {
        StartStage(1);
        Assert.Equal("4:59", Text("Timer"));
        Host.Wait(60);
        Assert.Equal("3:59", Text("Timer"));
        Assert.False(Open("LoseRoot"));
        // The waits total 301 seconds, which runs the countdown out.
        Host.Wait(241);
        Assert.Equal("0:00", Text("Timer"));
        Assert.True(Open("LoseRoot"));
        Assert.Contains("audio: failure_01", Engine.TakeLog());
        Assert.Subset(Reach().ToHashSet(), new HashSet<string> { "LoseRestart", "LoseHome" });
    }

    [Fact]
    public void LosePanel()
    {
        StartStage(1);
        Taps("Up");
        Lose();
        // Drains the log so the checks below see only what the restart logs.
        Engine.TakeLog();
        Taps("LoseRestart");
        Host.Wait(2);
        var log = Engine.TakeLog();
        Assert.Contains("scene: scene_game", log);
        // Restarting stage 1 plays no interstitial, while restarting stage 6 plays one before the
        // fade.
        Assert.DoesNotContain("ads: interstitial played", log);
        // The restart puts the player back at its start node, (3, 0).
        Assert.Equal((3, 0), (Gm.PlayerObject.NodeTransform.CurrentX, Gm.PlayerObject.NodeTransform.CurrentY));
        Assert.Equal("4:58", Text("Timer"));
        Lose();
        Taps("LoseHome");
        Assert.Equal("scene_level", Engine.ActiveScene);
        Assert.DoesNotContain("ads: interstitial played", Engine.TakeLog());
        Statics.LevelPrefs[0].stages[5].unlocked = 1;
        StartStage(6);
        Lose();
        Engine.TakeLog();
        Taps("LoseRestart");
        log = Engine.TakeLog();
        Assert.True(Index(log, "ads: interstitial played") < Index(log, "fade: scene_game"));
        Host.Wait(1);
        Lose();
        Taps("LoseHome");
        Assert.DoesNotContain("ads: interstitial played", Engine.TakeLog());
        Assert.Equal("scene_level", Engine.ActiveScene);
    }

    [Fact]
    public void WinPanelButtons()
    {
        WinStage1();
        // The tutorial leads from the win panel to the level scene, where its hit area now covers
        // the Stage1-2 button.
        Taps("TutorialHit");
        Assert.Equal("scene_level", Engine.ActiveScene);
        Assert.Equal(new[] { "TutorialHit" }, Reach());
        Assert.Equal(Engine.Find("Stage1-2").transform.position, Engine.Find("TutorialHit").transform.position);
        Taps("TutorialHit");
        // StageSelected is zero-based, so 1 is stage 2.
        Assert.Equal(("scene_game", 1), (Engine.ActiveScene, Statics.StageSelected));
        Host.Wait(1);
        Taps("Pause", "PauseHome");
        WinStage1();
        Taps("Next");
        Assert.Equal(("scene_game", 1), (Engine.ActiveScene, Statics.StageSelected));
        Host.Wait(1);
        Taps("Pause", "PauseHome");
        WinStage6();
        Engine.TakeLog();
        Taps("WinRestart");
        var log = Engine.TakeLog();
        // After stage 6, the interstitial plays before the scene loads.
        Assert.True(Index(log, "ads: interstitial played") < Index(log, "load scene: scene_game"));
        Assert.Equal(("scene_game", 5), (Engine.ActiveScene, Statics.StageSelected));
        Host.Wait(1);
        Taps("Up", "Up", "Up");
        Host.Wait(3);
        Taps("WinHome");
        Assert.Equal("scene_level", Engine.ActiveScene);
        WinStage6();
        // Next after a museum's last stage returns to the level scene and plays no ad.
        Taps("Next");
        Assert.Equal("scene_level", Engine.ActiveScene);
        Assert.DoesNotContain("ads: interstitial played", Engine.TakeLog());
    }

    [Fact]
    public void PausePanel()
    {
        StartStage(1);
        Taps("Pause");
        Assert.True(Open("PauseRoot"));
        var time = Text("Timer");
        // The timer stays frozen while the game is paused.
        Host.Wait(5);
        Assert.Equal(time, Text("Timer"));
        // SoundMin sets the sound volume to 0, and tapping the slider sets the music volume to
        // 0.5; both are saved as strings in PlayerPrefs.
        Taps("SoundMin", "MusicSlider");
        Assert.Equal((0f, 0.5f), (SoundManager.GetSoundVolume(), SoundManager.GetMusicVolume()));
        Assert.Equal(("0", "0.5"), (PlayerPrefs.GetString("SoundVolume"), PlayerPrefs.GetString("MusicVolume")));
        Assert.Equal(("sound_off", "music_on"), (Find<Image>("SoundIcon").sprite.name, Find<Image>("MusicIcon").sprite.name));
        Taps("SoundMax");
        Assert.Equal(("sound_on", 1f), (Find<Image>("SoundIcon").sprite.name, SoundManager.GetSoundVolume()));
        Taps("PauseClose");
        Host.Wait(2);
        Assert.False(Open("PauseRoot") || Statics.IsPaused);
        Assert.NotEqual(time, Text("Timer"));
        // Resume logs a fade to scene_game. On stage 1 it plays no ad, but on stage 2 the ad comes
        // before the fade.
        Taps("Pause", "Resume");
        var log = Engine.TakeLog();
        Assert.Contains("fade: scene_game", log);
        Assert.DoesNotContain("ads: interstitial played", log);
        Host.Wait(1);
        // The music volume survives the scene reload.
        Assert.Equal(0.5f, SoundManager.GetMusicVolume());
        Taps("Pause", "PauseHome");
        Assert.Equal("scene_level", Engine.ActiveScene);
        Statics.LevelPrefs[0].stages[1].unlocked = 1;
        StartStage(2);
        Taps("Pause");
        Engine.TakeLog();
        Taps("Resume");
        log = Engine.TakeLog();
        Assert.True(Index(log, "ads: interstitial played") < Index(log, "fade: scene_game"));
    }

    [Fact]
    public void WatchAnAdForMoves()
    {
        StartStage(1);
        Taps("AddMoves");
        Assert.True(Open("WatchRoot"));
        Assert.True(Statics.IsPaused);
        var time = Text("Timer");
        Host.Wait(3);
        Assert.Equal(time, Text("Timer"));
        Taps("Watch");
        // After watching the ad, NumMoves reads 104, and the Watch button is no longer reachable.
        Assert.Equal(104, Gm.NumMoves);
        Assert.Equal("The Gift has been received successfully!", Text("WatchText"));
        Assert.DoesNotContain("Watch", Reach());
        Taps("WatchClose");
        Assert.False(Open("WatchRoot"));
        Assert.False(Statics.IsPaused);
        Host.Wait(2);
        Assert.NotEqual(time, Text("Timer"));
        // When no ad is ready, the move count stays the same and only the failure text is shown.
        AdsManager.IsAdReady = false;
        Taps("AddMoves", "Watch");
        Assert.Equal(104, Gm.NumMoves);
        Assert.Equal("Faild to load ads! Please try again later!", Text("WatchText"));
    }

    [Fact]
    public void StarsFollowTimeUsedAndUndo()
    {
        // Winning with more than 180 seconds left earns 3 stars, and more than 120 earns 2. An
        // undo costs one star: at 180.5 left it gives 2, and at 179.5 it gives 1.
        foreach (var (left, undo, stars) in new[] { (180.5f, false, 3), (179.5f, false, 2), (120.5f, false, 2),
            (119.5f, false, 1), (180.5f, true, 2), (179.5f, true, 1) })
        {
            Host.Start(SaveFolder);
            // Clears the saved stars so each case's saved value comes from that run alone.
            Statics.LevelPrefs[0].stages[0].star = 0;
            WinStage1(left, undo);
            // Puts left and undo in the tuple so a failure shows which case broke.
            Assert.Equal((left, undo, stars), (left, undo, Statics.LevelPrefs[0].stages[0].star));
            Assert.Equal(stars, Stars());
        }
        // A slower replay shows its own stars and keeps the best.
        Host.Start(SaveFolder);
        // The 3-star run is saved first. The later 1-star replay displays its own stars, but the
        // level screen still shows three.
        WinStage1(180.5f);
        Host.Start(SaveFolder);
        WinStage1(119.5f);
        Assert.Equal(1, Stars());
        Host.Start(SaveFolder);
        Assert.Equal("1-1 ***", Text("Stage1-1"));
    }

    [Fact]
    public void LastStageOfMuseumUnlocksNextMuseum()
    {
        WinStage6();
        // Winning the first museum's stage 6 unlocks museum 2 and its first stage, and sets
        // IsUnlockNewMap.
        Assert.Equal((1, 1, 1), (Statics.LevelPrefs[1].unlocked, Statics.LevelPrefs[1].stages[0].unlocked, Statics.IsUnlockNewMap));
        Host.Start(SaveFolder);
        Assert.Equal("2-1 -", Text("Stage2-1"));
        Taps("Stage2-1");
        Assert.Equal(("scene_game", 1, 0), (Engine.ActiveScene, Statics.LevelSelected, Statics.StageSelected));
        // The last stage of the last museum: its stars are still saved.
        Host.Wait(1);
        Taps("Up", "Up");
        Host.Wait(3);
        // Winning the last museum's last stage logs no error line, and its 3 stars are shown after
        // a restart.
        Assert.DoesNotContain(Engine.TakeLog(), l => l.StartsWith("error:"));
        Host.Start(SaveFolder);
        Assert.Equal("2-1 ***", Text("Stage2-1"));
    }
}
