using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;

/// <summary>
/// Mission singleton: brings the networked players into the match, starts it when all are ready,
/// and holds the lobby's choices, the palette and the battle state.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    /// <summary>
    /// Set by the lobby before the mission loads.
    /// </summary>
    private static int difficulty;
    public static bool CoopMovement;

    [SerializeField] private GameColors gameColors;
    public GameColors GameColors { get { return gameColors; } }

    [HideInInspector]
    public bool battleState;

    private List<IngamePlayer> readyPlayers = new List<IngamePlayer>();

    public static int PlayerCount
    {
        get { return PhotonNetwork.CurrentRoom.PlayerCount; }
    }

    public static int GetDifficulty()
    {
        return difficulty;
    }

    public static void SetDifficulty(int value)
    {
        difficulty = value;
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // The networked players come from the hub; their hub part steps aside for the match part.
        foreach (GameObject networkPlayer in GameObject.FindGameObjectsWithTag("NetworkPlayer"))
        {
            networkPlayer.GetComponent<HubPlayer>().enabled = false;
            networkPlayer.GetComponent<IngamePlayer>().enabled = true;
        }
    }

    /// <summary>
    /// Each player checks in once; when all are in, the HUD is set up and the first turn starts.
    /// </summary>
    public void SetReady(IngamePlayer player)
    {
        if (readyPlayers.Contains(player))
        {
            return;
        }
        readyPlayers.Add(player);
        if (readyPlayers.Count < PlayerCount)
        {
            return;
        }

        IngameHUD.instance.Setup(PlayerCount);
        AudioManager.instance.PlayMusic(MUSIC_CUE.EXPLORE);
        GetLocalPlayerInstance().OnStartTurn();
    }

    /// <summary>
    /// Shows the lose screen once every squad unit is down.
    /// </summary>
    public void CheckDefeat()
    {
        foreach (Unit unit in UnitManager.instance.GetAllPlayerUnits())
        {
            if (unit.GetResolve()[0] > 0)
            {
                return;
            }
        }
        IngameHUD.instance.ShowEndScreen(false);
    }

    public static IngamePlayer GetLocalPlayerInstance()
    {
        foreach (IngamePlayer player in FindObjectsOfType<IngamePlayer>())
        {
            if (player.photonView.IsMine)
            {
                return player;
            }
        }
        return null;
    }

    public static IngamePlayer GetPlayerInstance(int playerNumber)
    {
        foreach (IngamePlayer player in FindObjectsOfType<IngamePlayer>())
        {
            if (player.playerNumber == playerNumber)
            {
                return player;
            }
        }
        return null;
    }

    public static bool isLocalPlayer(int playerNumber)
    {
        IngamePlayer localPlayer = GetLocalPlayerInstance();
        return localPlayer != null && localPlayer.playerNumber == playerNumber;
    }
}
