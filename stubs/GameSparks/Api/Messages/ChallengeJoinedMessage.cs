// Stands in for GameSparks' GameSparks.Api.Messages.ChallengeJoinedMessage (never sent by the stand-in).
namespace GameSparks.Api.Messages
{
    public class ChallengeJoinedMessage : ChallengeMessage<ChallengeJoinedMessage>
    {
    }
}
