/*
 * Connects the GameSparks challenge message types to handlers that log each event and forward two
 * of them to the rest of the game. Init assigns one private handler to each message type's static
 * Listener, so nothing arrives here until Init has run. An issued challenge is passed to the
 * challenges handler on the GameSparksService singleton for acceptance. A started challenge is
 * passed to that same handler's ChallengeStarted. The remaining handlers only log, and the won and
 * lost handlers also log the message's script data JSON.
 */
using GameSparks.Api.Messages;
using FENLEREN;
using FENLEREN.Debugging;
using System;
using UnityEngine;

namespace Battleship.GameSparks
{
    public class GSChallengeMessages
    {
        /// <summary>
        /// Build specific opponent actiom data
        /// </summary>
        [Serializable]
        public class MessageTurnActionData
        {
            /// <summary>
            /// Kept as a public field on a [Serializable] class so that field-based serializers
            /// such as Unity's JsonUtility can read and write it.
            /// </summary>
            public string extCode;
        }

        public GSChallengeMessages()
        {
        }

        /// <summary>
        /// Each line assigns with "=", so it replaces any listener set earlier for that message
        /// type instead of adding another one; if Init runs on a second instance, only that
        /// instance's handlers stay active.
        /// </summary>
        public void Init(GSChallenges gsChallenges)
        {
            ChallengeExpiredMessage.Listener = _GameSparksChallengeExpired;
            ChallengeAcceptedMessage.Listener = _GameSparksChallengeAccepted;
            ChallengeChangedMessage.Listener = _GameSparksChallengeChanged;
            ChallengeDeclinedMessage.Listener = _GameSparksChallengeDeclined;
            ChallengeWithdrawnMessage.Listener = _GameSparksChallengeWithdrawn;
            ChallengeIssuedMessage.Listener = _GameSparksChallengeIssued;
            ChallengeWonMessage.Listener = _GameSparksChallengeWon;
            ChallengeLostMessage.Listener = _GameSparksChallengeLost;
            ChallengeDrawnMessage.Listener = _GameSparksChallengeDrawn;
            ChallengeJoinedMessage.Listener = _GameSparksChallengeJoined;
            ChallengeStartedMessage.Listener = _GameSparksChallengeStarted;
        }

        /// <summary>
        /// Writes only the raw JSON of the message to the log; nothing is forwarded.
        /// </summary>
        internal void ReceivedMessage(GSMessage message)
        {
            M.Log("GS.ChallengeMessages", "ReceivedMessage\n" + message.JSONString);
        }

        private void _GameSparksChallengeStarted(ChallengeStartedMessage obj)
        {
            M.Log("GS.ChallengeMessages", "_GameSparksChallengeStarted");
            // The handler is reached through the GameSparksService singleton rather than through a
            // field of this class.
            Singleton<GameSparksService>.Instance.gsChallengesHandler.ChallengeStarted(obj);
        }

        private void _GameSparksChallengeJoined(ChallengeJoinedMessage obj)
        {
            M.Log("GS.ChallengeMessages", "_GameSparksChallengeJoined");
        }

        private void _GameSparksChallengeDrawn(ChallengeDrawnMessage obj)
        {
            M.Log("GS.ChallengeMessages", "_GameSparksChallengeDrawn");
        }

        private void _GameSparksChallengeLost(ChallengeLostMessage obj)
        {
            M.Log("GS.ChallengeMessages", "_GameSparksChallengeLost " + obj.ScriptData.JSON);
        }

        private void _GameSparksChallengeWon(ChallengeWonMessage obj)
        {
            M.Log("GS.ChallengeMessages", "_GameSparksChallengeWon " + obj.ScriptData.JSON);
        }

        private void _GameSparksChallengeIssued(ChallengeIssuedMessage obj)
        {
            M.Log("GS.ChallengeMessages", "_GameSparksChallengeIssued");
            // An issued challenge is handed on for acceptance at once; the player is not asked
            // first.
            Singleton<GameSparksService>.Instance.gsChallengesHandler.AcceptChallengeRequest(obj);
        }

        private void _GameSparksChallengeWithdrawn(ChallengeWithdrawnMessage obj)
        {
            M.Log("GS.ChallengeMessages", "_GameSparksChallengeWithdrawn");
        }

        private void _GameSparksChallengeDeclined(ChallengeDeclinedMessage obj)
        {
            M.Log("GS.ChallengeMessages", "_GameSparksChallengeDeclined");
        }

        private void _GameSparksChallengeChanged(ChallengeChangedMessage obj)
        {
            M.Log("GS.ChallengeMessages", "_GameSparksChallengeChanged");
        }

        private void _GameSparksChallengeAccepted(ChallengeAcceptedMessage obj)
        {
            M.Log("GS.ChallengeMessages", "_GameSparksChallengeAccepted");
        }

        private void _GameSparksChallengeExpired(ChallengeExpiredMessage obj)
        {
            M.Log("GS.ChallengeMessages", "_GameSparksChallengeExpired");
        }
    }
}
