using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The chat through the program as the start joins it: the HUD's chat button, the tabs, sending, another player's messages.
    public class ChatTests : ClanRun
    {
        static string[] Shown(ChatType tab)
        {
            // ChatType counts from 1 while MessagesParent counts from 0, so General is at index 0.
            return ChatController.Instance.MessagesParent[(int)tab - 1].GetComponentsInChildren<MessageContainer>().Select(m => m.MessageTxt.text).ToArray();
        }

        static void Send(string text)
        {
            ChatController.Instance.inputField.text = text;
            // The text is sent from the input field, as the send button would send it. The wait
            // lets the server's answer arrive.
            ChatController.Instance.SendChatMessage(ChatController.Instance.inputField.text);
            Wait();
        }

        static string[] Messages(JsonNode answer)
        {
            return answer["messages"].AsArray().Select(m => (string)m["message"]).ToArray();
        }

        [Fact]
        public void MessagesGoToEachTabAndComeFromOtherPlayers()
        {
            StartGame();
            OtherPlayer other = ClanLeader("Chat Clan", 1);

            // The chat opens on the global tab; another player's message shows while it is open.
            ChatWindow.Instance.OpenWindow();
            other.Send("chat_global_send", "message", "Hello all");
            Assert.True(PlayerLoop.RunUntil(() => Shown(ChatType.General).Contains("Hello all"), 10f));

            // The player's message: in the list, the input cleared, seen by the other player; a blank one is not sent.
            Send("Hello Chatty");
            Assert.Contains("Hello Chatty", Shown(ChatType.General));
            Assert.Equal(string.Empty, ChatController.Instance.inputField.text);
            Assert.Contains("Hello Chatty", Messages(other.Send("chat_global_get")));
            Send("   ");
            // Only "Hello all" and "Hello Chatty": the blank message added nothing.
            Assert.Equal(2, Messages(other.Send("chat_global_get")).Length);

            // The country tab.
            other.Send("chat_locale_send", "locale", "EN", "message", "Hi country");
            ChatController.Instance.SwitchToCountryChat();
            Assert.True(PlayerLoop.RunUntil(() => Shown(ChatType.Locale).Contains("Hi country"), 10f));
            Send("Hello country");
            Assert.Contains("Hello country", Messages(other.Send("chat_locale_get", "locale", "EN")));
            // A country message must stay out of the global tab.
            Assert.DoesNotContain("Hello country", Shown(ChatType.General));

            // The clan tab, once in the other player's clan.
            ChatController.Instance.SwitchToGlobalChat();
            MessageContainer hello = ChatController.Instance.MessagesParent[0].GetComponentsInChildren<MessageContainer>().First(m => m.MessageTxt.text == "Hello all");
            hello.ButtonPress();
            ChatWindow.Instance.PlayerPropertiesObj.ClanProfile();
            // The null check comes first because the clan window may not exist yet. The result is
            // not asserted; Join below shows whether it opened.
            PlayerLoop.RunUntil(() => ClanWindow.Instance != null && ClanWindow.Instance.ClanName.text == "Chat Clan", 10f);
            ClanWindow.Instance.Join();
            Assert.True(PlayerLoop.RunUntil(() => ClanController.Instance.ClanID > 0, 10f));
            other.Send("chat_clan_send", "message", "Welcome");
            ChatWindow.Instance.OpenWindow();
            ChatController.Instance.SwitchToClanChat();
            Assert.True(PlayerLoop.RunUntil(() => Shown(ChatType.Clan).Contains("Welcome"), 10f));
            Send("Thanks");
            Assert.Contains("Thanks", Messages(other.Send("chat_clan_get")));
        }
    }
}
