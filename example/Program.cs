using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does what Unity does with the battle scene: loads it, then plays it from standard input, one
/// command a line, printing everything the game logs.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        bool quit = false;
        Application.quitting += () => quit = true;
        BattleScene.Register(args.Contains("--ai"), args.Contains("--isometric"));
        SceneManager.LoadScene(BattleScene.SceneName);
        Commands.RunUntilIdle();

        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Commands.Execute(line);
        }
    }
}
