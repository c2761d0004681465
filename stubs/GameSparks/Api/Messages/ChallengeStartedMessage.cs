// Stands in for GameSparks' GameSparks.Api.Messages.ChallengeStartedMessage (never sent by the stand-in).
namespace GameSparks.Api.Messages
{
    public class ChallengeStartedMessage : ChallengeMessage<ChallengeStartedMessage>
    {
    }
}
