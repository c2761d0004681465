/*
 * Ends the FeedbackAnimator animation on the animator's object as soon as the animator enters the
 * state this behaviour is attached to; leaving the state does nothing.
 */
using UnityEngine;
using Battleship.Feedback;

public class CoinAnimBehaviour : StateMachineBehaviour {
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        animator.GetComponent<FeedbackAnimator>().EndAnimation();
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

    }
}
