// Stands in for GameSparks' GameSparks.Api.Messages.ChallengeWithdrawnMessage (never sent by the stand-in).
namespace GameSparks.Api.Messages
{
    public class ChallengeWithdrawnMessage : ChallengeMessage<ChallengeWithdrawnMessage>
    {
    }
}
