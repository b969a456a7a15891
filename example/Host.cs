using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Framework.Gameplay;
using LanrarixGames.EventSystem;
using TMPro;
using UnityEngine;

// Unity's part at run time: loads the first scene, turns typed commands into taps and time,
// and prints what the screen shows.
public static class Host
{
    public const string Help = "commands: tap NAME | hold NAME SECONDS | wait SECONDS | quit";

    public static void Start(string saveFolder)
    {
        Engine.Reset();
        Messenger.Cleanup();
        Directory.CreateDirectory(saveFolder);
        Application.persistentDataPath = saveFolder;
        Application.identifier = "com.example.gridpuzzle";
        Scenes.Register();
        Engine.LoadScene("scene_level");
        Engine.Step();
    }

    public static string Command(string line)
    {
        var a = (line ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float s = 0;
        bool num = a.Length > 1 && float.TryParse(a[a.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out s) && s >= 0;
        string note = null;
        if (a.Length == 2 && a[0] == "tap") note = Tap(a[1]) ? null : a[1] + " is not on screen";
        else if (a.Length == 3 && a[0] == "hold" && num) note = Hold(a[1], s) ? null : a[1] + " is not on screen";
        else if (a.Length == 2 && a[0] == "wait" && num) Wait(s);
        else note = Help;
        return (note == null ? "" : note + "\n") + Screen();
    }

    // Press and release where NAME is drawn, then one second passes. False when it is not shown.
    public static bool Tap(string name)
    {
        var go = Shown(name);
        if (go == null) return false;
        Engine.Tap(go.transform.position);
        Engine.Run(1);
        return true;
    }

    // Press where NAME is drawn, let the time pass, release, then one second passes.
    public static bool Hold(string name, float seconds)
    {
        var go = Shown(name);
        if (go == null) return false;
        Engine.Press(go.transform.position);
        Engine.Run(seconds);
        Engine.Release();
        Engine.Run(1);
        return true;
    }

    public static void Wait(float seconds) => Engine.Run(seconds);

    static GameObject Shown(string name)
    {
        var go = Engine.Find(name);
        return go != null && go.activeInHierarchy ? go : null;
    }

    public static string Screen()
    {
        var sb = new StringBuilder("[" + Engine.ActiveScene + "]\n");
        foreach (var go in Engine.SceneObjects())
        {
            var t = go.GetComponent<TextMeshProUGUI>();
            if (t != null && t.isActiveAndEnabled && !string.IsNullOrEmpty(t.text)) sb.Append("text: ").Append(t.text).Append('\n');
        }
        sb.Append("tap:").Append(string.Concat(Engine.Reachable().Select(g => " " + g.name))).Append('\n');
        var gm = Engine.ActiveScene == "scene_game" ? GameplayManager.Instance : null;
        if (gm != null && gm.BoardMaker != null) Board(gm, sb);
        foreach (var l in Engine.TakeLog()) sb.Append("log: ").Append(l).Append('\n');
        return sb.ToString();
    }

    // Letters from low to high: the higher one shows when a tile holds several things.
    const string Rank = ".bBO#LdDgG^v<>P";

    static void Board(GameplayManager gm, StringBuilder sb)
    {
        var p = gm.PlayerObject;
        for (int y = gm.SizeY - 1; y >= 0; y--)
        {
            for (int x = 0; x < gm.SizeX; x++)
            {
                char c = '.';
                var n = gm.BoardMaker.GetNode(x, y);
                if (n != null && n.NodeObjects != null)
                    foreach (var a in n.NodeObjects)
                        if (a != null && a.gameObject.activeInHierarchy && Rank.IndexOf(Letter(a)) > Rank.IndexOf(c)) c = Letter(a);
                if (p.gameObject.activeInHierarchy && p.NodeTransform.CurrentX == x && p.NodeTransform.CurrentY == y) c = 'P';
                sb.Append(c);
            }
            sb.Append('\n');
        }
    }

    static char Letter(Actor a)
    {
        switch (a)
        {
            case WallObject _: return '#';
            case LaserObject _: return 'L';
            case PortalObject _: return 'O';
            case ButtonObject b: return b.IsCurrentState<ButtonOnState>() ? 'B' : 'b';
            case DoorObject d: return d.IsCurrentState<DoorOpenState>() ? 'D' : 'd';
            case GoalObject g: return g.IsCurrentState<GoalOpenState>() ? 'G' : 'g';
            case DropControlObject c: return "^v<>"["UDLR".IndexOf(c.Button.name[0])];
            default: return '.';
        }
    }
}
