/*
 * Drives a Play through scripted "wait" and "tap" commands, then checks its Menus and Screen text
 * and the stored "user_consent" value. Each test covers one route through the start: consent
 * given, the Confirm button gated on digits, declining, and the underage quiz. The Engine
 * collection keeps these tests from running in parallel.
 */
using UnityEngine;
using Xunit;

namespace Battleship.Tests
{
    /// The start: splash, first-run consent, main menu; a second start skips the consent.
    [Collection("Engine")]
    public class StartTests
    {
        [Fact]
        public void AdultConsentReachesMainMenuAndSecondStartSkipsIt()
        {
            Play first = Play.OnMainMenu();
            string screen = first.Screen;
            Assert.Equal("menus: MainMenu", first.Menus);
            Assert.Contains("PlayerNameLabel: Player", screen);
            Assert.Contains("RankLabel: 1", screen);
            // Exactly three lines of the screen text must mention MissionObjectiveLabel.
            Assert.Equal(3, screen.Split('\n').Count(l => l.Contains("MissionObjectiveLabel")));
            Assert.Equal(1, PlayerPrefs.GetInt("user_consent"));

            // Reusing the first run's SaveFolder makes "wait 6" land on MainMenu, where a fresh
            // Play reaches AgeGatePopup.
            Play second = new Play(first.SaveFolder).Run("wait 6");
            Assert.Equal("menus: MainMenu", second.Menus);
        }

        [Fact]
        public void ConfirmStaysDisabledUntilADigitIsTyped()
        {
            Play play = new Play().Run("wait 6");
            Assert.Contains("AgeGatePopup", play.Menus);
            // Only the text after "buttons:" is searched, so ConfirmButton counts only as a listed
            // button.
            Assert.DoesNotContain("ConfirmButton", play.Screen.Split("buttons:")[1]);
            // Typing 3 and then deleting it leaves no digit, so Confirm must still be absent.
            play.Run("tap Key3", "tap KeyDelete");
            Assert.DoesNotContain("ConfirmButton", play.Screen.Split("buttons:")[1]);
            play.Run("tap Key3");
            Assert.Contains("ConfirmButton", play.Screen.Split("buttons:")[1]);
        }

        [Fact]
        public void DeclineAsksAgainThenGoesOnWithoutConsent()
        {
            Play play = new Play().Run("wait 6", "tap Key4", "tap Key0", "tap ConfirmButton", "wait 1",
                "tap ConfirmButton", "wait 1", "tap CancelButton", "wait 1");
            Assert.Contains("DeclinedConsentPopup", play.Menus);
            play.Run("tap ConfirmButton", "wait 8");
            Assert.Equal("menus: MainMenu", play.Menus);
            Assert.Equal(0, PlayerPrefs.GetInt("user_consent"));
        }

        [Fact]
        public void UnderageQuizPassedGoesToTermsAndFailedThreeTimesGoesOnWithoutConsent()
        {
            // Typing 1 then 2 and confirming leads to ParentNeededPopup instead of the adult
            // route.
            Play passed = new Play().Run("wait 6", "tap Key1", "tap Key2", "tap ConfirmButton", "wait 1");
            Assert.Contains("ParentNeededPopup", passed.Menus);
            passed.Run("tap Answer1", "wait 1");
            Assert.Contains("TermsAndConditionsPopup", passed.Menus);

            // Three Answer2 taps, each followed by "wait 1", fail the quiz and reach
            // GenericGDPRPopup.
            Play failed = new Play().Run("wait 6", "tap Key1", "tap Key2", "tap ConfirmButton", "wait 1",
                "tap Answer2", "wait 1", "tap Answer2", "wait 1", "tap Answer2", "wait 1");
            Assert.Contains("GenericGDPRPopup", failed.Menus);
            failed.Run("tap ConfirmButton", "wait 8");
            Assert.Equal("menus: MainMenu", failed.Menus);
            Assert.Equal(0, PlayerPrefs.GetInt("user_consent"));
        }
    }
}
