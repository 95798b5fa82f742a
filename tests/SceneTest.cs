using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test loads the start's own scene into a fresh save folder; the engine is static.</summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string save = Path.Combine(Path.GetTempPath(), "scene-test-" + Guid.NewGuid().ToString("N"));
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter output = new StringWriter();

    protected SceneTest() : this(SystemLanguage.English) { }

    protected SceneTest(SystemLanguage language)
    {
        Console.SetOut(output);
        Application.systemLanguage = language;
        Time.timeScale = 1f;
        UnityEngine.Advertisements.Advertisement.result = UnityEngine.Advertisements.ShowResult.Finished;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Application.isMobilePlatform = false;
        Input.touches = new Touch[0];
        Load();
    }

    /// <summary>Loads the scene again (as a new run of the program does), reading the same save folder.</summary>
    protected void Load()
    {
        Engine.Clear();
        Scene.Load(save);
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.RunFrame(1f / 60f);
    }

    protected static GameObject Find(string name) => Scene.Find(name);
    protected static T Find<T>(string name) where T : Component => Scene.Find<T>(name);
    protected static DataManager Data => DataManager.instance;

    public void Dispose()
    {
        Engine.Clear();
        Console.SetOut(console);
        Directory.Delete(save, true);
    }
}
