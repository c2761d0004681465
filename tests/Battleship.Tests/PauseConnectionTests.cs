using Battleship.Audio;
using Battleship.Data;
using Battleship.UI.MenuSystem;
using Xunit;

namespace Battleship.Tests
{
    /// Pause and forfeit; the connection watch and a lost server.
    [Collection("Engine")]
    public class PauseConnectionTests
    {
        const string k_NoConnection = "BodyLabel: No internet connection";

        [Fact]
        public void BackKeyPausesTheBattleAndYesOnForfeitEndsTheMatchOnMainMenu()
        {
            // With consent, the game's events on the way (the facebook login refused) reach both analytics handlers.
            Play play = Play.OnMainMenu().Run("press OnDismiss", "press OnConnectToFacebookClicked", "wait 1").ToBattle()
                .Run("press OnDismiss", "press OnDismiss", "wait 1", "cell OffenseGrid 0 0", "wait 1", "key Escape", "wait 1");
            Assert.Equal("menus: PauseMenu", play.Menus);

            play.Run("press OnQuitPressed", "wait 1");
            Assert.Contains("Forfeit this match? It ends without results and you go back to the main menu.", play.Screen);
            play.Run("tap YesButton", "wait 2");
            Assert.Equal("menus: MainMenu", play.Menus);
            Assert.Null(GameController.Instance.GetGame());
            string log = play.Output.ToString();
            Assert.Contains("AI received notify: FG forfeited the game", log);
            Assert.Contains("[Analytics] Init with 2 handlers", log);
            foreach (string handler in new[] { "Amazon", "Facebook" })
            {
                Assert.Contains($"[Analytics.{handler}] AppLaunched {{}}", log);
                Assert.Contains($"[Analytics.{handler}] FacebookLogin {{}}", log);
                Assert.Contains($"[Analytics.{handler}] GameStart {{Variation: VsAI, Mode: Classic, Arena: MontevideoClassic, Commander: ENG, Difficulty: ", log);
                Assert.Contains($"[Analytics.{handler}] Forfeit {{}}", log);
            }
        }

        [Fact]
        public void PauseInDeploymentKeepsItsTogglesAndNoOrBackReturnsToTheMatch()
        {
            Play play = Play.OnMainMenu().Run("press OnDismiss").ToDeployment().Run("press OnPauseClicked", "wait 1", "tap MusicToggle", "tap SfxToggle");
            Assert.Equal("menus: PauseMenu", play.Menus);
            Assert.True(AudioSystem.Instance.MusicAudioSource.mute);
            Assert.False(AppController.Instance.User.gameSettings.sfx);

            play.Run("press OnQuitPressed", "wait 1", "tap NoButton", "wait 1");
            Assert.Equal("menus: PauseMenu", play.Menus);
            play.Run("key Escape", "wait 1");
            Assert.Equal("menus: FleetDeploymentMenu", play.Menus);
            Assert.NotNull(GameController.Instance.GetGame());
            Assert.DoesNotContain("Forfeit {}", play.Output.ToString());

            new Play(play.SaveFolder).Run("wait 6");
            Assert.False(AppController.Instance.User.gameSettings.music);
            Assert.True(AudioSystem.Instance.MusicAudioSource.mute);
        }

        [Fact]
        public void WithoutAnAnswerMatchmakingAndFriendPlayShowNoConnectionUntilTheAddressAnswersAgain()
        {
            Play play = Play.OnMainMenu().Run("press OnDismiss", "net off", "wait 6", "press OnMatchmakingClicked", "wait 1");
            Assert.Equal("menus: InfoPopup", play.Menus);
            Assert.Contains(k_NoConnection, play.Screen);
            play.Run("tap DismissButton", "wait 1", "press OnInviteFriendClicked", "wait 1");
            Assert.Contains(k_NoConnection, play.Screen);

            play.Run("tap DismissButton", "net on", "wait 9", "press OnMatchmakingClicked", "wait 1");
            Assert.Equal("menus: GameModesMenu", play.Menus);
        }

        [Fact]
        public void ServerLostWhileMatchmakingCancelsItWithTheNoConnectionPopup()
        {
            Play play = Play.OnMainMenu().Run("press OnDismiss", "press OnMatchmakingClicked", "wait 1", "press OnClassicModeSelected", "wait 1",
                "net off", "wait 1");
            Assert.Contains(k_NoConnection, play.Screen);
            Assert.Contains("\"action\":\"cancel_matchmaking\"", play.Output.ToString());
            play.Run("net on", "wait 10", "tap DismissButton", "wait 1");
            Assert.Equal("menus: GameModesMenu", play.Menus);
        }

        [Fact]
        public void ServerLostInAMatchAgainstTheComputerLetsPlayGoOn()
        {
            Play play = Play.OnMainMenu().Run("press OnDismiss").ToDeployment().Run("net off", "wait 1");
            Assert.Equal("menus: FleetDeploymentMenu", play.Menus);
            Assert.Contains("[GameController] GSUnavailable", play.Output.ToString());
            Assert.NotNull(GameController.Instance.GetGame());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ServerLostInAnOnlineMatchShowsTheDisconnectPopupWhoseCountdownOrDismissReturnsToMainMenu(bool dismiss)
        {
            // The server stand-in has no second player, so the lobby's arguments for a matchmade opponent are given here.
            Play play = Play.OnMainMenu().Run("press OnDismiss");
            var modifiers = new GameModifiers { GridSize = 10, GameMode = EGameMode.Classic, Variation = EVariation.Matchmaking };
            var opponent = new OpponentInfo("opponent", "Opponent", 1, false, new AvatarData(string.Empty, string.Empty));
            var game = new Game(GamePlayer.ELogicType.Remote, modifiers, "MontevideoClassic", "ENG", "IGN", opponent);
            game.UIGameView = new Battleship.View.UIGameView(game);
            FleetDeploymentMenu.Show(new MenuArgs { SelectedGameMode = EGameMode.Classic, SelectedVariation = EVariation.Matchmaking, Game = game });
            play.Run("wait 2", "net off", "wait 1");
            Assert.Equal("menus: DisconnectPopup", play.Menus);
            Assert.Contains("Reconnecting... (14s)", play.Screen);

            play.Run(dismiss ? "tap DismissButton" : "wait 17", "wait 1");
            Assert.Equal("menus: MainMenu", play.Menus);
            Assert.Null(GameController.Instance.GetGame());
        }
    }
}
