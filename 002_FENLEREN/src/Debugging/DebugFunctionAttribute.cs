namespace FENLEREN.Debugging
{
	using System;

	/// <summary>
	/// Add it to any method to make it appear inside the debugging infrastructure.
	/// 
	/// All other pre-requisites/checks apply, the attribute is actually just
	/// a flag to make it visible.
	/// </summary>
	[AttributeUsage( AttributeTargets.Method )]
	public class DebugFunctionAttribute : Attribute
	{
		private string m_Description;
		
		/// <summary>
		/// The description is stored as given, null included, and GetDescription returns it
		/// unchanged.
		/// </summary>
		public DebugFunctionAttribute( string description )
		{
			m_Description = description;
		}
		
		public string GetDescription()
		{
			return m_Description;
		}
	}
}
