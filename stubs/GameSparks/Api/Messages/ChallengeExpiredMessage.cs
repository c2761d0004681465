// Stands in for GameSparks' GameSparks.Api.Messages.ChallengeExpiredMessage (never sent by the stand-in).
namespace GameSparks.Api.Messages
{
    public class ChallengeExpiredMessage : ChallengeMessage<ChallengeExpiredMessage>
    {
    }
}
