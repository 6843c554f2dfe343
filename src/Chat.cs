/*
 * Relays chat text through the server with Mirror. A sender builds a ChatMessage and either sends
 * it to the server or, when it is the server, broadcasts it directly. The server handler
 * overwrites the sender name and ID from the connection, then sends the message to all clients.
 * Each client handler records unseen sender IDs in the name table, puts the message at the front
 * of a capped list and raises OnMessageReceived. Both handlers are registered in Start.
 */
using Mirror;
using System.Collections.Generic;
using UnityEngine;

public class Chat : MonoBehaviour
{
    [System.Serializable]
    public class ChatMessage : MessageBase
    {
        public string message;
        public int senderID;
        public string senderName;
    }

    public delegate void OnMessageReceivedEvent(ChatMessage m);

    public Dictionary<int, string> nameTranslationTable = new Dictionary<int, string>() { { 0, "Server" } };
    public List<ChatMessage> messages = new List<ChatMessage>();
    private int maxMessagesLogged = 100;

    public event OnMessageReceivedEvent OnMessageReceived;

    private void Start()
    {
        NetworkClient.RegisterHandler<ChatMessage>(OnChatMessageClient);
        NetworkServer.RegisterHandler<ChatMessage>(OnChatMessageServer);
    }

    private void OnChatMessageClient(NetworkConnection conn, ChatMessage message)
    {
        if (!nameTranslationTable.ContainsKey(message.senderID))
        {
            nameTranslationTable.Add(message.senderID, message.senderName);
        }
        messages.Insert(0, message);
        if (messages.Count > maxMessagesLogged)
        {
            // Newest messages sit at index 0, so when the 101st arrives, index 100 holds the
            // oldest message and it is dropped.
            messages.RemoveAt(maxMessagesLogged);
        }
        OnMessageReceived?.Invoke(message);
    }

    private void OnChatMessageServer(NetworkConnection conn, ChatMessage message)
    {
        // Whatever name and ID the client put in the message are discarded in favour of the
        // connection's.
        message.senderName = (string)conn.authenticationData;
        message.senderID = conn.connectionId;
        NetworkServer.SendToAll(message);
    }

    public void SendMessage(string message)
    {
        if (message.Length == 0)
        {
            return;
        }

        ChatMessage msg = new ChatMessage()
        {
            message = message,
        };

        if (NetworkServer.active)
        {
            if (!NetworkClient.active)
            {
                msg.senderID = 0;
                msg.senderName = "SYSTEM";
            }
            else
            {
                msg.senderID = NetworkServer.localConnection.connectionId;
                msg.senderName = (string)NetworkServer.localConnection.authenticationData;
            }
            NetworkServer.SendToAll(msg);
            return;
        }

        NetworkClient.Send(msg);
    }
}
