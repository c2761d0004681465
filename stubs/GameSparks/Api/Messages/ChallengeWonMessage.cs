// Stands in for GameSparks' GameSparks.Api.Messages.ChallengeWonMessage (never sent by the stand-in).
namespace GameSparks.Api.Messages
{
    public class ChallengeWonMessage : ChallengeMessage<ChallengeWonMessage>
    {
    }
}
