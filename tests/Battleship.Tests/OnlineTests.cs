/*
 * Drives the game's online flows with typed lines. These cover matchmaking that finds nobody and
 * falls back to the game's fake online match against the AI, losing the server in that match,
 * hosting a friend lobby, sharing its four-digit code and leaving it, and the signed-in name. They
 * also cover joining with a code nobody hosts, the refused Facebook invite, and cancelling
 * matchmaking. _Label reads one label's value from the screen text, and _InLobby and _InFakeMatch
 * replay the menu steps to a hosted lobby or to the player's first turn. Assertions check the
 * menus line, the screen's labels and the captured log.
 */
using System.Text.RegularExpressions;
using Battleship.Data;
using UnityEngine;
using Xunit;

namespace Battleship.Tests
{
    /// Matchmaking finds nobody, so the game's own fake online match follows; playing a friend by a code.
    [Collection("Engine")]
    public class OnlineTests
    {
        /// <summary>
        /// Screen lists labels as two-space-indented "Name: value" lines, and Multiline anchors ^
        /// and $ to each line. For example, "  TurnLabel: Your turn" gives "Your turn"; a label
        /// that is absent gives null.
        /// </summary>
        static string _Label(string screen, string name)
        {
            Match m = Regex.Match(screen, "^  " + name + ": (.*)$", RegexOptions.Multiline);
            return m.Success ? m.Groups[1].Value : null;
        }

        static Play _InLobby()
        {
            // Invite friend, create lobby, Classic, then the arena: the steps end in
            // HeadToHeadMenu showing the hosted code.
            return Play.OnMainMenu().Run("press OnInviteFriendClicked", "wait 1", "press OnCreateLobbyClicked", "wait 1",
                "press OnClassicModeSelected", "wait 1", "press OnArenaSelectedClicked", "wait 2");
        }

        /// Matchmaking finds nobody: the fake online match's lobby and deployment, to the player's first turn.
        static Play _InFakeMatch(out string opponent)
        {
            // The five-second wait gives matchmaking time to find nobody and switch to the fake
            // match. Its opponent's name is then read from the "fakeOpp" field in the log.
            Play play = Play.OnMainMenu().Run("press OnDismiss", "press OnMatchmakingClicked", "wait 1", "press OnClassicModeSelected", "wait 5");
            opponent = Regex.Match(play.Output.ToString(), "\"fakeOpp\":\"([^\"]+)\"").Groups[1].Value;
            Assert.Equal("menus: HeadToHeadMenu", play.Menus);
            Assert.Contains("PlayerNameLabel: " + opponent, play.Screen);

            play.Run("press OnReadyClicked", "wait 3");
            Assert.Equal("menus: FleetDeploymentMenu", play.Menus);
            Assert.Equal(opponent, _Label(play.Screen, "OpponentNameLabel"));
            // After auto-rearrange and ready, the two OnDismiss presses close what opens at the
            // battle's start, leaving the player on their first turn.
            return play.Run("press PerformAutoRearrange", "press OnReadyClicked", "wait 8", "press OnDismiss", "wait 1", "press OnDismiss", "wait 1");
        }

        [Fact]
        public void MatchmakingFindsNobodyAndTheFakeMatchRunsOnATurnTimerToRewards()
        {
            Play play = _InFakeMatch(out string opponent);
            Game game = GameController.Instance.GetGame();
            Assert.True(game.OpponentInfo.IsFakeMPMatch);
            Assert.Equal(GamePlayer.ELogicType.AI, game.players[1].logicType);
            // Each turn gets a 30 s timer.
            Assert.Equal(30f, game.matchTimer.maxTime);
            Assert.Equal("Your turn", _Label(play.Screen, "TurnLabel"));

            // Waits until 2 s remain; for example, with currTime at 28 this waits 26. The warning
            // then shows 00:00 to 00:05, and five more seconds hand the turn to the enemy.
            play.Run("wait " + (game.matchTimer.currTime - 2));
            Assert.Equal("Your turn", _Label(play.Screen, "TurnLabel"));
            Assert.Matches("^00:0[0-5]$", _Label(play.Screen, "TimeWarningText"));
            play.Run("wait 5");
            Assert.Equal("Enemy turn", _Label(play.Screen, "TurnLabel"));
            // No pointer input was logged, so the turn ended on the timer alone.
            Assert.DoesNotContain("Pointer down", play.Output.ToString());

            // The player's turn comes back, and every cell of the opponent's fleet is fired at.
            for (int i = 0; i < 30 && _Label(play.Screen, "TurnLabel") != "Your turn"; i++)
                play.Run("wait 1");
            // A tap while a sinking ship's feedback still plays is not taken: the player taps again.
            foreach (Cell cell in game.players[1].grid.cellList.Where(c => c != null && c.ship != null))
                for (int i = 0; i < 3 && cell.state != Cell.State.HIT; i++)
                    play.Run("cell OffenseGrid " + cell.id.row + " " + cell.id.col, "wait 2", "press OnDismiss");
            // After every ship cell is hit, this wait lets the win reach ResultsMenu, which names
            // the opponent.
            play.Run("wait 10");
            Assert.Equal("menus: ResultsMenu", play.Menus);
            Assert.Contains("PlayerNameLabel: " + opponent, play.Screen);
            play.ToMainMenu();
            Assert.Equal("menus: MainMenu", play.Menus);
        }

