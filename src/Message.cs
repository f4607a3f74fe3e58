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
            DEFAULT,
            WARNING,
            DEBUG
        }

        private Text textField;

        public static Message CreateMessage(string text, MESSAGE_TYPE type, Transform parent)
        {
            GameObject messageObject = new GameObject("Message");
            messageObject.transform.SetParent(parent);

            Message message = messageObject.AddComponent<Message>();
            message.textField = messageObject.AddComponent<Text>();
            message.textField.text = text;

            switch (type)
            {
                case MESSAGE_TYPE.WARNING:
                    message.textField.color = Color.yellow;
                    break;
                case MESSAGE_TYPE.DEBUG:
                    message.textField.color = Color.gray;
                    break;
                default:
                    message.textField.color = Color.white;
                    break;
            }

            return message;
        }

        public void DestroyMessage()
        {
            Destroy(gameObject);
        }
    }
}
