using UnityEngine;

/// <summary>
/// A loaded player model. cacheName is the player template it was loaded for; the model manager
/// keeps and reuses models under that name.
/// </summary>
public class CharacterModel : MonoBehaviour
{
	public string cacheName;
}
