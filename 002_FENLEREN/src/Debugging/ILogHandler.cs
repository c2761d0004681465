namespace FENLEREN.Debugging
{
	using UnityEngine;

	/// <summary>
	/// A destination for log lines, such as SocketLogHandler; not Unity's ILogHandler.
	/// </summary>
	public interface ILogHandler
	{
		void OnEnabled(string handler, bool enabled);

		void Log(string log, string stack, LogType type);

		void Log(string log, string stack, string type);

		void Update();
	}
}
