// Stands in for GameSparks' GameSparks.Api.Messages.ChallengeDrawnMessage (never sent by the stand-in).
namespace GameSparks.Api.Messages
{
    public class ChallengeDrawnMessage : ChallengeMessage<ChallengeDrawnMessage>
    {
    }
}
