/// <summary>
/// Serializable record of a player's preference number, name and user ID.
/// </summary>
[System.Serializable]
public class PlayerProfile
{
    public int playerPrefNumber;
    public string playerName;
    public string userID;
}
