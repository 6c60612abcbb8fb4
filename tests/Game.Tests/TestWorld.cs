// Test base: a fresh engine stand-in per test (objects, scenes, time, PlayerPrefs in a temp folder).
using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public abstract class TestWorld : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected TestWorld()
    {
        Host.Reset();
        Directory.CreateDirectory(DataPath);
        Application.persistentDataPath = DataPath;
        PlayerPrefs.DeleteAll();
    }

    /// <summary>A GameObject with a component, built as a scene would hold it (Awake after the fields are set).</summary>
    protected static T Make<T>(string name, Action<T> fill = null) where T : Component
    {
        T c = null;
        Host.Build(() => { c = new GameObject(name).AddComponent<T>(); fill?.Invoke(c); });
        return c;
    }

    public void Dispose()
    {
        Host.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
