namespace FENLEREN.Analytics
{
	using System.Collections.Generic;
	using System.Text;

	/// <summary>
	/// A named event with its parameters, built fluently:
	/// new AnalyticsEvent("GameStart").AddParameter("Mode", "Classic").AddParameter("Rank", 3).
	/// </summary>
	public class AnalyticsEvent
	{
		private string m_Name;
		protected Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

		public AnalyticsEvent(string name)
		{
			m_Name = name;
		}

		public AnalyticsEvent AddParameter(string key, string value)
		{
			m_Parameters[key] = value;
			return this;
		}

		public AnalyticsEvent AddParameter(string key, int value)
		{
			m_Parameters[key] = value;
			return this;
		}

		/// <summary>
		/// Gives e.g. "GameStart {Mode: Classic, Rank: 3}".
		/// </summary>
		public override string ToString()
		{
			var text = new StringBuilder(m_Name).Append(" {");
			string separator = string.Empty;

			foreach (var parameter in m_Parameters)
			{
				text.Append(separator).Append(parameter.Key).Append(": ").Append(parameter.Value);
				separator = ", ";
			}

			return text.Append("}").ToString();
		}
	}
}
