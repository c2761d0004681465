// Stands in for GameSparks' GameSparks.Api.Requests.AcceptChallengeRequest: accepting a challenge another player issued.
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class AcceptChallengeRequest : GSTypedRequest<AcceptChallengeRequest, AcceptChallengeResponse>
    {
        public AcceptChallengeRequest() : base(".AcceptChallengeRequest")
        {
        }

        public AcceptChallengeRequest SetChallengeInstanceId(string challengeInstanceId)
        {
            return _Set("challengeInstanceId", challengeInstanceId);
        }
    }
}
