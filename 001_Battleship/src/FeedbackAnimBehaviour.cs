/*
 * Ends the FeedbackAnimator animation when the animator re-enters this state after having left it:
 * exiting sets a flag and the next entry consumes it, so the very first entry is ignored.
 */
using UnityEngine;
using Battleship.Feedback;

public class FeedbackAnimBehaviour : StateMachineBehaviour
{
    bool m_AnimFinished;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_AnimFinished)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);
            animator.GetComponent<FeedbackAnimator>().EndAnimation();
            m_AnimFinished = false;
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        m_AnimFinished = true;
    }
}
