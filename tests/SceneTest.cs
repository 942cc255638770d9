using System;
using System.IO;
using UnityEngine;
using Xunit;

// The tests share the scene and Cube's statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds boards as the example does, plays its commands, and reads what the game writes to the
/// log.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected SceneTest()
    {
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }

    /// <summary>The level's rows are apart by slashes.</summary>
    protected static Game Play(string level, params string[] commands)
    {
        Game game = Game.Build(level.Split('/'));
        foreach (string command in commands) {
            game.Command(command);
        }
        return game;
    }

    protected static string Board(Game game)
    {
        return game.Board().Replace("\n", "/");
    }

    protected static void Frames(float seconds)
    {
        for (float end = Time.time + seconds; Time.time < end;) {
            Host.Frame();
        }
    }
}
