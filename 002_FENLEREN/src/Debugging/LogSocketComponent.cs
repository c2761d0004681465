namespace FENLEREN.Debugging
{
	using UnityEngine;

	/// <summary>
	/// The scene's socket for sending log lines out (AppController's m_LogSocketComponent). Nothing
	/// in this copy sends through it: SocketLogHandler's sending is empty.
	/// </summary>
	public class LogSocketComponent : MonoBehaviour
	{
	}
}
