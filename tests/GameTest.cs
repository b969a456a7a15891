using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using Xunit;

// Static state (Statics, Messenger, the engine stand-in) is shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game afresh, as the example does, with its saves in a temporary folder.
public abstract class GameTest : IDisposable
{
    protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    // Statics as a new process has them, taken before any test changes them.
    static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };
    static readonly Dictionary<FieldInfo, string> FreshStatics = typeof(Statics).GetFields()
        .ToDictionary(f => f, f => JsonSerializer.Serialize(f.GetValue(null), f.FieldType, Json));

    protected GameTest()
    {
        foreach (var pair in FreshStatics)
            pair.Key.SetValue(null, JsonSerializer.Deserialize(pair.Value, pair.Key.FieldType, Json));
        Host.Start(SaveFolder);
    }

    public void Dispose()
    {
        Engine.Reset();
        AdsManager.IsAdReady = true;
        RateManager.PlayerRates = false;
        if (Directory.Exists(SaveFolder)) Directory.Delete(SaveFolder, true);
    }

    protected static T Find<T>(string name) where T : Component
    {
        return Engine.Find(name).GetComponent<T>();
    }

    // Starts museum 1's stage (1-based) from the level screen; the countdown runs once it returns.
    protected static void StartStage(int stage)
    {
        Assert.True(Host.Tap("Stage1-" + stage));
        Host.Wait(1);
    }
}
