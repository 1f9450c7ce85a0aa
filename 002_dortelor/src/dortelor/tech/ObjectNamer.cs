/*
 * Renames a Unity object; calls compile away unless UNITY_EDITOR is defined.
 */
using UnityEngine;

namespace dortelor.tech
{
	public static class ObjectNamer
	{
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public static void SetName(UnityEngine.Object obj, string name)
		{
			obj.name = name;
		}
		
	}
}
