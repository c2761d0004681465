/*
 * Completes on its first check without any effect; the ship argument is not kept.
 */
using Battleship.Data;
using Battleship.Feedback;
using UnityEngine;

public class FeedbackSinkShip : IFeedback
{
    public FeedbackSinkShip(Battleship.Data.Ship ship)
    {
    }

    public bool IsFinished()
    {
        return true;
    }

    public void OnEnd()
    {
    }

    public void OnStart()
    {
    }

    public void OnUpdate()
    {
    }
}
