/*
 * One line of the chat window: the sender's name and the message.
 */
using TMPro;
using UnityEngine;

public class ChatMessageHandler : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;

    public void SetMessage(Chat.ChatMessage message)
    {
        text.SetText($"{message.senderName}: {message.message}");
    }
}
