/*
 * Pulses an image as a feedback step. OnStart scales its RectTransform up to m_Scale over m_Time,
 * and the completion callback scales it back to one over the same time. The step finishes only
 * when the second tween completes, so a pulse lasts twice m_Time, for example 0.7 s for 0.35.
 */
using UnityEngine;
using UnityEngine.UI;
using Battleship.Feedback;
using Battleship.View;

namespace Battleship {
	public class FeedbackPulseImage : IFeedback
	{
		public delegate void Callback();
		public event Callback OnSwitchText;

	    UnityEngine.UI.Image m_Image;
	    LTDescr m_Tween;
		float m_Time;
		float m_Scale;
		bool m_Finished;

		public FeedbackPulseImage(UnityEngine.UI.Image image, float time, float scale)
		{
		    m_Image = image;
			m_Time = time;
			m_Scale = scale;
		}

		public void OnStart()
		{
			m_Finished = false;
			m_Tween = LeanTween.scale(m_Image.rectTransform, Vector2.one * m_Scale, m_Time).setOnComplete(this._ScaleUpComplete);
		}

		void _ScaleUpComplete()
		{
			m_Tween = null;
			// m_Tween is replaced with the scale-down tween, so OnEnd always cancels whichever
			// tween is running.
			m_Tween = LeanTween.scale(m_Image.rectTransform, Vector2.one, m_Time).setOnComplete(this._ScaleDownComplete);
		}

		void _ScaleDownComplete()
		{
			m_Tween = null;
			m_Finished = true;
		}

		public void OnEnd()
		{
			// Cancelling mid-pulse leaves the image at whatever scale the tween had reached, and
			// m_Finished stays false.
			if( m_Tween != null )
				LeanTween.cancel(m_Tween.id);
			m_Tween = null;
		}

		public void OnUpdate()
		{
		}

		public bool IsFinished()
		{
			return m_Finished;
		}

	}
}
