/*
 * Keeps one player's lobby state in step across Photon clients: its ready flag, its name, its
 * character picks and the shared mission, difficulty and movement settings. Awake turns this
 * component off when the IngamePlayer on the same object is already enabled, finds the two UI
 * slots by tag, and lets the owning client broadcast its name. Each RPC handler updates HubManager
 * and the slot UI. Character picks are mirrored into the IngamePlayer component, and the master
 * client can veto a pick by broadcasting a removal.
 */
using UnityEngine;
using Photon.Pun;

public class HubPlayer : BasePlayer
{
    public bool isReady;

    private GameObject UIPlayer1;
    private GameObject UIPlayer2;
    
    public override void Awake()
    {
        base.Awake();
        if (this.GetComponent<IngamePlayer>().enabled)
        {
            this.enabled = false;
        }
        UIPlayer1 = GameObject.FindGameObjectWithTag("HubPlayer1");
        UIPlayer2 = GameObject.FindGameObjectWithTag("HubPlayer2");
        // The RPC is buffered, so clients that join later also see this name in their slot.
        if(photonView.IsMine)
            photonView.RPC("RpcSetPlayerName", RpcTarget.AllBufferedViaServer, playerNumber, playerName);       
    }


    public override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        base.OnPhotonSerializeView(stream, info);
        // isReady follows the base fields in the stream, so the read branch must take it at the
        // same position.
        if (stream.IsWriting)
        {
            stream.SendNext(isReady);
        }
        else
        {
            isReady = (bool)stream.ReceiveNext();
        }
    }

    [PunRPC]
    private void RpcSetPlayerReady(int playerNr)
    {
        // Toggles readiness. isReady flips only on the instance whose playerNumber matches, but
        // the slot colour changes either way. When readying, player 1 maps to slot 1 and any other
        // number to slot 2; when unreadying, only numbers 1 and 2 change a slot.
        if(!isReady)
        {
            if(playerNr == playerNumber)
                isReady = true;
            if (playerNr == 1)
                UIPlayer1.GetComponentInChildren<UnityEngine.UI.Image>().color = new Color(0.32707372f, 0.9245283f, 0.4534873f, 1);
            else
                UIPlayer2.GetComponentInChildren<UnityEngine.UI.Image>().color = new Color(0.32707372f, 0.9245283f, 0.4534873f, 1);
        }
        else
        {
            if (playerNr == playerNumber)
                isReady = false;
            if (playerNr == 1)
                UIPlayer1.GetComponentInChildren<UnityEngine.UI.Image>().color = new Color(0.9450981f, 0.8117648f, 0.3372549f, 1);
            if (playerNr == 2)
                UIPlayer2.GetComponentInChildren<UnityEngine.UI.Image>().color = new Color(0.9450981f, 0.8117648f, 0.3372549f, 1);
        }

        // HubManager gets the new state and pick count before it decides whether the match can
        // start.
        HubManager.Instance.SetPlayerState(this, isReady, Characters.Count);
        HubManager.Instance.CheckToStart();
    }

    [PunRPC]
    private void RpcSetPlayerName(int playerNr, string name)
    {
        Debug.Log("player number: " + playerNr + " has the name: " + name);
        if (playerNr == 1)
        {
            UIPlayer1.GetComponentInChildren<UnityEngine.UI.Text>().text = name;
        }
        else
        {
            // Slot 2's children are activated first because GetComponentInChildren skips inactive
            // objects, so the Text would not be found otherwise.
            foreach (Transform t in UIPlayer2.transform)
            {
                t.gameObject.SetActive(true);
            }

            UIPlayer2.GetComponentInChildren<UnityEngine.UI.Text>().text = name;
        }
    }

    [PunRPC]
    private void RpcSetMission (int option)
    {
        HubManager.Instance.SetMission(option);
    }

    [PunRPC]
    private void RpcSetDifficulty(int difficulty)
    {
        HubManager.Instance.SetDifficulty(difficulty);
    }

    [PunRPC]
    private void RpcSetMovement(bool move)
    {
        HubManager.Instance.SetMovement(move);
    }

    [PunRPC]
    private void RpcAddCharacter(int type)
    {
        // Only the master client validates. If HubManager refuses or CanPickCharacter fails, it
        // broadcasts a buffered removal and skips the pick. Other clients apply the pick at once
        // and rely on that removal to undo it.
        if (PhotonNetwork.IsMasterClient)
        {
            if (!HubManager.Instance.RequestCharacter(type, playerNumber) || !CanPickCharacter((UNIT_TYPE)type))
            {
                photonView.RPC("RpcRemoveCharacter", RpcTarget.AllBuffered, type);
                return;
            }
        }
        
        HubManager.Instance.SetFeedbackForPick(type, playerNumber);
        PickCharacter((UNIT_TYPE)type);
        this.GetComponent<IngamePlayer>().PickCharacter((UNIT_TYPE)type);
        HubManager.Instance.SetPlayerState(this, isReady, Characters.Count);
    }

    [PunRPC]
    private void RpcRemoveCharacter(int type)
    {
        HubManager.Instance.RemoveFeedbackForPick(type, playerNumber);
        RemoveCharacter((UNIT_TYPE)type);
        this.GetComponent<IngamePlayer>().RemoveCharacter((UNIT_TYPE)type);
        HubManager.Instance.SetPlayerState(this, isReady, Characters.Count);
    }
}
