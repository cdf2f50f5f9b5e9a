/*
 * Base for the battle tests. The constructor sends Console output into Log, where Debug writes,
 * and Dispose puts the old writer back. Start resets the time scale and random seed, registers and
 * loads the battle scene, then calls Commands.RunUntilIdle; Play executes the named commands one
 * by one. Parallel test runs are off because Console and the engine's static state are shared.
 */
using System;
using System.IO;
using System.Linq;
using Dorrilix.Core.Managers;
using Dorrilix.IngameElements.Units;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the example's battle scene and plays commands as the example does, capturing the log.
/// </summary>
public abstract class Battle : IDisposable
{
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter Log = new StringWriter();

    protected Battle()
    {
        Console.SetOut(Log);
    }

    protected void Start(bool aiPlayer = false, bool isometric = false)
    {
        Time.timeScale = 1;
        UnityEngine.Random.InitState(1);
        BattleScene.Register(aiPlayer, isometric);
        SceneManager.LoadScene(BattleScene.SceneName);
        Commands.RunUntilIdle();
    }

    protected void Play(params string[] commands)
    {
        foreach (string command in commands) Commands.Execute(command);
    }

    protected string[] LogLines { get { return Log.ToString().Split(Environment.NewLine); } }

    protected static GameManager Game { get { return GameManager.Instance; } }
    protected static BasicUnit Active { get { return Game.ActiveUnit; } }
    protected static Point CursorAt { get { return HudManager.Instance.CursorController.CursorPosition; } }

    protected static BasicUnit Unit(string name)
    {
        return GameObject.Find(name).GetComponent<BasicUnit>();
    }

    /// <summary>
    /// Moves the cursor from where it is to the tile with single-step actions.
    /// </summary>
    protected void CursorTo(int x, int y)
    {
        // Steps along x first, then y; the 40-step cap ends the loop when the cursor can't reach
        // the tile, as at the level's edge.
        for (int step = 0; step < 40 && (CursorAt.x != x || CursorAt.y != y); step++)
        {
            Play(CursorAt.x < x ? "MoveRight" : CursorAt.x > x ? "MoveLeft" : CursorAt.y < y ? "MoveUp" : "MoveDown");
        }
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }
}
