namespace FENLEREN.Debugging
{
	/// <summary>
	/// What a session's debug file holds.
	/// </summary>
	public enum EDebugFileTypes
	{
		TrackFile,
		JSON
	}
}
