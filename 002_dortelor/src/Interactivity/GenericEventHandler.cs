namespace Interactivity
{
	/// <summary>
	/// An actor reports something that happened by name, e.g. "touchdown".
	/// </summary>
	public delegate void GenericEventHandler(string eventName);
}
