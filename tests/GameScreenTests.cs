/*
 * Drives whole stages through the game's screens and checks the result: board layout against the
 * level file, moves, dropping and picking up controls, undo and redo, floor buttons opening doors
 * and goals, portals, the tutorial hint and the move counter. Play writes unlock flags into
 * Statics before tapping a stage, because the tap checks them. The helpers read live state through
 * GameplayManager.Instance, so they only work once a stage has started. Input goes through Host
 * and Engine, and waits let moves and animations settle before each assertion.
 */
using System.Linq;
using System.Xml;
using Framework.Gameplay;
using Framework.Util;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameScreenTests : GameTest
{
    static GameplayManager Gm => GameplayManager.Instance;
    static PlayerObject P => Gm.PlayerObject;
    static Vector2Int Pos => P.NodeTransform.NodePosition;
    static NodeContainer Node(int x, int y) => Gm.BoardMaker.GetNode(x, y);
    /// <summary>
    /// Gives the first actor of exactly type T on node (x, y), or null when there is none, which
    /// PickControl relies on. The node itself must exist.
    /// </summary>
    static T At<T>(int x, int y) where T : Actor => Node(x, y).FirstObjectOfType<T>();
    /// <summary>
    /// Needs a ButtonObject on that node. With none, At gives null and the state check throws, so
    /// the test fails instead of getting false.
    /// </summary>
    static bool On(int x, int y) => At<ButtonObject>(x, y).IsCurrentState<ButtonOnState>();
    /// <summary>
    /// Uses activeInHierarchy, so an object whose own flag is on still counts as hidden under an
    /// inactive parent.
    /// </summary>
    static bool Shown(string name) => Engine.Find(name).activeInHierarchy;

    // Unlocks and plays a stage from the level screen, tutorial 6 done unless told.
    static void Play(int stage, bool tutorial = true, int museum = 1)
    {
        // Museum and stage are 1-based and the arrays are 0-based, so museum 2 stage 1 unlocks
        // LevelPrefs[1] and its stages[0]. Both flags must be set before the tap, which refuses
        // locked stages.
        Statics.LevelPrefs[museum - 1].unlocked = 1;
        Statics.LevelPrefs[museum - 1].stages[stage - 1].unlocked = 1;
        // Setting index 6 to 1 marks the drop hint as already seen. TutorialHints passes false so
        // the hint appears on stage 2.
        Statics.Tutorials[6] = tutorial ? 1 : 0;
        // Museum 1 goes through StartStage. Other museums tap their stage button by name and wait
        // the same 1 s.
        if (museum == 1) StartStage(stage);
        else { Assert.True(Host.Tap($"Stage{museum}-{stage}")); Host.Wait(1); }
    }

    /// <summary>
    /// Starts the game again on this test's save folder. Used when one test plays a second stage
    /// from the level screen.
    /// </summary>
    void Relaunch() => Host.Start(SaveFolder);

    /// <summary>
    /// Each tap is asserted, so the first name Host.Tap rejects stops the test at that step.
    /// </summary>
    static void Taps(params string[] names) { foreach (var n in names) Assert.True(Host.Tap(n)); }

    /// <summary>
    /// DropControl shows that a 1.2 s press completes a drop, so holding for 1.5 s drops a control
    /// on that side with margin.
    /// </summary>
    static void Drop(string dir) => Assert.True(Host.Hold(dir, 1.5f));

    [Fact]
    public void StartAStage()
    {
        // Pairs are (museum, stage): all six stages of museum 1, then the first stage of museum 2.
        foreach (var (m, s) in new[] { (1, 1), (1, 2), (1, 3), (1, 4), (1, 5), (1, 6), (2, 1) })
        {
            // Relaunching each round returns to the level screen, so every pair starts its stage
            // the same way.
            Relaunch();
            // Clears the log so the music check below only sees lines from this stage start.
            Engine.TakeLog();
            Play(s, museum: m);
            // Time.time minus timeSinceLevelLoad is the moment the level loaded. BeginTimer must
            // land 1 to 1.05 s after it; for example, a load at 4.0 with BeginTimer 5.02 passes.
            var load = Time.time - Time.timeSinceLevelLoad;
            Assert.InRange(Gm.BeginTimer - load, 1f, 1.05f);
            Assert.InRange(Gm.CountdownTimer.GetTimeRemaining(), 298f, 299.5f);
            // Any of the three looped game tracks is accepted, so the check holds whichever one
            // plays.
            Assert.Contains(Engine.TakeLog(), l => l is "audio: in_game_1 (loop)" or "audio: in_game_2 (loop)" or "audio: in_game_3 (loop)");
            Assert.Equal("museum_" + m + "_copy", Find<SpriteRenderer>("Background").sprite.name);
            // Every node of the 7 by 9 board must carry a checkerboard tile: (0, 0) and (1, 1)
            // light, (1, 0) dark.
            for (int x = 0; x < 7; x++)
                for (int y = 0; y < 9; y++)
                    Assert.Equal((x + y) % 2 == 0 ? "tile_light" : "tile_dark", Node(x, y).GetComponentInChildren<SpriteRenderer>().sprite.name);
            var xml = new XmlDocument();
            // Level files are numbered 20 per museum: museum 1 stage 6 reads level6, and museum 2
            // stage 1 reads level21.
            xml.LoadXml(Resources.Load<TextAsset>("LevelX/level" + ((m - 1) * 20 + s)).text);
            int I(XmlNode n, string a) => int.Parse(n.Attributes[a].Value);
            var pl = xml.SelectSingleNode("/Map/Player");
            Assert.Equal(new Vector2Int(I(pl, "x"), I(pl, "y")), Pos);
            Assert.Equal(Node(Pos.x, Pos.y).CenterPostion, P.transform.position);
            foreach (XmlNode o in xml.SelectNodes("/Map/Object"))
            {
                // Single requires exactly one object with the file's id on its node, so a missing
                // or duplicated object fails here.
                var a = Node(I(o, "x"), I(o, "y")).NodeObjects.Single(n => n.Id == I(o, "id"));
                Assert.Equal(I(o, "type"), a.Type);
                Assert.Equal(a.NodeTransform.CurrentNode.CenterPostion, a.transform.position);
                var links = o.SelectNodes("Link").Cast<XmlNode>().ToList();
                // A portal's first Link child gives the node the portal leads to.
                if (a is PortalObject portal) Assert.Equal(new Vector2Int(I(links[0], "x"), I(links[0], "y")), portal.LinkedNode);
                // Doors and goals must list their buttons' ids in the same order as the file's
                // Link children.
                var req = (a as DoorObject)?.RequiredButtons ?? (a as GoalObject)?.RequiredButtons;
                if (req != null) Assert.Equal(links.Select(l => I(l, "id")), req.Select(b => b.Id));
            }
        }
    }

    [Fact]
    public void Move()
    {
        Play(1);
        Engine.TakeLog();
        // The player starts at (3, 0), so Down is refused: the position stays and the error sound
        // plays.
        Taps("Down");
        Assert.Equal(new Vector2Int(3, 0), Pos);
        Assert.Contains("audio: error_01", Engine.TakeLog());
        // Tapping through Engine leaves the timing to the test. After 0.15 s the player must be
        // strictly between the centres of (3, 0) and (3, 1), at least 0.01 from each; after
        // another second, on (3, 1).
        Engine.Tap(Engine.Find("Up").transform.position);
        Host.Wait(0.15f);
        Assert.InRange(P.transform.position.y, Node(3, 0).CenterPostion.y + 0.01f, Node(3, 1).CenterPostion.y - 0.01f);
        Host.Wait(1);
        Assert.Equal(Node(3, 1).CenterPostion, P.transform.position);
        Assert.Contains("audio: button_click_01", Engine.TakeLog());
        Taps("Left");
        Assert.Equal(new Vector2Int(2, 1), Pos);
        // Moving left mirrors the skeleton with ScaleX -1, and moving right restores 1.
        Assert.Equal(-1f, P.Animator.Skeleton.ScaleX);
        Taps("Right");
        Assert.Equal(1f, P.Animator.Skeleton.ScaleX);
        Taps("Up");
        Assert.Equal(new Vector2Int(3, 1), Pos);
        Assert.Equal(Node(3, 1).CenterPostion, P.transform.position);
        // Relaunch returns to the level screen so that museum 2's first stage can be tapped.
        Relaunch();
        Play(1, museum: 2);
        Taps("Right", "Up", "Up");
        Assert.Equal(new Vector2Int(4, 1), Pos);
        Assert.Equal(Node(4, 1).CenterPostion, P.transform.position);
    }

    [Fact]
    public void DropControl()
    {
        Play(1);
        // Press holds the Left button without releasing it, so the drop progress runs until
        // Release.
        Engine.Press(Engine.Find("Left").transform.position);
        Host.Wait(0.5f);
        // At 0.5 s the progress display is up with the left drop icon. The release comes at 1.2 s
        // in total.
        Assert.True(Shown("DropProgress"));
        Assert.Equal("drop_left", Find<SpriteRenderer>("DropIcon").sprite.name);
        Host.Wait(0.7f);
        Engine.Release();
        Host.Wait(1);
        Assert.False(Shown("DropProgress"));
        // The control lands on the player's node (3, 0) and stays active, and the on-screen Left
        // button is swapped for LeftPick.
        var left = At<DropControlObject>(3, 0);
        Assert.Equal("LeftButton", left.Button.name);
        Assert.True(left.gameObject.activeInHierarchy);
        Assert.False(Shown("LeftButton"));
        Assert.True(Shown("LeftPick"));
        Drop("Right");
        // The second drop goes onto the same node, so index 1 is the Right control.
        var right = Node(3, 0).GetObjectsOfType<DropControlObject>()[1];
        Assert.Equal("RightButton", right.Button.name);
        // Stacked controls rise by 0.12 each and the upper one gets a larger OffsetZ. The player's
        // animator then sits at y 0.32.
        Assert.Equal(0f, left.Renderer.transform.localPosition.y);
        Assert.Equal(0.12f, right.Renderer.transform.localPosition.y, 4);
        Assert.True(right.Renderer.GetComponent<AutoSortingLayer>().OffsetZ > left.Renderer.GetComponent<AutoSortingLayer>().OffsetZ);
        Assert.Equal(0.32f, P.Animator.transform.localPosition.y, 4);
        Assert.False(Shown("RightButton"));
        Assert.True(Shown("RightPick"));
    }

    [Fact]
    public void PickControl()
    {
        Play(1);
        Drop("Left");
        // Picking takes the control back off the node and restores the Left button, which then
        // moves the player again.
        Taps("LeftPick");
        Assert.Null(At<DropControlObject>(3, 0));
        Assert.False(Shown("LeftPick"));
        Assert.True(Shown("LeftButton"));
        Taps("Left");
        Assert.Equal(new Vector2Int(2, 0), Pos);
    }

    [Fact]
    public void UndoRedo()
    {
        Play(1);
        // A locked button shows its lowercased name plus _lock (for example undo_lock) and ignores
        // raycasts. Unlocked, it shows undo and takes raycasts.
        void Locked(string b, bool locked)
        {
            var img = Find<Image>(b);
            Assert.Equal(locked ? b.ToLower() + "_lock" : b.ToLower(), img.sprite.name);
            Assert.Equal(!locked, img.raycastTarget);
        }
        Locked("Undo", true);
        Locked("Redo", true);
        // With no history, both taps change nothing and IsUndoUsed stays false.
        Taps("Undo", "Redo");
        Assert.Equal(new Vector2Int(3, 0), Pos);
        Assert.False(Gm.IsUndoUsed);
        Taps("Up");
        Locked("Undo", false);
        // A new move leaves nothing to redo, so Redo keeps the player on (3, 1).
        Taps("Redo");
        Assert.Equal(new Vector2Int(3, 1), Pos);
        // Undo steps back and sets IsUndoUsed. With only one move taken, it then locks Undo and
        // unlocks Redo.
        Taps("Undo");
        Assert.Equal(new Vector2Int(3, 0), Pos);
        Assert.True(Gm.IsUndoUsed);
        Locked("Undo", true);
        Locked("Redo", false);
        // A second Undo has nothing left to undo and changes nothing.
        Taps("Undo");
        Assert.Equal(new Vector2Int(3, 0), Pos);
        Taps("Redo");
        Assert.Equal(new Vector2Int(3, 1), Pos);
        Assert.Equal(Node(3, 1).CenterPostion, P.transform.position);
        Locked("Redo", true);
        Locked("Undo", false);
        // Undoing a drop also lowers the player's animator back to DefaultOffsetY.
        Drop("Left");
        Taps("Undo");
        Assert.Equal(P.DefaultOffsetY, P.Animator.transform.localPosition.y, 4);
    }

    [Fact]
    public void FloorButtonsDoorsGoal()
    {
        // Stage 2 has a goal at (3, 5) that the floor button at (3, 2) opens.
        Play(2);
        var goal = At<GoalObject>(3, 5);
        Assert.True(goal.IsCurrentState<GoalCloseState>());
        // Standing on the button turns it on and opens the goal, and stepping off closes the goal
        // again.
        Taps("Up", "Up");
        Assert.True(On(3, 2));
        Assert.True(goal.IsCurrentState<GoalOpenState>());
        Assert.Equal("open_loop", goal.Animator.AnimationState.GetCurrent(0).Animation.Name);
        Taps("Down");
        Assert.False(On(3, 2));
        Assert.True(goal.IsCurrentState<GoalCloseState>());
        // A control dropped on the button keeps it pressed after the player leaves.
        Taps("Up");
        Drop("Left");
        Taps("Down");
        Assert.True(On(3, 2));
        Assert.True(goal.IsCurrentState<GoalOpenState>());
        Relaunch();
        // Stage 3 has a door at (3, 2) driven by the button at (5, 1). The door's sprite follows
        // its state.
        Play(3);
        var door = At<DoorObject>(3, 2);
        Assert.True(door.IsCurrentState<DoorCloseState>());
        Taps("Right", "Right", "Up");
        Assert.True(On(5, 1));
        Assert.True(door.IsCurrentState<DoorOpenState>());
        Assert.Equal("door_open", door.Renderer.sprite.name);
        Taps("Down");
        Assert.False(On(5, 1));
        Assert.True(door.IsCurrentState<DoorCloseState>());
    }

    [Fact]
    public void WalkIntoClosedDoor()
    {
        Play(3);
        // One Up puts the player just below the closed door, and the next Up walks into it.
        Taps("Up");
        Engine.TakeLog();
        // After 0.4 s the shock sound and the lose animation have started and input is locked, but
        // the lose screen is not yet shown. It appears within a further 1.5 s.
        Engine.Tap(Engine.Find("Up").transform.position);
        Host.Wait(0.4f);
        Assert.Contains("audio: electric_01", Engine.TakeLog());
        Assert.True(Statics.IsInputLocked);
        Assert.Equal("bv_lose", P.Animator.AnimationState.GetCurrent(0).Animation.Name);
        Assert.False(Shown("LoseRoot"));
        Host.Wait(1.5f);
        Assert.True(Shown("LoseRoot"));
        Assert.True(Shown("LoseRestart"));
        Assert.Contains("audio: failure_01", Engine.TakeLog());
    }

    [Fact]
    public void Portal()
    {
        Play(4);
        // On stage 4, two Ups end at (3, 6), centred on the node, with input unlocked and the
        // player idle. A further Up still works from there.
        Taps("Up", "Up");
        Assert.Equal(new Vector2Int(3, 6), Pos);
        Assert.Equal(Node(3, 6).CenterPostion, P.transform.position);
        Assert.False(Statics.IsInputLocked);
        Assert.True(P.IsCurrentState<PlayerRunIdleState>());
        Taps("Up");
        Assert.Equal(new Vector2Int(3, 7), Pos);
    }

    [Fact]
    public void TutorialHints()
    {
        Play(2, tutorial: false);
        Taps("Up", "Up");
        Assert.True(Shown("TutorialRoot"));
        // While the hint is up, TutorialHit is the only object input can reach.
        Assert.Equal(new[] { "TutorialHit" }, Engine.Reachable().Select(g => g.name));
        // Holding the hit area closes the hint and drops the left control on the button at (3, 2).
        // It also stores the hint as seen, both in Statics and in saved prefs.
        Assert.True(Host.Hold("TutorialHit", 1.5f));
        Assert.False(Shown("TutorialRoot"));
        Assert.Equal("LeftButton", At<DropControlObject>(3, 2).Button.name);
        Assert.Equal(1, Statics.Tutorials[6]);
        Assert.Equal(1, PlayerPrefsElite.GetIntArray("Tutorials")[6]);
        // Leaving the button and returning to it does not bring the hint back.
        Taps("Down", "Up");
        Assert.False(Shown("TutorialRoot"));
    }

    [Fact]
    public void GoalNeedsAllItsButtons()
    {
        // Stage 5's goal at (5, 6) opens only while both buttons, at (1, 2) and (5, 2), are on.
        Play(5);
        var goal = At<GoalObject>(5, 6);
        Taps("Up", "Up", "Left", "Left");
        Assert.True(On(1, 2));
        Assert.True(goal.IsCurrentState<GoalCloseState>());
        // A control dropped at (1, 2) holds that button while the player walks to (5, 2). Leaving
        // (5, 2) closes the goal again.
        Drop("Left");
        Taps("Right", "Right", "Right", "Right");
        Assert.True(On(1, 2) && On(5, 2));
        Assert.True(goal.IsCurrentState<GoalOpenState>());
        Taps("Down");
        Assert.True(On(1, 2));
        Assert.False(On(5, 2));
        Assert.True(goal.IsCurrentState<GoalCloseState>());
    }

    [Fact]
    public void ButtonStaysOnWhileControlAndPlayerShareIt()
    {
        Play(2);
        Taps("Up", "Up");
        // Picking the control back up while still standing on the button keeps the button on, and
        // so does picking it after stepping off and back. Only leaving with no control on the node
        // turns it off.
        Drop("Left");
        Taps("LeftPick");
        Assert.True(On(3, 2));
        Drop("Left");
        Taps("Down", "Up", "LeftPick");
        Assert.True(On(3, 2));
        Taps("Down");
        Assert.False(On(3, 2));
    }

    [Fact]
    public void NumMovesCountsEachMove()
    {
        Play(1);
        // Stage 1 starts with 99 moves. Each move made costs one, and the refused Down from (3, 0)
        // costs none.
        Assert.Equal(99, Gm.NumMoves);
        Taps("Up", "Down");
        Assert.Equal(97, Gm.NumMoves);
        Taps("Down");
        Assert.Equal(97, Gm.NumMoves);
    }
}
