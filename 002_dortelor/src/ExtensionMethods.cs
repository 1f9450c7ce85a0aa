using System.Collections;
using System.Collections.Generic;
using SportsData;
using UnityEngine;

/// <summary>
/// Shortcuts the scripts call on engine objects and on a few game types.
/// </summary>
public static class ExtensionMethods
{
	public static RectTransform RectTransform(this GameObject gameObject)
	{
		return gameObject.GetComponent<RectTransform>();
	}

	public static RectTransform RectTransform(this Component component)
	{
		return component.GetComponent<RectTransform>();
	}

	/// <summary>
	/// The descendant at the path name (as Transform.Find takes it), else the first descendant so
	/// named, depth first; null when there is none.
	/// </summary>
	public static Transform FindChildByName(this Transform transform, string name)
	{
		Transform child = transform.Find(name);
		return child != null ? child : transform.FindChildOnlyByName(name);
	}

	/// <summary>
	/// The first descendant (not the transform itself) with exactly this name, depth first; null
	/// when there is none.
	/// </summary>
	public static Transform FindChildOnlyByName(this Transform transform, string name)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (child.name == name)
			{
				return child;
			}

			Transform found = child.FindChildOnlyByName(name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// The shallowest descendant with this name; among equally deep ones the first in sibling
	/// order.
	/// </summary>
	public static Transform FindChildBreathFirstSearch(this Transform transform, string name)
	{
		Queue<Transform> open = new Queue<Transform>();
		open.Enqueue(transform);
		while (open.Count > 0)
		{
			Transform current = open.Dequeue();
			for (int i = 0; i < current.childCount; i++)
			{
				Transform child = current.GetChild(i);
				if (child.name == name)
				{
					return child;
				}
				open.Enqueue(child);
			}
		}
		return null;
	}

	/// <summary>
	/// True when the two values are at most tolerance apart.
	/// </summary>
	public static bool AlmostEquals(this float value, float other, float tolerance)
	{
		return Mathf.Abs(value - other) <= tolerance;
	}

	/// <summary>
	/// Fades the group's alpha from its current value to alpha over duration seconds, on a
	/// coroutine of host.
	/// </summary>
	public static Coroutine TweenAlpha(this CanvasGroup group, MonoBehaviour host, float alpha, float duration)
	{
		return host.StartCoroutine(TweenAlphaRoutine(group, alpha, duration));
	}

	private static IEnumerator TweenAlphaRoutine(CanvasGroup group, float alpha, float duration)
	{
		float start = group.alpha;
		float elapsed = 0f;
		while (elapsed < duration)
		{
			group.alpha = Mathf.Lerp(start, alpha, elapsed / duration);
			yield return null;
			elapsed += Time.deltaTime;
		}
		group.alpha = alpha;
	}

	/// <summary>
	/// Plays the clip and ends when it has played. With useTimeScale false the clip runs on real
	/// time, so a slowed or paused game does not hold it.
	/// </summary>
	public static IEnumerator Play(this Animation animation, string clipName, bool useTimeScale)
	{
		AnimationState state = animation[clipName];
		if (!useTimeScale && Time.timeScale > 0f)
		{
			state.speed = 1f / Time.timeScale;
		}

		animation.Play(clipName);
		while (animation.IsPlaying(clipName))
		{
			yield return null;
		}
	}

	/// <summary>
	/// The rank's name in the player's language (category "Ranks").
	/// </summary>
	public static string ToLocString(this ItemRank rank)
	{
		string key;
		switch (rank)
		{
			case ItemRank.Bronze: key = "Bronze"; break;
			case ItemRank.Silver: key = "Silver"; break;
			case ItemRank.Gold: key = "Gold"; break;
			case ItemRank.Platinum: key = "Platinum"; break;
			case ItemRank.AllStar: key = "AllStar"; break;
			case ItemRank.Superstar: key = "Superstar"; break;
			case ItemRank.Champion: key = "Champion"; break;
			case ItemRank.Legend: key = "Legend"; break;
			default: return string.Empty;
		}
		return LocalizationHelper.Localize(key, "Ranks", key);
	}

	/// <summary>
	/// The term key's text in the given category.
	/// </summary>
	public static string Localize(this string key, string category)
	{
		return LocalizationHelper.Localize(key, category);
	}

	/// <summary>
	/// The tuning colour as an engine colour.
	/// </summary>
	public static Color ToUnityColor(this ColorData color)
	{
		return ImageCombiner.ToUnityColor(color);
	}

	/// <summary>
	/// The colour's red, green and blue as x, y and z.
	/// </summary>
	public static Vector3 ToVector(this Color color)
	{
		return new Vector3(color.r, color.g, color.b);
	}

	/// <summary>
	/// An opaque colour with x, y and z as red, green and blue.
	/// </summary>
	public static Color ToColor(this Vector3 vector)
	{
		return new Color(vector.x, vector.y, vector.z);
	}
}
