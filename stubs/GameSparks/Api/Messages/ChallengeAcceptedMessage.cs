// Stands in for GameSparks' GameSparks.Api.Messages.ChallengeAcceptedMessage (never sent by the stand-in).
namespace GameSparks.Api.Messages
{
    public class ChallengeAcceptedMessage : ChallengeMessage<ChallengeAcceptedMessage>
    {
    }
}
