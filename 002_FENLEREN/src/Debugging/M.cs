namespace FENLEREN.Debugging
{
	using System;

	/// <summary>
	/// The app's logger: every line is "[tag] message" on the console, warnings and errors marked as
	/// such. It does not go through Unity's logger, which AppController turns off.
	/// </summary>
	public static class M
	{
		/// <summary>
		/// Starts the debugging system (session id, tracking file) so it is ready before the first
		/// scene's Start.
		/// </summary>
		public static void Init()
		{
			_ = Singleton<DebugSystem>.Instance;
		}

		public static void Log(string tag, object message)
		{
			_Write(string.Empty, tag, message);
		}

		public static void LogF(string tag, string format, params object[] args)
		{
			_Write(string.Empty, tag, string.Format(format, args));
		}

		public static void LogWarning(string tag, object message)
		{
			_Write("Warning: ", tag, message);
		}

		public static void LogWarningF(string tag, string format, params object[] args)
		{
			_Write("Warning: ", tag, string.Format(format, args));
		}

		public static void LogError(string tag, object message)
		{
			_Write("Error: ", tag, message);
		}

		public static void LogErrorF(string tag, string format, params object[] args)
		{
			_Write("Error: ", tag, string.Format(format, args));
		}

		/// <summary>
		/// The context object only names where the error comes from.
		/// </summary>
		public static void LogErrorF(string tag, UnityEngine.Object context, string format, params object[] args)
		{
			_Write("Error: ", tag, context.name + ": " + string.Format(format, args));
		}

		private static void _Write(string level, string tag, object message)
		{
			Console.WriteLine("[" + tag + "] " + level + message);
		}
	}
}
