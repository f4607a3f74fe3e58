/*
 * Builds one chat line entirely in code. CreateMessage makes a new GameObject under the given
 * parent, attaches a Message and a white Text showing the given text, and returns that Message.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Chatsystem
{
    /// <summary>
    /// One line of the chat, made in code under the chat's content.
    /// </summary>
    public class Message : MonoBehaviour
    {
        public enum MESSAGE_TYPE
        {
            DEFAULT
        }

        private Text textField;

        public static Message CreateMessage(string text, MESSAGE_TYPE type, Transform parent)
        {
            GameObject messageObject = new GameObject("Message");
            messageObject.transform.SetParent(parent);

            Message message = messageObject.AddComponent<Message>();
            message.textField = messageObject.AddComponent<Text>();
            message.textField.text = text;
            message.textField.color = Color.white;

            return message;
        }

        public void DestroyMessage()
        {
            // Destroys the whole GameObject, not just this component, so the Text goes with it.
            Destroy(gameObject);
        }
    }
}
