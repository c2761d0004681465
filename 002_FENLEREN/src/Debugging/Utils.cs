namespace FENLEREN.Debugging
{
	using System.IO;
	using UnityEngine;

	public static class Utils
	{
		/// <summary>
		/// Appends to persistentDataPath/&lt;sessionId&gt;/&lt;fileName&gt;, creating folder and file when
		/// missing; every file type is written the same way.
		/// </summary>
		public static void AppendToFile(string sessionId, string fileName, string text, EDebugFileTypes type)
		{
			string folder = Path.Combine(Application.persistentDataPath, sessionId);
			Directory.CreateDirectory(folder);
			File.AppendAllText(Path.Combine(folder, fileName), text);
		}
	}
}
