using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Settings, the support ticket and the back button, through the program as the start joins it.
    public class MenuTests : ProgramRun
    {
        /// <summary>
        /// Login waits until tutorial 320 is recorded after the skip, so no tutorial window sits
        /// over the windows a test opens.
        /// </summary>
        void Login()
        {
            server = Host.Program.Start(data);
            Assert.True(PlayerLoop.RunUntil(LoggedIn, 30f));
            TutorialEngine.Instance.Skip();
            Assert.True(PlayerLoop.RunUntil(() => OnlineBuffer.Instance.MyTutorials.ContainsKey(320), 10f));
        }

        /// <summary>
        /// Phrase reads and parses the locale file next to the test binaries on every call, so it
        /// sees the same file the program loads.
        /// </summary>
        static string Phrase(string language, string key)
        {
            return (string)JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "locale", language + ".json")))["phrases"][key];
        }

        [Fact]
        public void LanguageAndVolumesChosenInTheSettingsShowAndStayForTheNextStart()
        {
            Login();
            Interface.Instance.OpenSettingWindow();
            SettingWindow settings = Interface.Instance.SettingWindow.GetComponent<SettingWindow>();
            Assert.Equal(Phrase("EN", "Label_Lang"), settings.LanguageTxt.text);

            // Russian chosen: its own phrases show.
            settings.PressLanguage();
            // Language index 1 is Russian, as the wait on the RU phrase shows; Apply reloads the
            // texts, which is why the check polls.
            settings.SelectLanguage(1);
            settings.Apply();
            Assert.True(PlayerLoop.RunUntil(() => settings.LanguageTxt.text == Phrase("RU", "Label_Lang"), 10f));
            // This guards against the EN and RU labels being equal, which would let the wait above
            // pass with no change.
            Assert.NotEqual(Phrase("EN", "Label_Lang"), settings.LanguageTxt.text);
            settings.SetVolume(0.25f);
            settings.SetMusic(0.5f);

            // After Restart, only what the program kept across starts is left to check: the
            // localization key, the texts loaded for it and both volumes.
            Restart();
            Assert.Equal("RU", ServerController.LocalizationKey);
            Assert.Equal(Phrase("RU", "Label_Settings"), TextController.Instance.getText("Label_Settings"));
            Assert.Equal(0.25f, SoundManager.SoundVolume);
            Assert.Equal(0.5f, SoundManager.MusicVolume);
        }

        [Fact]
        public void ASupportTicketIsKeptWithTheLogAndAnswered()
        {
            Login();
            string answer = null;
            // The callback receives the server's raw JSON answer; the wait ends on any answer, and
            // its status is checked afterwards.
            ServerController.Instance.SendSupport("The map is empty", "player@example.com", a => answer = a);
            Assert.True(PlayerLoop.RunUntil(() => answer != null, 10f));

            JsonNode ticket = JsonNode.Parse(answer);
            Assert.Equal("ok", (string)ticket["status"]);
            // The stored ticket is looked up by the id the answer returned; a non-empty log_buffer
            // shows the client attaches its log.
            JsonObject kept = server.Player(ServerController.UserID).SupportTickets.Find(t => (int)t["id"] == (int)ticket["ticket_id"]);
            Assert.Equal("The map is empty", (string)kept["message"]);
            Assert.Equal("player@example.com", (string)kept["email"]);
            Assert.False(string.IsNullOrEmpty((string)kept["log_buffer"]));
        }

        [Fact]
        public void EscapeClosesTheLastMessageThenTheWindowThenAsksToQuit()
        {
            Login();
            Interface.Instance.OpenSettingWindow();
            Interface.Instance.ShowMessageWindow(1, "Label_Lang");
            WarningWindow message = Interface.Instance.GetMessageWindow(1);

            // Escape closes the topmost window first, so the message goes and the settings window
            // it covered stays open.
            Input.PressKey(KeyCode.Escape);
            PlayerLoop.RunFrame();
            Assert.False(message.gameObject.activeSelf);
            Assert.True(Interface.Instance.SettingWindow.activeSelf);
            Input.PressKey(KeyCode.Escape);
            PlayerLoop.RunFrame();
            Assert.False(Interface.Instance.SettingWindow.activeSelf);

            // Nothing open: the exit dialogue; cancelled, then confirmed (the frame loop ends).
            WarningWindow exit = Interface.Instance.GetMessageWindow(11);
            // The exit dialogue is message window 11, fetched before it opens so the test can
            // check it both shown and hidden.
            Input.PressKey(KeyCode.Escape);
            PlayerLoop.RunFrame();
            Assert.True(exit.gameObject.activeSelf);
            Assert.Equal(Phrase("EN", "Label_Confirm_Exit"), exit.MessageText.text);
            exit.GetComponent<GameExitDialogue>().Cancel();
            Assert.False(exit.gameObject.activeSelf);
            Assert.False(PlayerLoop.QuitRequested);
            // After Cancel, a fresh Escape reopens the dialogue; Exit then sets QuitRequested, the
            // flag that ends the frame loop.
            Input.PressKey(KeyCode.Escape);
            PlayerLoop.RunFrame();
            exit.GetComponent<GameExitDialogue>().Exit();
            Assert.True(PlayerLoop.QuitRequested);
        }
    }
}
