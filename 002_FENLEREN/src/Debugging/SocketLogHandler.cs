/*
 * A log handler whose LogType overload converts the type to its name and forwards to the string
 * overload. OnEnabled reacts only when given this class's type name.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace FENLEREN.Debugging
{
	public class SocketLogHandler : ILogHandler
	{
		private bool m_Authenticated = false;
		private Dictionary<string, string> m_AuthenticationData;
		private bool m_Initialized = false;
		private string m_PendingScreenshot = string.Empty;

		public SocketLogHandler()
		{
		}

		public void OnEnabled(string handler, bool enabled)
		{
			// GetType().ToString() yields the namespace-qualified name, so callers must pass
			// "FENLEREN.Debugging.SocketLogHandler".
			if (handler == GetType().ToString()) {
				if (enabled) {
				}
			}
		}

		public void Log(string log, string stack, LogType type)
		{
			Log(log, stack, type.ToString());
		}

		public void Log(string log, string stack, string type)
		{
		}

		private void _SendScreenshot()
		{
		}

		public void Update()
		{
		}

		private bool _CanSend()
		{
			return false;
		}

		private string _EscapeNewlines(string input)
		{
			// Makes a message single-line: "a\r\nb" becomes a, backslash-r, backslash-n, b as
			// literal characters.
			return input.Replace("\n", "\\n").Replace("\r", "\\r");
		}
	}
}
