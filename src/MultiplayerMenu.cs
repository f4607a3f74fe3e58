using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using Photon.Realtime;

/// <summary>
/// The main menu's multiplayer window: Host creates and Join joins the named room under the typed
/// player name, then the hub loads.
/// </summary>
public class MultiplayerMenu : MonoBehaviourPunCallbacks
{
    [SerializeField]
    private InputField playerNameInput;
    [SerializeField]
    private InputField roomNameInput;
    [SerializeField]
    private byte maxPlayersPerRoom = 2;

    private bool isHosting;
    private bool wantsRoom;

    public void Host()
    {
        Connect(true);
    }

    public void Join()
    {
        Connect(false);
    }

    private void Connect(bool host)
    {
        if (string.IsNullOrWhiteSpace(playerNameInput.text) || string.IsNullOrWhiteSpace(roomNameInput.text))
        {
            Debug.LogWarning("Player name and room name are needed to connect");
            return;
        }
        isHosting = host;
        PhotonNetwork.NickName = playerNameInput.text;
        // The master client's LoadLevel takes the other player along into the mission.
        PhotonNetwork.AutomaticallySyncScene = true;
        if (PhotonNetwork.IsConnected)
        {
            EnterRoom();
        }
        else
        {
            wantsRoom = true;
            PhotonNetwork.ConnectUsingSettings();
        }
    }

    private void EnterRoom()
    {
        if (isHosting)
        {
            PhotonNetwork.CreateRoom(roomNameInput.text, new RoomOptions { MaxPlayers = maxPlayersPerRoom });
        }
        else
        {
            PhotonNetwork.JoinRoom(roomNameInput.text);
        }
    }

    public override void OnConnectedToMaster()
    {
        // Only a connect started by Host or Join goes on into a room.
        if (wantsRoom)
        {
            wantsRoom = false;
            EnterRoom();
        }
    }

    public override void OnJoinedRoom()
    {
        PhotonNetwork.LoadLevel("Hub");
    }
}
