/*
 * Drives one match frame by frame: nothing advances until FeedbackController reports finished,
 * then views are refreshed and either a recorded turn is replayed one action at a time or the
 * current player's logic is stepped. When a non-remote player's logic reports its turn done, this
 * code executes an end-turn action, sending it on only in some cases. Rewind must run before
 * replay starts, since it undoes every recorded action so that replay can execute them again from
 * the start. Outside VsAI games the challenge status is polled from GameSparks about once a
 * second, and the callback either hides the disconnect popup or hands an offline remote opponent
 * to AI logic.
 */
using UnityEngine;
using Battleship.GameLogic.Rules;
using Battleship.Data;
using UnityEngine.Events;
using System;
using Battleship.UI.MenuSystem;
using FENLEREN.Debugging;
using Battleship.GameSparks;
using GameSparks.Core;
using Battleship.GameLogic.Player;
using Battleship.Data.Action;
using Battleship.Audio;

namespace Battleship.GameLogic
{
    public class GameLogic
    {
        private Game m_Game;
        private bool m_Replay;
        /// <summary>
        /// Tick deadline for the next GameSparks poll; 0 lets the first eligible frame poll at
        /// once.
        /// </summary>
        private long m_LastGSUpdate = 0L;
        /// <summary>
        /// Index of the next action to replay within the current turn's action list.
        /// </summary>
        private int m_CurrentReplayAction = 0;

        public GameLogic(Game game)
        {
            m_Game = game;
        }

        public void Rewind(bool replay)
        {
            // Replay mode is decided only by whether the history holds any turns.
            m_Replay = m_Game.history.GetNumTurns() > 0;
            if (m_Replay)
            {
                // Turns run from last to first, and actions within a turn from last to first, so
                // each Undo reverses the most recent remaining change; the loop starts at
                // GetNumTurns() itself, and null turns or action lists are skipped.
                for (int i = m_Game.history.GetNumTurns(); i >= 0; --i)
                {
                    GameTurn turn = m_Game.history.GetGameTurn(i);
                    if (turn != null && turn.actions != null)
                        for (int j = turn.actions.Count - 1; j >= 0; --j)
                        {
                            if (turn.actions[j] != null)
                                turn.actions[j].Undo(m_Game);
                        }
                }
            }
        }

        private void _UpdateReplay()
        {
            FeedbackController fc = FeedbackController.Instance;
            // At most one recorded action runs per call, and only after the previous action's
            // feedback has finished, so replayed effects play one after another.
            if (fc.IsFinished())
            {
                GameTurn gt = m_Game.history.GetGameTurn(m_Game.currentTurn);
                if (gt != null && m_CurrentReplayAction < gt.actions.Count)
                {
                    m_Game.ExecuteAction(gt.actions[m_CurrentReplayAction], false, true);
                    // An "ET" action ends a turn, so the index restarts at 0 for the first action
                    // of the next recorded turn; any other action just advances it.
                    if(gt.actions[m_CurrentReplayAction].type == "ET")
                        m_CurrentReplayAction = 0;
                    else
                        ++m_CurrentReplayAction;
                }

                //REPLAY END
                if (gt == null || gt.actions.Count == 0 || gt.actions[gt.actions.Count - 1].type != "ET")
                {
                    // Replay ends when no recorded turn exists or the index has passed the last
                    // action of a turn that does not end with "ET".
                    if (gt == null || m_CurrentReplayAction >= gt.actions.Count)
                    {
                        m_Replay = false;

                        // The modifiers are read into a local, changed, and assigned back so that
                        // the game's GameModifiers setter receives IsReplay = false.
                        GameModifiers modifiers = m_Game.GameModifiers;
                        modifiers.IsReplay = false;
                        m_Game.GameModifiers = modifiers;
                    }
                }
            }
        }

