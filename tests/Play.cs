using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game as `dotnet run --project example` does and drives it with the start program's
/// commands; the log (Debug.Log, audio lines, `screen` and `world`) is kept in Log.
/// </summary>
public static class Play
{
    public static StringWriter Log;

    public static void Start(string saveFolder = null)
    {
        Engine.Reset();
        Log = new StringWriter();
        Engine.Out = Log;
        Application.persistentDataPath = saveFolder ?? Directory.CreateTempSubdirectory("game").FullName;
        Program.Setup();
        SceneManager.LoadScene(0);
    }

    public static void Run(string commands)
    {
        foreach (string line in commands.Split('\n'))
            Engine.Execute(line.Trim());
    }

    /// <summary>
    /// Skips the intro, hosts a solo game, picks the four heroes, makes the lobby choices given and
    /// readies: the mission runs and its briefing has ended.
    /// </summary>
    public static void ToMission(string choices = "")
    {
        Start();
        Run(@"hold Cancel 3.1
            wait 3.2
            ui Play
            ui Multiplayer
            set PlayerName Alice
            set RoomName squad
            ui Host
            wait 1
            ui Tyrone
            ui Gideon
            ui Lilith
            ui Nathan
            " + choices + @"
            ui Ready
            wait 4");
    }

    /// <summary>
    /// The output of one `screen` or `world` command.
    /// </summary>
    public static string Show(string command)
    {
        int from = Log.GetStringBuilder().Length;
        Engine.Execute(command);
        return Log.ToString().Substring(from);
    }

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    public static Tile At(int x, int y, int level = 0) => Board.GetTileAtCoordinate(x, y, level);

    public static Unit Hero(UNIT_TYPE type) => UnitManager.instance.GetUnitOfType(type);
}
