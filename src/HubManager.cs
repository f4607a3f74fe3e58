using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

/// <summary>
/// The lobby: creates the local networked player, sends the lobby controls through it, shows the
/// picks and player states, passes on the mission choices and starts the mission once everyone is ready.
/// </summary>
public class HubManager : MonoBehaviour
{
    public static HubManager Instance;

    [SerializeField]
    private string playerPrefab = "NetworkPlayer";
    /// <summary>
    /// One lobby unit per hero, in UNIT_TYPE order (Tyrone, Gideon, Lilith, Nathan).
    /// </summary>
    [SerializeField]
    private HubUnit[] hubUnits;
    /// <summary>
    /// Build index of the first mission; mission option n loads the scene after it by n.
    /// </summary>
    [SerializeField]
    private int firstMissionScene = 3;

    private int mission;
    private HubPlayer localPlayer;
    private GameObject UIPlayer1;
    private GameObject UIPlayer2;
    /// <summary>
    /// The number of the player holding each hero, 0 while free.
    /// </summary>
    private int[] pickedBy = new int[4];

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        UIPlayer1 = GameObject.FindGameObjectWithTag("HubPlayer1");
        UIPlayer2 = GameObject.FindGameObjectWithTag("HubPlayer2");
        // The lobby's controls open at the first difficulty with co-op movement off, so the choices start there.
        GameManager.SetDifficulty(0);
        GameManager.CoopMovement = false;
    }

    private void Start()
    {
        localPlayer = PhotonNetwork.Instantiate(playerPrefab, Vector3.zero, Quaternion.identity).GetComponent<HubPlayer>();
    }

    #region Lobby Controls
    public void PickCharacter(int type)
    {
        localPlayer.photonView.RPC("RpcAddCharacter", RpcTarget.AllBufferedViaServer, type);
    }

    public void ToggleReady()
    {
        localPlayer.photonView.RPC("RpcSetPlayerReady", RpcTarget.AllBufferedViaServer, localPlayer.playerNumber);
    }

    public void ChooseMission(int option)
    {
        localPlayer.photonView.RPC("RpcSetMission", RpcTarget.AllBufferedViaServer, option);
    }

    public void ChooseDifficulty(int difficulty)
    {
        localPlayer.photonView.RPC("RpcSetDifficulty", RpcTarget.AllBufferedViaServer, difficulty);
    }

    public void ChooseMovement(bool coop)
    {
        localPlayer.photonView.RPC("RpcSetMovement", RpcTarget.AllBufferedViaServer, coop);
    }
    #endregion

    /// <summary>
    /// Refuses a hero someone already holds, the asking player included.
    /// </summary>
    public bool RequestCharacter(int type, int player)
    {
        return pickedBy[type] == 0;
    }

    public void SetFeedbackForPick(int type, int player)
    {
        if (pickedBy[type] != 0)
        {
            return;
        }
        pickedBy[type] = player;
        hubUnits[type].SelectUnit(true);
        hubUnits[type].PlayVocal();
    }

    /// <summary>
    /// Only the holder's remove deselects the hero; a refused pick of another player's hero leaves it.
    /// </summary>
    public void RemoveFeedbackForPick(int type, int player)
    {
        if (pickedBy[type] != player)
        {
            return;
        }
        pickedBy[type] = 0;
        hubUnits[type].SelectUnit(false);
    }

    public void SetPlayerState(HubPlayer player, bool ready, int characterCount)
    {
        GameObject slot = player.playerNumber == 1 ? UIPlayer1 : UIPlayer2;
        Text text = slot.GetComponentInChildren<Text>();
        if (text)
        {
            text.text = player.playerName + " | heroes: " + characterCount + (ready ? " | ready" : "");
        }
    }

    public void SetMission(int option)
    {
        mission = option;
    }

    public void SetDifficulty(int difficulty)
    {
        GameManager.SetDifficulty(difficulty);
    }

    public void SetMovement(bool move)
    {
        GameManager.CoopMovement = move;
    }

    public void CheckToStart()
    {
        if (!PhotonNetwork.IsMasterClient)
        {
            return;
        }
        GameObject[] players = GameObject.FindGameObjectsWithTag("NetworkPlayer");
        if (players.Length < PhotonNetwork.CurrentRoom.PlayerCount)
        {
            return;
        }
        foreach (GameObject p in players)
        {
            HubPlayer hubPlayer = p.GetComponent<HubPlayer>();
            if (!hubPlayer.isReady)
            {
                return;
            }
            // With two players each spawns its first two picks, so both need two.
            if (players.Length > 1 && hubPlayer.Characters.Count < 2)
            {
                return;
            }
        }
        PhotonNetwork.LoadLevel(firstMissionScene + mission);
    }
}
