/*
 * Wraps an Animator so a one-shot animation can run as a feedback step. OnStart plays the stored
 * animation state and marks it unfinished. EndAnimation then returns the object to the pool or
 * destroys it, and marks the step finished.
 */
using Battleship.View;
using UnityEngine;
using Battleship.Data;
using Battleship.UI.VFX;

namespace Battleship.Feedback {
	public class FeedbackAnimator : MonoBehaviour, IFeedback
	{
		bool m_Finished;
		bool m_DestroyOnEnd = false;
		string m_AnimName = string.Empty;
		bool m_ReturnToPool = true;

		public bool IsFinished()
		{
			return m_Finished;
		}

		public void OnEnd()
		{
		}

		public void OnStart()
		{
			m_Finished = false;
			if (m_AnimName != null) {
				this.GetComponent<Animator>().Play (m_AnimName);
			}
		}
		public void OnUpdate()
		{
		}

		public void EndAnimation()
		{
			if (m_ReturnToPool) {
				this.transform.SetParent (null);
				ObjectPoolManager.ReturnObjectToPool (this.gameObject);
			} else if (m_DestroyOnEnd) {
				Destroy (this.gameObject);
			}
			m_Finished = true;
		}
		public void SetReturnToPool(bool v, bool destroyOnEnd = true)
		{
			m_ReturnToPool = v;
			// Pooling wins over destroying: SetReturnToPool(true, true) leaves m_DestroyOnEnd
			// false. SetReturnToPool(false) with the default argument makes EndAnimation destroy
			// the object.
			m_DestroyOnEnd = v ? false : destroyOnEnd;
		}
		public void SetAnimName(string animName)
		{
			m_AnimName = animName;
		}

	}
}
