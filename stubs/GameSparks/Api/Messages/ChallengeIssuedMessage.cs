// Stands in for GameSparks' GameSparks.Api.Messages.ChallengeIssuedMessage (never sent by the stand-in).
namespace GameSparks.Api.Messages
{
    public class ChallengeIssuedMessage : ChallengeMessage<ChallengeIssuedMessage>
    {
    }
}