        public bool Update()
        {
            // Stays true only when feedback is finished and the current player's Logic.Update()
            // returned true, meaning that player's turn is done.
            bool exit = true;
            if (FeedbackController.Instance.IsFinished())
            {
                m_Game.UpdateViews(false);

                if (m_Replay)
                {
                    _UpdateReplay();

                    // While replaying, this return skips end-turn handling, GameSparks polling and
                    // play-time tracking.
                    return false;
                }

                if (m_Game.GetCurrentPlayer() == null
                || !m_Game.GetCurrentPlayer().Logic.Update())
                    exit = false;
            }
            else
                exit = false;

            // An end turn is issued here only for a game that has not ended and a current player
            // whose logic is not RemotePlayerLogic.
            if (exit && !m_Game.m_Ended
                && m_Game.GetCurrentPlayer().Logic.GetType() != typeof(RemotePlayerLogic))
            {
                // The end turn is sent when the local player is the one ending the turn, or when
                // the local id is "player1"; otherwise it is only executed locally.
                bool needsSend = m_Game.GetLocalPlayer().playerId == m_Game.GetCurrentPlayer().playerId
                                || m_Game.GetLocalPlayer().playerId == "player1";
                ActionEndTurn endTurn = new Data.Action.ActionEndTurn(m_Game.GetCurrentPlayer().playerId);
                m_Game.ExecuteAction(endTurn, needsSend);
            }

            GamePlayer localPlayer = m_Game.GetLocalPlayer();
            string localPlayerId = localPlayer.playerId;

            if (m_Game.GameModifiers.Variation != EVariation.VsAI //not for offline
                && _ShouldUpdateGS())
            {
                // Deadline is now plus 1000 ms, in DateTime ticks of 100 ns, which _ShouldUpdateGS
                // compares against.
                m_LastGSUpdate = DateTime.UtcNow.AddMilliseconds(1000).Ticks;
                FENLEREN.Singleton<Battleship.GameSparks.GameSparksService>.Instance.gsChallengesHandler.UpdateChallenge(_UpdateChallengeCallback);
            }

            // Play time grows by the frame's delta on every call that is not cut short by the
            // replay return.
            m_Game.GetLocalPlayer().missionStats.AddTimePlayedSeconds(Time.deltaTime);

            // Update returns false on every path; the exit flag only decides whether an end turn
            // is issued.
            return false;
        }

        private void _UpdateChallengeCallback(int arg1, object[] arg2)
        {
            // The response's ScriptData holds a "status" object keyed by player id, each entry
            // carrying a "status" string such as "online" or "offline".
            global::GameSparks.Api.Responses.LogEventResponse r = (global::GameSparks.Api.Responses.LogEventResponse)arg2[0];

            GamePlayer opponent = m_Game.GetOpponentForPlayer(m_Game.GetLocalPlayer().playerId);

            GSData d = ((GSTypedResponse)r).ScriptData.GetGSData("status");

            if (d != null)
            {
                GSData localdata = d.GetGSData(m_Game.GetLocalPlayer().playerId);
                if (localdata.GetString("status") == "online" && m_Game != null)
                {
                    if (m_Game.GameModifiers.Variation != EVariation.VsAI)//not for offline
                        GameplayMenu.HideDCPopup();
                }

                GSData remoteData = d.GetGSData(opponent.playerId);
                // Only an opponent whose logic type is Remote and who is reported "offline" gets
                // AI logic; Init runs after SetAIPlayerLogic so the new logic is bound to this
                // game and player.
                if (remoteData != null && remoteData.GetString("status") == "offline"
                    && opponent.logicType == GamePlayer.ELogicType.Remote)
                {
                    M.Log("GameLogic", "opponent is offline. Replacing by an AI.");
                    opponent.SetAIPlayerLogic();
                    opponent.Logic.Init(m_Game, opponent);
                }
            }
        }

        private bool _ShouldUpdateGS()
        {
            return DateTime.UtcNow.Ticks > m_LastGSUpdate;
        }
    }
}
