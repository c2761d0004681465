namespace Battleship.Feedback
{
    /// <summary>
    /// One step of the visual feedback that FeedbackController runs in turn: OnStart once, OnUpdate each
    /// frame until IsFinished, then OnEnd. OnEnd may also come for a step that never started, or twice.
    /// </summary>
    public interface IFeedback
    {
        void OnStart();

        void OnUpdate();

        void OnEnd();

        bool IsFinished();
    }
}
