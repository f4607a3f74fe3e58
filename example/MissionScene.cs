/// <summary>
/// Scene 3, the mission: the world (board, units, managers) and the HUD.
/// </summary>
public static class MissionScene
{
    public static void Build()
    {
        MissionWorld.Build();
        MissionHud.Build();
    }

    public static void RegisterResources()
    {
        MissionWorld.RegisterResources();
    }
}
