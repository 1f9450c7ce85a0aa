using UnityEngine;

/// <summary>
/// Helpers on GameObject the game's scripts call as methods of the object.
/// </summary>
public static class GameObjectExtensions
{
	/// <summary>
	/// The object's component of type T, added first when it has none.
	/// </summary>
	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		T component = go.GetComponent<T>();
		if (component == null)
			component = go.AddComponent<T>();
		return component;
	}
}
