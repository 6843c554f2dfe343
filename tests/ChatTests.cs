/*
 * Drives the chat through typed commands: messages show newest first, four rows at a time, with
 * the sender's name; the scroll buttons move that window, an account chats under its name, and
 * only the newest hundred messages are kept.
 */
using System.Linq;
using Xunit;

public class ChatTests
{
    /// <summary>
    /// Row paths are this prefix plus a row index, so ChatMessage0 is the top row.
    /// </summary>
    const string Lines = "PlayerCanvas/Container/ChatWindow/Messages/ChatMessage";

    [Fact]
    public void MessagesShowTheSenderNewestFirstFourAtATimeAndScroll()
    {
        Game game = new Game();
        game.Run("click Host", "wait 0.5");
        for (int i = 1; i <= 6; i++)
        {
            game.Run($"type chat message {i}", "key Return");
        }
        string screen = game.Show();
        Assert.Contains(Lines + "0/Text: Host: message 6", screen);
        Assert.Contains(Lines + "3/Text: Host: message 3", screen);
        // With six messages and four rows, rows 0 to 3 hold messages 6, 5, 4 and 3, so message 2
        // is off screen.
        Assert.DoesNotContain("message 2", screen);
        Assert.Contains("ChatWindow/chat: input \"\" (typing)", screen);

        screen = game.Run("click ScrollChatUp", "show");
        Assert.Contains(Lines + "0/Text: Host: message 5", screen);
        Assert.Contains(Lines + "3/Text: Host: message 2", screen);
        // One step up and then two down end with message 6 in row 0 again, the same view as before
        // any scrolling.
        screen = game.Run("click ScrollChatDown", "click ScrollChatDown", "show");
        Assert.Contains(Lines + "0/Text: Host: message 6", screen);
    }

    [Fact]
    public void APlayerLoggedInOnAServerChatsUnderTheAccountName()
    {
        Game game = new Game();
        string name = LoginTests.NewName();
        game.Run("click Server");
        game.Register(name, "secret");
        game.Login(name, "secret");
        string screen = game.Run("type chat hi there", "key Return", "wait 0.1", "show");
        Assert.Contains($"ChatWindow/Messages/ChatMessage/Text: {name}: hi there", screen);
    }

    [Fact]
    public void TheChatKeepsTheNewestHundredMessages()
    {
        Game game = new Game();
        game.Run("click Host", "wait 0.5");
        Chat chat = Game.Find<Chat>();
        // There are 101 sends against a cap of 100, so message 1 drops out; the list is newest
        // first, so it runs from message 101 to message 2.
        for (int i = 1; i <= 101; i++)
        {
            chat.SendMessage("message " + i);
        }
        game.Run("wait 0.1");
        Assert.Equal(100, chat.messages.Count);
        Assert.Equal(new[] { "message 101", "message 2" }, new[] { chat.messages.First().message, chat.messages.Last().message });
        Assert.Equal("Host", chat.messages[0].senderName);
    }
}
