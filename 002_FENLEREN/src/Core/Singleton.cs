namespace FENLEREN
{
	using UnityEngine;

	/// <summary>
	/// Base of the app's single components. Instance finds the live one in the scene, or makes one
	/// on a new GameObject when there is none, so systems with no scene object (analytics,
	/// debugging, the coroutine host) come to life on first use. Subclasses keep their own Awake.
	/// </summary>
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T s_Instance;

		public static T Instance
		{
			get
			{
				// A destroyed instance compares equal to null, so a later call finds or makes a
				// new one.
				if (s_Instance == null)
				{
					s_Instance = FindObjectOfType<T>();

					if (s_Instance == null)
					{
						s_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
					}
				}

				return s_Instance;
			}
		}
	}
}