        [Fact]
        public void ServerLostWhileTheComputerPlaysTheFakeMatchLetsItsTurnEndAndReconnects()
        {
            Play play = _InFakeMatch(out _);
            Game game = GameController.Instance.GetGame();
            // Firing at the first cell without a ship is a sure miss, so the turn passes to the
            // computer.
            Cell miss = game.players[1].grid.cellList.First(c => c != null && c.ship == null);
            play.Run("cell OffenseGrid " + miss.id.row + " " + miss.id.col, "wait 0.5");
            Assert.Equal(game.players[1].playerId, game.currentPlayerTurn);

            // The server drops during the computer's turn. After 10 s the game is still in
            // GameplayMenu and the turn has come back to the player; turning the network on again
            // logs GSAvailable.
            play.Run("net off", "wait 10");
            Assert.Contains("[GameController] GSUnavailable", play.Output.ToString());
            Assert.Equal("menus: GameplayMenu", play.Menus);
            Assert.Equal(game.GetLocalPlayer().playerId, game.currentPlayerTurn);
            Assert.Equal("Your turn", _Label(play.Screen, "TurnLabel"));
            play.Run("net on", "wait 10");
            Assert.Contains("[GameController] GSAvailable", play.Output.ToString());
        }

        [Fact]
        public void HostedCodeIsShownAndSharedAndLeavingReturnsToMainMenu()
        {
            Play play = _InLobby();
            string screen = play.Screen;
            Assert.Equal("menus: HeadToHeadMenu", play.Menus);
            string code = _Label(screen, "CodeLabel");
            // The hosted lobby's code is exactly four digits.
            Assert.Matches("^[0-9]{4}$", code);

            play.Run("press OnShareButtonClicked");
            // Share sends plain text with an empty subject and a body that ends in the code.
            Assert.Contains("NativeShare: [text/plain] subject='' body='Join my Battleship game with the code " + code + "'", play.Output.ToString());

            // Back asks for confirmation, and Yes leaves the lobby, logging an exit_lobby action.
            play.Run("press OnBackPressed", "wait 1", "tap YesButton", "wait 2");
            Assert.Equal("menus: MainMenu", play.Menus);
            Assert.Contains("\"action\":\"exit_lobby\"", play.Output.ToString());
        }

        [Fact]
        public void SignInNamesThePlayerOnMainMenuAndInTheLobby()
        {
            Play play = Play.OnMainMenu();
            // The signed-in display name is read from the "displayName" field in the log; it shows
            // on the main menu and again in the lobby.
            string name = Regex.Match(play.Output.ToString(), "\"displayName\":\"([^\"]+)\"").Groups[1].Value;
            Assert.StartsWith("Player", name);
            Assert.Equal(name, _Label(play.Screen, "PlayerNameLabel"));

            play.Run("press OnInviteFriendClicked", "wait 1", "press OnCreateLobbyClicked", "wait 1",
                "press OnClassicModeSelected", "wait 1", "press OnArenaSelectedClicked", "wait 2");
            Assert.Equal(name, _Label(play.Screen, "PlayerNameLabel"));
        }

        [Fact]
        public void TypedCodeThatNobodyHostsGivesTheInvalidCodePopup()
        {
            // "type 4321" enters a code that no lobby hosts.
            Play play = Play.OnMainMenu().Run("press OnInviteFriendClicked", "wait 1", "press OnJoinLobbyClicked", "wait 1",
                "type 4321", "wait 2");
            Assert.Equal("menus: JoinFriendGamePopup", play.Menus);
            Assert.Equal("Invalid code", _Label(play.Screen, "BodyLabel"));
            Assert.Contains("JoinGameCode 4321", play.Output.ToString());

            // The popup's action button goes back to InviteFriendMenu.
            play.Run("tap ActionButton", "wait 1");
            Assert.Equal("menus: InviteFriendMenu", play.Menus);
        }

        [Fact]
        public void FacebookInviteIsRefusedAndTheLobbyStays()
        {
            Play play = _InLobby().Run("press OnInviteClicked", "wait 2");
            Assert.Equal("menus: HeadToHeadMenu", play.Menus);
            // The default of -1 would show if the key were missing, so 0 means the refusal stored
            // use_facebook as 0.
            Assert.Equal(0, PlayerPrefs.GetInt("use_facebook", -1));
            Assert.DoesNotContain("CreateFriendMatch", play.Output.ToString());
        }

        [Fact]
        public void DismissingTheMatchmakingPopupCancelsMatchmaking()
        {
            Play play = Play.OnMainMenu().Run("press OnMatchmakingClicked", "wait 1", "press OnClassicModeSelected", "wait 1");
            Assert.Equal("menus: MatchmakingPopup", play.Menus);
            Assert.Equal("Finding an opponent...", _Label(play.Screen, "BodyLabel"));

            // Dismissing the searching popup cancels matchmaking, logs cancel_matchmaking, and
            // returns to GameModesMenu.
            play.Run("tap DismissButton", "wait 10");
            Assert.Equal("menus: GameModesMenu", play.Menus);
            Assert.Contains("\"action\":\"cancel_matchmaking\"", play.Output.ToString());
        }
    }
}
