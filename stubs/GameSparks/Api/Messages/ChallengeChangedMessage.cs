// Stands in for GameSparks' GameSparks.Api.Messages.ChallengeChangedMessage (never sent by the stand-in).
namespace GameSparks.Api.Messages
{
    public class ChallengeChangedMessage : ChallengeMessage<ChallengeChangedMessage>
    {
    }
}
