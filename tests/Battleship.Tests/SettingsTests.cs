using Battleship.Audio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Battleship.Tests
{
    /// J11 settings, J12 rating the app, J13 first-time lessons.
    [Collection("Engine")]
    public class SettingsTests
    {
        [Fact]
        public void TogglesAndVolumesActOnAudioAndAreKeptForTheNextStart()
        {
            Play play = Play.OnMainMenu().Run("press OnSettingsClicked", "wait 1", "tap MusicToggle");
            Assert.Equal("menus: SettingsMenu", play.Menus);
            Assert.True(AudioSystem.Instance.MusicAudioSource.mute);
            _Slide(play, "SfxVolumeSlider", 0.25f);
            Assert.Equal(0.25f, AudioSystem.Instance.GetSFXVolume());
            Assert.Equal(1f, AudioSystem.Instance.GetMusicVolume());
            play.Run("press OpenURL https://example.org/terms", "key Escape", "wait 1");
            Assert.Contains("OpenURL: https://example.org/terms", play.Output.ToString());
            Assert.Equal("menus: MainMenu", play.Menus);

            Play second = new Play(play.SaveFolder).Run("wait 6");
            Assert.True(AudioSystem.Instance.MusicAudioSource.mute);
            Assert.Equal(0.25f, AudioSystem.Instance.GetSFXVolume());
            second.Run("press OnSettingsClicked", "wait 1");
            Assert.Equal(0.25f, _Slider("SfxVolumeSlider").value);
        }

        [Fact]
        public void ReviewedConsentSwitchesAnalyticsAndTheFacebookButton()
        {
            Play play = Play.OnMainMenu();
            Assert.Contains("Connect Facebook", play.Screen);
            play.Run("press OnSettingsClicked", "wait 1", "press OnReviewConsentButtonClicked", "wait 1",
                "tap Key1", "tap Key8", "tap ConfirmButton", "wait 1", "tap ConfirmButton", "wait 1", "key Escape", "wait 1");
            Assert.Equal("menus: SettingsMenu, PrivacyPolicyPopup", play.Menus);
            play.Run("tap CancelButton", "wait 1", "tap ConfirmButton", "wait 1");
            Assert.Equal(0, PlayerPrefs.GetInt("user_consent"));
            Assert.EndsWith("[Analytics] Disabled", play.Output.ToString().Split("Popup confirm")[^1].Split('\n')
                .Where(l => l.StartsWith("[Analytics]")).Last());
            play.Run("key Escape", "wait 1");
            Assert.DoesNotContain("Connect Facebook", play.Screen);

            play.Run("press OnSettingsClicked", "wait 1", "press OnReviewConsentButtonClicked", "wait 1",
                "tap Key1", "tap Key8", "tap ConfirmButton", "wait 1", "tap ConfirmButton", "wait 1", "tap ConfirmButton", "wait 1");
            Assert.Equal(1, PlayerPrefs.GetInt("user_consent"));
            Assert.Contains("[Analytics] Init with 2 handlers", play.Output.ToString().Split("Popup confirm")[^1]);
            play.Run("key Escape", "wait 1");
            Assert.Contains("Connect Facebook", play.Screen);
        }

        /// A drag of the named slider to that value (the host has no typed line for a slider yet).
        static void _Slide(Play play, string name, float value)
        {
            _Slider(name).value = value;
            play.Run("wait 0.1");
        }

        static Slider _Slider(string name)
        {
            return EngineHost.AllObjects().Where(o => o.activeInHierarchy && o.name == name).Select(o => o.GetComponent<Slider>()).Last();
        }
    }
}
