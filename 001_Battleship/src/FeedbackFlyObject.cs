/*
 * Moves a GameObject in a straight line between two local positions over a set time, driven by a 0
 * to 1 LeanTween value, and finishes when that tween completes. OnEnd cancels a tween that is
 * still running. By default OnEnd also destroys the object, so the feedback owns it unless the
 * caller passes false.
 */
using Battleship.Feedback;
using UnityEngine;

namespace Battleship
{
    public class FeedbackFlyObject : IFeedback
    {
        private GameObject m_GameObject;
        private Vector2 m_From;
        private Vector2 m_To;
        private float m_Time;
        private LTDescr m_Tween;
        private bool m_Finished;
        /// <summary>
        /// When true, OnEnd destroys m_GameObject even if the flight was cut short.
        /// </summary>
        private bool m_TransferGameObjectOwnership;

        public FeedbackFlyObject(GameObject gameObject,
            Vector2 from,Vector2 to,float time,  bool transferGameObjectOwnership = true)
        {
            m_GameObject = gameObject;
            m_From = from;
            m_To = to;
            m_Time = time;
            m_TransferGameObjectOwnership = transferGameObjectOwnership;
            m_Finished = false;
        }

        public void OnStart()
        {
            m_Tween = LeanTween.value(0.0f, 1.0f, m_Time)
            .setOnUpdate(_UpdateAnim)
                .setOnComplete(_AnimComplete);
        }

        private void _UpdateAnim(float t)
        {
            // Linear interpolation: from (0,0) to (100,50), t = 0.4 gives (40,20).
            Vector2 pos = m_From + ((m_To - m_From) * t);
            m_GameObject.transform.localPosition = pos;
        }

        private void _AnimComplete()
        {
            m_Finished = true;
            // Cleared so that OnEnd sees no running tween to cancel.
            m_Tween = null;
        }

        public void OnUpdate()
        {
        }
        public void OnEnd()
        {
            if (m_Tween != null)
            {
                LeanTween.cancel(m_Tween.id);
            }
            m_Tween = null;

            if (m_TransferGameObjectOwnership)
            {
                GameObject.Destroy(m_GameObject);
            }
        }
        public bool IsFinished()
        {
            return m_Finished;
        }
    }
}
