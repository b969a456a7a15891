/*
 * Checks the level screen and the settings panel through taps, then tests framework pieces one at
 * a time: board lookups, wall and node movement helpers, the Messenger, state machines, pooling,
 * timers, long-press buttons, saving and node type filters. The LevelScreenSupport classes give
 * the generic framework types concrete subclasses whose calls the tests can count. Screen tests
 * start from the level screen the base class launches. The other tests build GameObjects directly
 * and use Engine.Step or Engine.Run to advance frames before asserting.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Framework.Gameplay;
using Framework.Util;
using Google.Developers;
using LanrarixGames.EventSystem;
using LanrarixGames.StateMachine;
using LanrarixGames.Util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LevelScreenSupport;
using Xunit;

namespace LevelScreenSupport
{
    public class TestMachine : MachineBehaviour { }
    /// <summary>
    /// Counts its Enter and Exit calls and exposes the protected machine field, so tests can see
    /// which machine set it and how often the state was entered.
    /// </summary>
    public class StateA : State<TestMachine>
    {
        public int Enters, Exits;
        public TestMachine Machine => machine;
        public override void Enter() => Enters++;
        public override void Exit() => Exits++;
    }
    /// <summary>
    /// Counts entries only.
    /// </summary>
    public class StateB : State<TestMachine> { public int Enters; public override void Enter() => Enters++; }
    /// <summary>
    /// A base Actor and a subclass of it, used to show that node type queries match exact types
    /// only.
    /// </summary>
    public class TestActor : Actor { }
    public class TestSubActor : TestActor { }
    /// <summary>
    /// Passes a fixed interface name to the base constructor, which javaInterface must then return.
    /// </summary>
    public class TestProxy : JavaInterfaceProxy { public TestProxy() : base("com.example.OnDoneListener") { } }
}

public class LevelScreenAndFrameworkTests : GameTest
{
    /// <summary>
    /// Reads the first TextMeshProUGUI under a stage button. After the stage name comes "locked",
    /// "-" for no stars, or one * per star, so two stars read 1-1 **.
    /// </summary>
    static string Label(string stage) => Engine.Find(stage).GetComponentInChildren<TextMeshProUGUI>().text;

    /// <summary>
    /// Applies to museum 1 only; stage is 1-based.
    /// </summary>
    static void Unlock(int stage) => Statics.LevelPrefs[0].stages[stage - 1].unlocked = 1;

    [Fact]
    public void OpenTheGame()
    {
        // The first launch, done by the base constructor, has already written these keys.
        Assert.True(PlayerPrefs.HasKey("FirstGame") && PlayerPrefs.HasKey("LevelPrefs"));
        Assert.Equal("1-1 -", Label("Stage1-1"));
        Assert.Equal("1-2 locked", Label("Stage1-2"));
        Assert.Equal("2-1 locked", Label("Stage2-1"));
        Engine.TakeLog();
        // Tapping a locked stage still counts as a tap, but it only plays the error sound and
        // stays on the level screen.
        Assert.True(Host.Tap("Stage1-2"));
        Assert.Contains("audio: error_01", Engine.TakeLog());
        Assert.Equal("scene_level", Engine.ActiveScene);
        Statics.LevelPrefs[0].stages[0].star = 2;
        Unlock(2);
        // Saves, then replaces LevelPrefs in memory, so after the relaunch the star and the unlock
        // can only come from the saved data.
        GameSaver.Instance.SaveGameAll();
        Statics.LevelPrefs = new[] { new LevelPrefs { stages = new StagePrefs[0] } };
        Host.Start(SaveFolder);
        Assert.Equal("1-1 **", Label("Stage1-1"));
        Assert.Equal("1-2 -", Label("Stage1-2"));
        Assert.True(Host.Tap("Stage1-2"));
        Assert.Equal("scene_game", Engine.ActiveScene);
        // StageSelected is 0-based: stage 2 gives 1.
        Assert.Equal(1, Statics.StageSelected);
    }

    [Fact]
    public void SettingsPanel()
    {
        // The Settings button's tween stops while the panel is open and plays again after the
        // panel closes.
        var anim = Find<DOTweenAnimation>("Settings");
        Assert.True(Host.Tap("Settings"));
        Assert.True(Engine.Find("SettingsRoot").activeInHierarchy);
        Assert.False(anim.tween.IsPlaying());
        // Each toggle flips the volume between 0 and 1 and swaps the on or off sprite.
        Assert.True(Host.Tap("Sound"));
        Assert.Equal(0f, SoundManager.GetSoundVolume());
        Assert.Equal("sound_off", Find<Image>("Sound").sprite.name);
        Assert.True(Host.Tap("Sound"));
        Assert.Equal(1f, SoundManager.GetSoundVolume());
        Assert.Equal("sound_on", Find<Image>("Sound").sprite.name);
        Assert.True(Host.Tap("Music"));
        Assert.Equal(0f, SoundManager.GetMusicVolume());
        Assert.Equal("music_off", Find<Image>("Music").sprite.name);
        Assert.True(Host.Tap("Music"));
        Assert.Equal(1f, SoundManager.GetMusicVolume());
        Assert.Equal("music_on", Find<Image>("Music").sprite.name);
        Engine.TakeLog();
        // These three taps are not asserted. Only the log lines they leave are checked: the store
        // page URL for Application.identifier, a social page URL and the restore alert.
        Host.Tap("Rate");
        Host.Tap("Facebook");
        Host.Tap("Restore");
        var log = Engine.TakeLog();
        Assert.Contains("open url: market://details?id=" + Application.identifier, log);
        Assert.Contains(log, l => l.StartsWith("open url: fb://page/"));
        Assert.Contains("alert: Alert: Restore Purchases Complete", log);
        Assert.True(Host.Tap("SettingsClose"));
        Assert.False(Engine.Find("SettingsRoot").activeInHierarchy);
        Assert.False(Engine.Find("SettingsMask").activeInHierarchy);
        Assert.True(anim.tween.IsPlaying());
    }

    [Fact]
    public void ButtonViewPress()
    {
        Host.Tap("Settings");
        var view = Find<ButtonView>("Sound");
        int down = 0, hold = 0, up = 0, click = 0;
        view.onDown.AddListener(() => down++);
        view.onHold.AddListener(() => hold++);
        view.onUp.AddListener(() => up++);
        view.onClick.AddListener(() => click++);
        // Presses at the button's own position so the press lands on it.
        Vector2 at = view.transform.position;
        Engine.Press(at);
        Assert.Equal(1, down);
        // After being held for 0.5 s, the view has scaled to 1.1 and onHold has fired at least 25
        // times. Neither onUp nor onClick fires before release.
        Engine.Run(0.5f);
        Assert.Equal(1.1f, view.transform.localScale.x, 3);
        Assert.True(hold >= 25);
        Assert.Equal(0, up + click);
        Engine.Release();
        // Release fires onUp and onClick once each, and the scale returns to 1 within 0.5 s.
        Assert.Equal((1, 1), (up, click));
        Engine.Run(0.5f);
        Assert.Equal(1f, view.transform.localScale.x, 3);
        // With Interactable false, a full press fires nothing and leaves the scale at 1.
        view.Interactable = false;
        int held = hold;
        Engine.Press(at);
        Engine.Run(0.5f);
        Engine.Release();
        Assert.Equal((1, 1, 1, held), (down, up, click, hold));
        Assert.Equal(1f, view.transform.localScale.x, 3);
    }

    [Fact]
    public void BoardQueries()
    {
        StartStage(1);
        var bm = GameplayManager.Instance.BoardMaker;
        // Point (1.2, -3.9) falls in node (4, 0), whose centre is (1, -4). A point at y 5 lies
        // outside the board.
        Assert.True(bm.WorldToGrid(new Vector3(1.2f, -3.9f, 0), out var g));
        Assert.Equal(new Vector2Int(4, 0), g);
        var node = bm.GetNode(g);
        Assert.Same(node, bm.GetNode(4, 0));
        Assert.Equal(new Vector3(1, -4, 0), node.CenterPostion);
        Assert.False(bm.WorldToGrid(new Vector3(0, 5, 0), out _));
        // Out-of-range columns and rows, and negative indices, give null instead of throwing.
        Assert.Null(bm.GetNode(7, 0));
        Assert.Null(bm.GetNode(new Vector2Int(0, -1)));
        Assert.Null(bm.BoardContainer.GetNode(-1, 8));
        // RandomNode is called 20 times and must return a node every time.
        for (int i = 0; i < 20; i++) Assert.NotNull(bm.RandomNode());
        Assert.NotEmpty(bm.GetNode(3, 2).NodeObjects);
        // ClearNodeObjects must empty every node of the 7 by 9 board.
        bm.ClearNodeObjects();
        for (int y = 0; y < 9; y++)
            for (int x = 0; x < 7; x++) Assert.Empty(bm.GetNode(x, y).NodeObjects);
    }

    [Fact]
    public void ButtonLinkWallRendererStepMovesPrefabs()
    {
        Unlock(2);
        StartStage(2);
        var gm = GameplayManager.Instance;
        var button = gm.BoardMaker.GetNode(3, 2).FirstObjectOfType<ButtonObject>();
        // The stage's floor button counts as linked. A new inactive ButtonObject outside the board
        // does not.
        Assert.True(gm.IsButtonLinked(button));
        var other = new GameObject("Other").AddComponent<ButtonObject>();
        other.gameObject.SetActive(false);
        Assert.False(gm.IsButtonLinked(other));
        var wall = gm.BoardMaker.GetNode(2, 4).FirstObjectOfType<WallObject>();
        // Indices 0 and 7 give the same horizontal sprite at the same height.
        wall.SetRenderer(0);
        Assert.Equal(("wall_h", 0.23f), (wall.Renderer.sprite.name, wall.Renderer.transform.localPosition.y));
        wall.SetRenderer(7);
        Assert.Equal(("wall_h", 0.23f), (wall.Renderer.sprite.name, wall.Renderer.transform.localPosition.y));
        var nt = gm.PlayerObject.NodeTransform;
        // NodeTransform moves apply at once, with no wait. Up then Right from (3, 0) ends at (4,
        // 1), and Left then Down returns to (3, 0).
        nt.MoveUp();
        nt.MoveRight();
        Assert.Equal(new Vector2Int(4, 1), nt.NodePosition);
        Assert.Equal(gm.BoardMaker.GetNode(4, 1).CenterPostion, nt.transform.position);
        nt.MoveLeft();
        nt.MoveDown();
        Assert.Equal(new Vector2Int(3, 0), nt.NodePosition);
        // Teleport puts the player on (2, 3). Up is then refused; the wall used above sits on (2,
        // 4).
        nt.Teleport(2, 3);
        nt.MoveUp();
        Assert.Equal(new Vector2Int(2, 3), nt.NodePosition);
        Assert.Equal(gm.BoardMaker.GetNode(2, 3).CenterPostion, nt.transform.position);
        // Unknown prefab id 99 gives null, and id 1 gives the Wall prefab.
        Assert.Null(ObjectFactory.Instance.GetPrefab(99));
        Assert.Equal("Wall", ObjectFactory.Instance.GetPrefab(1).name);
    }

    [Fact]
    public void JavaInterfaceProxy()
    {
        Assert.Equal("com.example.OnDoneListener", new TestProxy().javaInterface);
    }

    [Fact]
    public void Messenger_OrderRemovalCleanup()
    {
        var calls = new List<string>();
        // Listeners run in the order they were added. a and b run, then only b after a is removed,
        // giving a, b, b.
        Callback a = () => calls.Add("a"), b = () => calls.Add("b");
        Messenger.AddListener("T", a);
        Messenger.AddListener("T", b);
        Messenger.Broadcast("T");
        Messenger.RemoveListener("T", a);
        Messenger.Broadcast("T");
        Assert.Equal(new[] { "a", "b", "b" }, calls);
        // Removing the last listener drops the event name. Broadcasting to it, or to an unknown
        // name with arguments, then does nothing.
        Messenger.RemoveListener("T", b);
        Assert.False(Messenger.HasEvent("T"));
        Messenger.Broadcast("T");
        Messenger.Broadcast("None", 1, "x");
        Assert.Equal(3, calls.Count);
        Messenger.AddListener<int>("U", v => calls.Add(v.ToString()));
        Messenger.Broadcast("U", 5);
        // Cleanup removes the typed listener too, so the second broadcast leaves 5 as the last
        // entry.
        Messenger.Cleanup();
        Assert.False(Messenger.HasEvent("U"));
        Messenger.Broadcast("U", 6);
        Assert.Equal("5", calls.Last());
    }

    [Fact]
    public void StateMachine_StartingStateChangeAndCurrent()
    {
        // On each object the state components are added before the machine. Engine.Step then runs
        // a frame so both machines pick their starting state.
        var go = new GameObject("M1");
        var a = go.AddComponent<StateA>();
        var b = go.AddComponent<StateB>();
        var m = go.AddComponent<TestMachine>();
        var go2 = new GameObject("M2");
        go2.AddComponent<StateA>();
        var b2 = go2.AddComponent<StateB>();
        var m2 = go2.AddComponent<TestMachine>();
        // m keeps its default start, which the assertions show is StateA. m2 is set to start in
        // StateB and enters it once.
        m2.StartingStateType = typeof(StateB);
        Engine.Step();
        Assert.Same(m, a.Machine);
        Assert.True(m.IsCurrentState<StateA>() && !m.IsCurrentState<StateB>());
        Assert.True(m2.IsCurrentState<StateB>());
        Assert.Equal(1, b2.Enters);
        // Changing to the current state does nothing: StateA keeps one entry and no exit.
        m.ChangeState<StateA>();
        Assert.Equal((1, 0), (a.Enters, a.Exits));
        // Changing to StateB exits StateA once and enters StateB once.
        m.ChangeState<StateB>();
        Assert.Equal((1, 1, 1), (a.Enters, a.Exits, b.Enters));
        Assert.True(m.IsCurrentState<StateB>());
    }

    [Fact]
    public void PoolFactory_WarmedInstanceHandedOutOnce()
    {
        var prefab = Engine.CreatePrefab("Pooled");
        // Warming creates one instance in the scene. The first Spawn hands that instance out,
        // active and at the given position, without adding another.
        PoolFactory.WarmPool(prefab, 1);
        int Count() => Engine.SceneObjects().Count(o => o.name.StartsWith("Pooled"));
        Assert.Equal(1, Count());
        var first = PoolFactory.Spawn(prefab, new Vector3(2, 3, 0), Quaternion.identity);
        Assert.Equal(1, Count());
        Assert.True(first.activeSelf);
        Assert.Equal(new Vector3(2, 3, 0), first.transform.position);
        // A deactivated instance is not handed out again, so the next Spawn creates a second one.
        first.SetActive(false);
        var second = PoolFactory.Spawn(prefab, Vector3.zero, Quaternion.identity);
        Assert.NotSame(first, second);
        Assert.Equal(2, Count());
    }

    [Fact]
    public void Timer_PauseCancelRemaining()
    {
        int done = 0;
        // t runs for 1 s. c is cancelled at once and would have added 10, so done counts t alone.
        var t = Timer.Register(1f, () => done++);
        var c = Timer.Register(0.5f, () => done += 10);
        c.Cancel();
        Engine.Run(0.5f);
        Assert.Equal(0.5f, t.GetTimeRemaining(), 2);
        // While paused for 1 s, t keeps its 0.5 s. After Resume it fires within 0.6 s and then
        // reports 0 left.
        t.Pause();
        Engine.Run(1f);
        Assert.Equal(0.5f, t.GetTimeRemaining(), 2);
        Assert.Equal(0, done);
        t.Resume();
        Engine.Run(0.6f);
        Assert.Equal(1, done);
        Assert.Equal(0f, t.GetTimeRemaining());
    }

    [Fact]
    public void LongClickButton_ShortAndLongPress()
    {
        // A 100 by 100 RectTransform at (0, -300) with an Image, so a press at that point reaches
        // the button. Engine.Step runs a frame before the presses.
        var go = new GameObject("LongClick", typeof(RectTransform));
        go.transform.position = new Vector3(0, -300, 0);
        ((RectTransform)go.transform).sizeDelta = new Vector2(100, 100);
        go.AddComponent<Image>();
        var lc = go.AddComponent<LongClickButton>();
        int clicks = 0, longs = 0;
        var values = new List<float>();
        lc.onClick.AddListener(() => clicks++);
        lc.onLongClick.AddListener(() => longs++);
        lc.onValueChanged.AddListener(values.Add);
        Engine.Step();
        Engine.Press(new Vector2(0, -300));
        // A 0.3 s press gives a click and no long click. The progress values peak between 0.2 and
        // 0.35 and return to 0 on release.
        Engine.Run(0.3f);
        Engine.Release();
        Assert.Equal((1, 0), (clicks, longs));
        Assert.InRange(values.Max(), 0.2f, 0.35f);
        Assert.Equal(0f, values.Last());
        values.Clear();
        Engine.Press(new Vector2(0, -300));
        // A 1.5 s press gives a long click and no extra click. Progress reaches 1 and again
        // returns to 0.
        Engine.Run(1.5f);
        Engine.Release();
        Assert.Equal((1, 1), (clicks, longs));
        Assert.Equal(1f, values.Max());
        Assert.Equal(0f, values.Last());
    }

    [Fact]
    public void GameSaver_FirstLaunchWritesLaterLaunchLoads()
    {
        // The base constructor's first launch has already written every one of these save keys.
        foreach (var key in new[] { "FirstGame", "Tutorials", "LevelPrefs", "RemoveAds", "RateUs", "IndexMuseumSelected" })
            Assert.True(PlayerPrefs.HasKey(key), key);
        Statics.Tutorials = new[] { 0, 0, 0, 1, 0, 0, 0 };
        Statics.RemoveAds = Statics.RateUs = true;
        Statics.IndexMuseumSelected = 1;
        Statics.LevelPrefs[1].unlocked = 1;
        // Saves the changed values, then wipes them in memory, so the relaunch can only get them
        // back from the saved data.
        GameSaver.Instance.SaveGameAll();
        Statics.Tutorials = new int[7];
        Statics.RemoveAds = Statics.RateUs = false;
        Statics.IndexMuseumSelected = 0;
        Statics.LevelPrefs = new LevelPrefs[0];
        Host.Start(SaveFolder);
        Assert.Equal(new[] { 0, 0, 0, 1, 0, 0, 0 }, Statics.Tutorials);
        Assert.True(Statics.RemoveAds && Statics.RateUs);
        Assert.Equal(1, Statics.IndexMuseumSelected);
        Assert.Equal(1, Statics.LevelPrefs[1].unlocked);
        // The loaded level data has two museums, with 6 and 1 stages.
        Assert.Equal(new[] { 6, 1 }, Statics.LevelPrefs.Select(p => p.stages.Length));
    }

    [Fact]
    public void BoardMaker_WorldToGridEdges()
    {
        var root = new GameObject("Board");
        root.transform.position = new Vector3(10, 0, 0);
        // The edges checked imply a 3 by 2 board of size-2 cells centred on the root at (10, 0),
        // spanning x 7 to 13 and y -2 to 2. Lower edges are inside and upper edges outside: x
        // 12.99 gives (12.99 - 7) / 2 = 2.995, so column 2, while x 13 is outside.
        var bm = new BoardMaker(null, root.transform, 3, 2, 2f);
        Assert.True(bm.WorldToGrid(new Vector3(7, -2, 0), out var g));
        Assert.Equal(new Vector2Int(0, 0), g);
        Assert.True(bm.WorldToGrid(new Vector3(12.99f, 1.99f, 0), out g));
        Assert.Equal(new Vector2Int(2, 1), g);
        Assert.False(bm.WorldToGrid(new Vector3(13, 0, 0), out _));
        Assert.False(bm.WorldToGrid(new Vector3(6.99f, 0, 0), out _));
        Assert.False(bm.WorldToGrid(new Vector3(10, 2, 0), out _));
        Assert.False(bm.WorldToGrid(new Vector3(10, -2.01f, 0), out _));
    }

    [Fact]
    public void NodeContainer_TypeFiltersExactTypeOnly()
    {
        var node = new GameObject("Node").AddComponent<NodeContainer>();
        var actor = new GameObject("A").AddComponent<TestActor>();
        var sub = new GameObject("S").AddComponent<TestSubActor>();
        // sub is added first, so FirstObjectOfType<TestActor> returning actor shows matching by
        // exact type rather than by order. A query for the base Actor finds nothing.
        node.AddObject(sub);
        node.AddObject(actor);
        Assert.Equal(new[] { actor }, node.GetObjectsOfType<TestActor>());
        Assert.Equal(1, node.CountObjectOfType<TestActor>());
        Assert.Same(actor, node.FirstObjectOfType<TestActor>());
        Assert.Same(sub, node.FirstObjectOfType<TestSubActor>());
        Assert.Null(node.FirstObjectOfType<Actor>());
        Assert.Equal(0, node.CountObjectOfType<Actor>());
    }
}
