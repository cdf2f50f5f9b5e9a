using System;
using System.Globalization;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays one typed command: an action pressed, an axis held or the pointer moved for one frame,
/// a button clicked, or game time waited; then frames run until nothing is pending.
/// </summary>
public static class Commands
{
    /// <summary>
    /// At most this many frames after a command, so that a paused game still answers.
    /// </summary>
    public const int MaxFrames = 30 * 60;

    static readonly string[] actions = { "Accept", "Cancel", "Attack", "Defend", "EndTurn", "TogglePause", "GetTileInfo",
        "OpenMenu", "ToggleShowActionOrder", "MoveLeft", "MoveRight", "MoveUp", "MoveDown" };
    static readonly string[] axes = { "MoveHorizontal", "MoveVertical", "MoveCameraHorizontal", "MoveCameraVertical" };

    public static void Execute(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        string argument = words.Length > 1 ? words[1] : "";

        if (actions.Contains(words[0]))
        {
            ReInput.PressButton(words[0]);
        }
        else if (axes.Contains(words[0]))
        {
            ReInput.SetAxis(words[0], Number(argument));
        }
        else if (words[0] == "mouse")
        {
            string[] position = argument.Split(' ');
            Input.MovePointer(Number(position[0]), Number(position[1]));
        }
        else if (words[0] == "click")
        {
            Click(argument);
        }
        else if (words[0] == "wait")
        {
            for (float waited = 0; waited < Number(argument); waited += Engine.FrameStep) Engine.RunFrame();
        }
        else
        {
            Console.WriteLine("Unknown command: " + line);
            return;
        }
        RunUntilIdle();
    }

    public static void RunUntilIdle()
    {
        int frames = 0;
        do
        {
            Engine.RunFrame();
        } while (Engine.IsBusy && ++frames < MaxFrames);
    }

    static void Click(string name)
    {
        Button button = UnityEngine.Object.FindObjectsOfType(typeof(Button)).Cast<Button>()
            .FirstOrDefault(b => b.interactable && (b.name == name || Label(b) == name));
        if (button == null)
        {
            Console.WriteLine("No active button " + name);
            return;
        }
        button.onClick.Invoke();
    }

    static string Label(Button button)
    {
        return button.transform.childCount > 0 ? button.transform.GetChild(0).GetComponent<Text>()?.text : null;
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }
}
