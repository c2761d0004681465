/*
 * Drives the game through scripted Play sessions to check settings, consent review, the rating
 * prompt and first-time lessons, asserting on the menu stack, screen text, logged output and saved
 * preferences. Each test starts from Play.OnMainMenu. To check that something persists, a test
 * opens a new Play on the same SaveFolder, which acts as the next launch, and most such restarts
 * run "wait 6" before asserting. The helpers read live game state through engine singletons such
 * as GameController and AudioSystem. The tests therefore sit in the Engine collection, which xUnit
 * never runs in parallel with other tests in that collection.
 */
using Battleship.Audio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Battleship.Tests
{
    /// Settings, rating the app, first-time lessons.
    [Collection("Engine")]
    public class SettingsTests
    {
        /// <summary>
        /// This title marks whether the Commanders lesson is on screen, so its presence or absence
        /// shows that lesson's state.
        /// </summary>
        const string k_Lesson = "Title: Commanders";

        [Fact]
        public void TogglesAndVolumesActOnAudioAndAreKeptForTheNextStart()
        {
            // OnDismiss first closes the lesson that covers the first main menu. The music toggle
            // then mutes the music source at once.
            Play play = Play.OnMainMenu().Run("press OnDismiss", "press OnSettingsClicked", "wait 1", "tap MusicToggle");
            Assert.Equal("menus: SettingsMenu", play.Menus);
            Assert.True(AudioSystem.Instance.MusicAudioSource.mute);
            play.Run("slide SfxVolumeSlider 0.25");
            Assert.Equal(0.25f, AudioSystem.Instance.GetSFXVolume());
            Assert.Equal(1f, AudioSystem.Instance.GetMusicVolume());
            // Escape backs out of settings to the main menu. Only music was toggled, so only
            // MusicDisabled may be logged, not SoundEffectsDisabled.
            play.Run("press OpenURL https://example.org/terms", "key Escape", "wait 1");
            Assert.Contains("OpenURL: https://example.org/terms", play.Output.ToString());
            Assert.Equal("menus: MainMenu", play.Menus);
            Assert.Contains("[Analytics.Amazon] MusicDisabled {}", play.Output.ToString());
            Assert.DoesNotContain("SoundEffectsDisabled", play.Output.ToString());

            // The restart must restore both the mute and the 0.25 effects volume from the save
            // folder. When settings reopen, the slider must show the saved value.
            Play second = new Play(play.SaveFolder).Run("wait 6");
            Assert.True(AudioSystem.Instance.MusicAudioSource.mute);
            Assert.Equal(0.25f, AudioSystem.Instance.GetSFXVolume());
            second.Run("press OnSettingsClicked", "wait 1");
            Assert.Equal(0.25f, _Slider("SfxVolumeSlider").value);
        }

        [Fact]
        public void ReviewedConsentSwitchesAnalyticsAndTheFacebookButton()
        {
            Play play = Play.OnMainMenu().Run("press OnDismiss");
            Assert.Contains("Connect Facebook", play.Screen);
            // Keys 1 then 8 enter the age the same way keys 1 then 2 enter twelve below. Two
            // confirms pass the consent steps, and Escape at that point leaves the privacy popup
            // open.
            play.Run("press OnSettingsClicked", "wait 1", "press OnReviewConsentButtonClicked", "wait 1",
                "tap Key1", "tap Key8", "tap ConfirmButton", "wait 1", "tap ConfirmButton", "wait 1", "key Escape", "wait 1");
            Assert.Equal("menus: SettingsMenu, PrivacyPolicyPopup", play.Menus);
            // Cancel then confirm declines consent, so the saved flag becomes 0 and analytics is
            // disabled.
            play.Run("tap CancelButton", "wait 1", "tap ConfirmButton", "wait 1");
            Assert.Equal(0, PlayerPrefs.GetInt("user_consent"));
            // Only output after the last "Popup confirm" is checked, so analytics lines logged at
            // startup cannot satisfy the assertion.
            Assert.EndsWith("[Analytics] Disabled", _Since(play, "Popup confirm").Split('\n').Last(l => l.StartsWith("[Analytics]")));
            play.Run("key Escape", "wait 1");
            // With consent declined, the connect button is gone from the main menu.
            Assert.DoesNotContain("Connect Facebook", play.Screen);

            // The same path with a third confirm grants consent, which re-initialises analytics
            // with two handlers and brings the connect button back.
            play.Run("press OnSettingsClicked", "wait 1", "press OnReviewConsentButtonClicked", "wait 1",
                "tap Key1", "tap Key8", "tap ConfirmButton", "wait 1", "tap ConfirmButton", "wait 1", "tap ConfirmButton", "wait 1");
            Assert.Equal(1, PlayerPrefs.GetInt("user_consent"));
            Assert.Contains("[Analytics] Init with 2 handlers", _Since(play, "Popup confirm"));
            play.Run("key Escape", "wait 1");
            Assert.Contains("Connect Facebook", play.Screen);

            // Reviewed as a 12-year-old whose parent fails the quiz three times: the consent given before is withdrawn.
            play.Run("press OnSettingsClicked", "wait 1", "press OnReviewConsentButtonClicked", "wait 1", "tap Key1", "tap Key2", "tap ConfirmButton",
                "wait 1", "tap Answer2", "wait 1", "tap Answer2", "wait 1", "tap Answer2", "wait 1", "tap ConfirmButton", "wait 1");
            Assert.Equal(0, PlayerPrefs.GetInt("user_consent"));
        }

        [Fact]
        public void SecondWonMatchBringsThePromptAndRatingOpensTheStoreAndStopsIt()
        {
            // The first won match leaves the main menu alone, and the second brings the enjoying
            // popup.
            Play play = Play.OnMainMenu().Run("press OnDismiss").WinMatch().ToMainMenu();
            Assert.Equal("menus: MainMenu", play.Menus);
            play.Run("press OnDismiss").WinMatch().ToMainMenu();
            Assert.Equal("menus: MainMenu, EnjoyingAppPopup", play.Menus);
            Assert.Contains("BodyLabel: Are you enjoying Battleship?", play.Screen);
            play.Run("tap YesButton", "wait 1");
            Assert.Equal("menus: MainMenu, RateAppPopup", play.Menus);
            play.Run("tap RateButton", "wait 1");
            Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.navalgame", play.Output.ToString());
            Assert.Equal("menus: MainMenu", play.Menus);
            // Each of the two analytics handlers must log both the Yes answer and the rate action.
            foreach (string handler in new[] { "Amazon", "Facebook" })
            {
                Assert.Contains($"[Analytics.{handler}] RateAPPEnjoying {{Response: Yes}}", play.Output.ToString());
                Assert.Contains($"[Analytics.{handler}] RateAPPRate {{Action: Rate}}", play.Output.ToString());
            }

            // Rating stops the prompt for good: each of the four further launches opens on the
            // bare main menu.
            for (int i = 0; i < 4; i++)
                Assert.Equal("menus: MainMenu", new Play(play.SaveFolder).Run("wait 6").Menus);
        }

        [Fact]
        public void FeedbackChoiceIsRecordedAndStopsThePrompt()
        {
            // _PromptedStart opens on the enjoying popup. No leads to feedback, and the third
            // choice must be logged as Connectivity and also stop the prompt.
            Play play = _PromptedStart().Run("tap NoButton", "wait 1");
            Assert.Equal("menus: MainMenu, FeedbackPopup", play.Menus);
            play.Run("tap Feedback3", "wait 1");
            Assert.Equal("menus: MainMenu", play.Menus);
            Assert.Contains("[Analytics.Amazon] RateAPPFeedback {Feedback: Connectivity}", play.Output.ToString());

            for (int i = 0; i < 4; i++)
                Assert.Equal("menus: MainMenu", new Play(play.SaveFolder).Run("wait 6").Menus);
        }

        [Fact]
        public void DismissedRatePromptComesBackAfterThreeMoreLaunches()
        {
            // Dismissing the rate popup after Yes opens no store page and only postpones the
            // prompt. The next three launches stay quiet, and the fourth shows it again.
            Play play = _PromptedStart().Run("tap YesButton", "wait 1", "tap DismissButton", "wait 1");
            Assert.Equal("menus: MainMenu", play.Menus);
            Assert.DoesNotContain("OpenURL", play.Output.ToString());
            for (int i = 0; i < 3; i++)
                Assert.Equal("menus: MainMenu", new Play(play.SaveFolder).Run("wait 6").Menus);
            Assert.Equal("menus: MainMenu, EnjoyingAppPopup", new Play(play.SaveFolder).Run("wait 6").Menus);
        }

        [Fact]
        public void CommandersLessonShowsOnTheFirstMainMenuOnceDismissed()
        {
            // A fresh save shows the Commanders lesson over the main menu. Dismissing it logs the
            // completed step and keeps it away at the next start.
            Play play = Play.OnMainMenu();
            Assert.Contains(k_Lesson, play.Screen);
            Assert.Contains("Play Commanders mode to use abilities and energy.", play.Screen);
            play.Run("press OnDismiss", "wait 1");
            Assert.DoesNotContain(k_Lesson, play.Screen);
            Assert.Contains("CompletedFTUE {Step: CommandersMode}", play.Output.ToString());

            Play second = new Play(play.SaveFolder).Run("wait 6");
            Assert.DoesNotContain(k_Lesson, second.Screen);
            // With no lesson open, Escape on the main menu opens a menu whose name contains
            // "Prompt".
            second.Run("key Escape", "wait 1");
            Assert.Contains("Prompt", second.Menus);
        }

        [Fact]
        public void LessonLeftOpenShowsAgainAtTheNextStartAndBackDismissesIt()
        {
            // The first start never dismisses the lesson, so it shows again at the second. Escape
            // closes it and leaves only the main menu.
            Play play = new Play(Play.OnMainMenu().SaveFolder).Run("wait 6");
            Assert.Contains(k_Lesson, play.Screen);
            play.Run("key Escape", "wait 1");
            Assert.Equal("menus: MainMenu", play.Menus);
            Assert.DoesNotContain(k_Lesson, play.Screen);
        }

        [Fact]
        public void FirstMatchLessonsShowOnceAndAreRememberedAtTheNextStart()
        {
            Play play = Play.OnMainMenu().Run("press OnDismiss");
            // The lobby's draws from here (the computer's commander, then the coin toss) give this player the first turn.
            UnityEngine.Random.InitState(2);
            // The lessons come in order: Victory on entering battle, Fire after that, and Hit!
            // after the first hit. "wait 1.5" lets each shot resolve before the screen is read.
            play.ToBattle();
            Assert.Contains("Title: Victory", play.Screen);
            play.Run("press OnDismiss", "wait 1");
            Assert.Contains("Title: Fire", play.Screen);
            play.Run("press OnDismiss", "wait 1", _ShotAtShip(), "wait 1.5");
            Assert.Contains("Title: Hit!", play.Screen);
            play.Run("press OnDismiss", "wait 1", _ShotAtShip(), "wait 1.5");
            // The second hit brings no further lesson.
            Assert.DoesNotContain("Title: ", play.Screen);
            // Two HIT cells show that both shots landed on ships.
            Assert.Equal(2, _Opponent().GetNumCellsWithState(Battleship.Data.Cell.State.HIT));

            // After a restart none of these lessons reappear, while two more shots still land as
            // hits.
            Play second = new Play(play.SaveFolder).Run("wait 6").ToBattle();
            Assert.DoesNotContain("Title: ", second.Screen);
            second.Run(_ShotAtShip(), "wait 1.5").Run(_ShotAtShip(), "wait 1.5");
            Assert.DoesNotContain("Title: ", second.Screen);
            Assert.Equal(2, _Opponent().GetNumCellsWithState(Battleship.Data.Cell.State.HIT));
        }

        static Battleship.Data.Grid _Opponent()
        {
            Battleship.Data.Game game = GameController.Instance.GetGame();
            // The opponent is looked up from the local player's id in the running game.
            return game.GetOpponentForPlayer(game.GetLocalPlayer().playerId).grid;
        }

        /// The tap on the opponent's grid at an unattacked cell of one of its ships (the test knows where they lie).
        static string _ShotAtShip()
        {
            // First throws once no unattacked ship cell remains. The cell's row and column become
            // the tap command on OffenseGrid.
            Battleship.Data.Cell cell = _Opponent().cellList.Where(c => c.ship != null && c.state == Battleship.Data.Cell.State.UNATTACKED).First();
            return "cell OffenseGrid " + cell.id.row + " " + cell.id.col;
        }

        /// The start on which the launch count brings the prompt: two wins (counted, which hands over to the
        /// launch count) lie behind this player, then three launches are counted and the fourth brings it.
        static Play _PromptedStart()
        {
            Play play = Play.OnMainMenu();
            // The counter is written before the restarts so that each of them reads it from the
            // shared save.
            PlayerPrefs.SetInt("rate_won_games", -1);
            for (int i = 0; i < 3; i++)
                Assert.Equal("menus: MainMenu", new Play(play.SaveFolder).Run("wait 6").Menus);
            return new Play(play.SaveFolder).Run("wait 6");
        }

        static string _Since(Play play, string marker)
        {
            // Splitting on the marker and taking the last piece gives the text after its final
            // occurrence, or the whole output when the marker never appears.
            return play.Output.ToString().Split(marker)[^1];
        }

        /// The active slider of that name.
        static Slider _Slider(string name)
        {
            // Of several active objects with this name, the last in AllObjects order is used. Last
            // throws when none is active.
            return EngineHost.AllObjects().Where(o => o.activeInHierarchy && o.name == name).Select(o => o.GetComponent<Slider>()).Last();
        }
    }
}
