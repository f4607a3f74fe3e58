using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: registers what the engine's scene and prefab files would hold, loads the first
/// scene and runs the commands read from standard input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Setup();
        SceneManager.LoadScene(0);
        Engine.RunCommands(Console.In);
    }

    /// <summary>
    /// Registers the scenes in build order and the Resources assets (the tests call it too).
    /// </summary>
    public static void Setup()
    {
        Engine.RegisterScene("Intro", MenuScenes.BuildIntro);
        Engine.RegisterScene("Mainmenu", MenuScenes.BuildMainmenu);
        Engine.RegisterScene("Hub", HubScene.Build);
        Engine.RegisterScene("Mission", MissionScene.Build);
        MenuScenes.RegisterResources();
        HubScene.RegisterResources();
        MissionScene.RegisterResources();
    }
}
