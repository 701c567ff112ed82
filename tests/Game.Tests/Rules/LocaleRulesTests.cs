using System;
using Xunit;

namespace Game.Tests.Rules
{
    public class LocaleRulesTests : IDisposable
    {
        readonly RuleScene scene = new RuleScene();

        public void Dispose()
        {
            scene.Dispose();
        }

        // The locale file's "phrases" give each key its text; a key the locale lacks (or a text already built) shows
        // as it is, an empty key as nothing; the locale version is kept for the next hi; a locale without phrases keeps those in use.
        [Fact]
        public void Phrases_of_the_locale_with_their_fallbacks()
        {
            // With no locale loaded, the key shows as it is.
            Assert.Equal("Label_Army", TextController.Instance.getText("Label_Army"));
            ServerController.Instance.ParseLanguage(RuleScene.J("{'locale_version':'3','phrases':{'Label_Army':'Army','L_Day':'d'}}"));

            Assert.Equal("Army", TextController.Instance.getText("Label_Army"));
            Assert.Equal("Unknown_Key", TextController.Instance.getText("Unknown_Key"));
            Assert.Equal(string.Empty, TextController.Instance.getText(string.Empty));
            // Kept in PlayerPrefs, which RuleScene points at its temp folder.
            Assert.Equal("3", UnityEngine.PlayerPrefs.GetString("LocaleVersion"));

            // No phrases, so the texts already in use stay.
            ServerController.Instance.ParseLanguage(RuleScene.J("{'locale_version':'4','phrases':{}}"));
            Assert.Equal("Army", TextController.Instance.getText("Label_Army"));
        }
    }
}
