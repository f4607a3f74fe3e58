/*
 * Keeps a networked chat log. SendTextToChat prefixes the local player's name and sends an RPC to
 * every client, and each client appends a Message under content, dropping the oldest once
 * maxMessages is reached. The log panel hides itself secondsUntilHide after the local player last
 * posted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Photon.Pun;
using UnityEngine.UI;
using Chatsystem;

public class Chat : MonoBehaviourPunCallbacks
{
    public static Chat instance;

    [SerializeField]
    private Queue<Message> messageQueue = new Queue<Message>();
    [SerializeField]
    private int maxMessages = 100;

    [SerializeField]
    float secondsUntilHide = 15f;
    bool active = true;
    float timer;

    [SerializeField]
    private GameObject content;
    [SerializeField]
    private GameObject inputfield;

    private Animator animator;

    public void Awake()
    {
        // The first instance stays; later instances do not replace it.
        if (!instance)
        {
            instance = this;
        }

        timer = secondsUntilHide;

        animator = GetComponentInChildren<Animator>();
    }

    private void Update()
    {
        if (!active)
        {
            return;
        }

        // Counts down until the chat hides; a new message shows it and starts the count again.
        timer -= Time.deltaTime;

        // Once the chat is hidden, counting stops until ShowChat restarts it.
        if (timer < 0)
        {
            HideChat();
            active = false;
        }
    }

    public void SendTextToChat(string text)
    {
        // Blank or whitespace-only text is dropped before any network call.
        if (text == null || text.Trim() == "")
        {
            return;
        }

        string name = "empty";

        foreach (GameObject p in GameObject.FindGameObjectsWithTag("NetworkPlayer"))
        {
            // The player whose photonView is local supplies the name prefix.
            if (p != null && p.GetComponent<BasePlayer>().photonView.IsMine)
            {
                name = p.GetComponent<BasePlayer>().playerName + ": " + text;
            }
        }

        inputfield.GetComponent<InputField>().text = "";
        ShowChat();

        // RpcTarget.All includes the sender, so the sender's own log also gets the message through
        // this RPC. Only the sender's panel is reshown.
        photonView.RPC("RpcSendMessageToAll", RpcTarget.All, name);
    }

    [PunRPC]
    void RpcSendMessageToAll(string text)
    {
        // At the cap, the oldest message is destroyed before the new one is enqueued. With
        // maxMessages 100, the 101st message evicts the first.
        if (messageQueue.Count >= maxMessages)
        {
            messageQueue.Dequeue().DestroyMessage();
        }
        messageQueue.Enqueue(Message.CreateMessage(text, Message.MESSAGE_TYPE.DEFAULT, content.transform));
    }

    [PunRPC]
    void RpcSendWarningToAll(string text)
    {
        if (messageQueue.Count >= maxMessages)
        {
            messageQueue.Dequeue().DestroyMessage();
        }
        messageQueue.Enqueue(Message.CreateMessage(text, Message.MESSAGE_TYPE.DEFAULT, content.transform));
    }

    [PunRPC]
    void RpcSendDebugToAll(string text)
    {
        if (messageQueue.Count >= maxMessages)
        {
            messageQueue.Dequeue().DestroyMessage();
        }
        messageQueue.Enqueue(Message.CreateMessage(text, Message.MESSAGE_TYPE.DEFAULT, content.transform));
    }

    private void ShowChat()
    {
        content.SetActive(true);
        timer = secondsUntilHide;
        active = true;
    }

    private void HideChat()
    {
        content.SetActive(false);
    }
}
