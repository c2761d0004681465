/*
 * Spins an image about its Z axis by m_Speed degrees on every physics step; Clockwise uses a
 * negative angle, because a positive Z rotation turns counterclockwise on screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI
{
	public class LoadingIcon : MonoBehaviour
	{
		#region Enums

		public enum Orientation
		{
			Clockwise,
			Counterclockwise
		}

		#endregion

		#region Unity Inspector Variables

		[SerializeField]
		private Orientation m_Orientation;

		[SerializeField]
		private float m_Speed;

		[SerializeField]
		private Image m_Icon;

		#endregion

		#region Unity Methods

		void FixedUpdate()
		{
			if (m_Icon != null)
			{
				m_Icon.transform.Rotate(Vector3.forward * m_Speed * (m_Orientation == Orientation.Clockwise ? -1 : 1));
			}
		}

		#endregion
	}
}
