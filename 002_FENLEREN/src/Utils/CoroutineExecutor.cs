/*
 * Lets code without its own component start coroutines on one shared instance, including timed
 * wait-act-wait-callback sequences; GlobalStopAllCoroutines cancels all of them together.
 */
using System;
using UnityEngine;
using System.Collections;

namespace FENLEREN.Utils
{
	public class CoroutineExecutor : Singleton<CoroutineExecutor>
	{
		public Coroutine StartRoutine(IEnumerator routine)
		{
			return StartCoroutine(routine);
		}

		public void DelayedExecute(Action action, float waitBefore, Action callback = null, float waitAfter = 0f)
		{
			StartCoroutine(_DelayedAction(action, waitBefore, callback, waitAfter));
		}

		public void GlobalStopAllCoroutines()
		{
			StopAllCoroutines();
		}

		IEnumerator _DelayedAction(Action action, float waitBefore, Action callback = null, float waitAfter = 0f)
		{
			yield return new WaitForSeconds(waitBefore);
			// A null action is skipped, but both waits still run before the callback.
			if(action != null) action();
			yield return new WaitForSeconds(waitAfter);
			if(callback != null) callback();
		}
	}
}
