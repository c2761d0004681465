// Stands in for GameSparks' GameSparks.Api.Messages.ChallengeLostMessage (never sent by the stand-in).
namespace GameSparks.Api.Messages
{
    public class ChallengeLostMessage : ChallengeMessage<ChallengeLostMessage>
    {
    }
}
