/*
 * Each Game rebuilds the scene, runs one engine frame and captures console output in its own
 * writer; Run feeds commands to Commands.Run and returns only what they printed, while Aim, Login
 * and Register wrap command sequences.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh scene driven by the start's own commands, with what it prints.</summary>
public sealed class Game
{
    readonly StringWriter output = new StringWriter();

    public Game()
    {
        // Invariant culture keeps decimal points in printed numbers, such as the "(1.00, 1.00)"
        // that the tests match.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // The console is process-wide, so a new Game takes over output from any earlier one; the
        // assembly attribute above keeps tests from running in parallel.
        Console.SetOut(output);
        Scene.Build();
        Engine.Frame();
    }

    public string Run(params string[] commands)
    {
        // Marks where this call's output begins, so earlier text is left out of the result.
        int start = output.GetStringBuilder().Length;
        foreach (string command in commands)
        {
            Commands.Run(command);
        }
        return output.ToString().Substring(start);
    }

    public string Show() => Run("show");

    /// <summary>Moves the pointer onto a point of the world.</summary>
    public void Aim(Vector2 world)
    {
        // Goes through the main camera because the mouse command takes screen coordinates.
        Vector3 screen = Camera.main.WorldToScreenPoint(world);
        Run($"mouse {screen.x} {screen.y}");
    }

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    public static T[] All<T>() => Engine.Live<T>().ToArray();

    public void Login(string name, string password) => Run("click Client", "click Login", $"type lUsername {name}", $"type lPassword {password}", "click ConnectToServer", "wait 1");

    public void Register(string name, string password) => Run("click Client", "click Register", $"type rUsername {name}", $"type rPassword {password}", "click RegisterAccount", "wait 1");
}
