using System;
using System.IO;
using System.Linq;
using UnityEngine.UIElements;
using Xunit;

// The program keeps its panels and the default noise in statics, as Unity scripts do.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the program through the player stand-in, as the start command does, with its files in a
/// folder of its own.
/// </summary>
public abstract class PlayerTest : IDisposable
{
    protected readonly string DataPath = Directory.CreateTempSubdirectory("noise-editor-").FullName;
    protected Player Player;

    protected PlayerTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        Player = NewProcess();
    }

    static Player NewProcess()
    {
        // A new process makes a new default noise.
        typeof(UIManager).GetProperty(nameof(UIManager.DefaultNoiseData)).SetValue(null, null);
        return new Player();
    }

    protected void Restart()
    {
        Player.Quit();
        Player = NewProcess();
    }

    protected void Do(params string[] lines)
    {
        foreach (string line in lines) Player.Do(line);
    }

    protected static string LabelText(VisualElement e, string start) =>
        e is Label label && label.text.StartsWith(start) ? label.text
            : e.Children().Select(child => LabelText(child, start)).FirstOrDefault(text => text != null);

    public void Dispose()
    {
        Player.Quit();
        Directory.Delete(DataPath, true);
    }
}
