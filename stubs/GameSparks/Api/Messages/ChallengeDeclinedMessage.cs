// Stands in for GameSparks' GameSparks.Api.Messages.ChallengeDeclinedMessage (never sent by the stand-in).
namespace GameSparks.Api.Messages
{
    public class ChallengeDeclinedMessage : ChallengeMessage<ChallengeDeclinedMessage>
    {
    }
}
