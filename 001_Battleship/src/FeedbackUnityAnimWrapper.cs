/*
 * Plays a one-shot prefab animation. The constructor sets an arena-specific water texture and
 * disables the prefab's Animation and Animator components. OnStart instantiates the prefab as the
 * first sibling under the parent and enables the copy's Animators. OnUpdate finishes once no
 * Animator is still playing on layer 0. OnEnd clears the texture and destroys the instance after a
 * short coroutine delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Battleship.Feedback;
using Battleship.UI;
using FENLEREN.Utils;
using FENLEREN;

namespace Battleship
{
	public class FeedbackUnityAnimWrapper : IFeedback
	{
		private Animator[] 					m_Animators;
		
		private int 						m_AnimCount;
		
		private GameObject 					m_Object;
		
		private bool 						m_Finished;

		private GameObject					m_Prefab;

		private Transform					m_Parent;

	    private RawImage                    m_FgArenaWater;

		public FeedbackUnityAnimWrapper(GameObject prefab, Transform parent, string arenaId)
		{
			m_Prefab = prefab;
			m_Parent = parent;

            m_Finished = false;

            // The water texture name is built from the arena id with "Classic" removed, so
            // "ClassicArena2" loads "water_Arena2".
            Transform foregroundTransform = prefab.transform.Find("waterForegroundParent/waterForeground");
            if (foregroundTransform != null)
            {
                m_FgArenaWater = foregroundTransform.GetComponent<RawImage>();
                if (m_FgArenaWater != null)
                {
                    arenaId = arenaId.Replace("Classic", String.Empty);
                    string textureName = string.Format("water_{0}", arenaId);
                    Texture2D texture = ResourceManager.LoadResource<Texture2D>(textureName, "Textures/SinkPrefabs/");
                    m_FgArenaWater.texture = texture;
                }
            }

			// These changes apply to the prefab passed in, so each instance starts with these
			// components disabled. OnStart re-enables only the Animators.
			foreach (UnityEngine.Animation anim in prefab.GetComponentsInChildren<UnityEngine.Animation>())
			{
				anim.playAutomatically = false;
				anim.enabled = false;
			}
			
			foreach (Animator anim in prefab.GetComponentsInChildren<Animator>())
			{
				anim.enabled = false;
			}
		}
		
		public bool IsFinished()
		{ 
			return m_Finished;
		}

        public void OnEnd()
		{
		    if (m_FgArenaWater != null)
		    {
		        m_FgArenaWater.texture = null;
		    }
            m_FgArenaWater = null;

            CoroutineExecutor.Instance.StartCoroutine(DestroyObject());
		}

	    IEnumerator DestroyObject()
		{
            // wait for feedback animator to return it to pool
            yield return new WaitForSeconds(0.01f);

			GameObject.Destroy(m_Object);
		}
		
		public void OnStart()
		{
			m_Object = GameObject.Instantiate(m_Prefab, m_Parent);
			// As the first sibling, the instance is drawn beneath the parent's other UI children.
			m_Object.transform.SetAsFirstSibling();
			
			m_Animators = m_Object.GetComponentsInChildren<Animator>();
			m_AnimCount = m_Animators.Length;
			
			for (int i = 0; i < m_AnimCount; i ++)
			{
				m_Animators[i].enabled = true;
			}
		}
		
		public void OnUpdate()
		{
			for (int i = 0; i < m_AnimCount; i ++)
			{
				// Only layer 0 is checked. An Animator counts as playing while its speed is
				// positive and its normalized time is under 1. With no Animators, the first update
				// finishes.
				AnimatorStateInfo info = m_Animators[i].GetCurrentAnimatorStateInfo(0);
				if (info.speed > 0 && info.normalizedTime < 1)
				{
					m_Finished = false;
					return;
				}
			}
			
			m_Finished = true;
		}



	}
}
