namespace SportsData
{
	/// <summary>
	/// Raised by a CharacterSocket when a part is attached to it; e.socket is the socket.
	/// </summary>
	public delegate void NewSocketAttachment(object sender, NewSocketEventArgs e);
}
