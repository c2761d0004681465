// Stands in for GameSparks' GameSparks.Api.Types.Challenge: a challenge as a message names it.
using GameSparks.Core;
using Newtonsoft.Json.Linq;

namespace GameSparks.Api.Types
{
    public class Challenge : GSData
    {
        internal Challenge(JObject data) : base(data)
        {
        }

        public string ChallengeId
        {
            get { return GetString("challengeId"); }
        }
    }
}
