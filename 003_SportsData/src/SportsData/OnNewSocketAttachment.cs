namespace SportsData
{
	/// <summary>
	/// Raised by a CombinedCharacterData when one of its sockets gets a new part (newPart, or
	/// null when a whole part set changed).
	/// </summary>
	public delegate void OnNewSocketAttachment(object sender, CharacterSocket newPart);
}
