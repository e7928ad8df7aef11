// The player: loads a scene from the scene table (Intro unless --scene NAME), runs frames on virtual time for
// --seconds N of game time or until Application.Quit, and prints the log as it goes.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string scene = "Intro";
        float seconds = 60f;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--scene") scene = args[++i];
            else if (args[i] == "--seconds") seconds = float.Parse(args[++i], CultureInfo.InvariantCulture);
        }
        Engine.EchoLog = true;
        Engine.FrameSleepMilliseconds = 2;
        Engine.Reset(Path.Combine(Path.GetTempPath(), "player-data"));
        SceneTable.Register();
        Engine.LoadScene(scene);
        Engine.RunSeconds(seconds);
        Console.WriteLine(Engine.QuitRequested ? "Application.Quit" : "Ended after " + seconds + " s of game time in scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        return 0;
    }
}
