// Stands in for GameSparks' challenge messages: each kind keeps its own static Listener.
using System;
using GameSparks.Api.Types;
using Newtonsoft.Json.Linq;

namespace GameSparks.Api.Messages
{
    public abstract class ChallengeMessage<T> : GSMessage where T : ChallengeMessage<T>
    {
        public static Action<T> Listener;

        public Challenge Challenge
        {
            get { return new Challenge(BaseData.m_Data["challenge"] as JObject); }
        }
    }
}
