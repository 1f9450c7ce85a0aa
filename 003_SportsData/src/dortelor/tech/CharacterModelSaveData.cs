/*
 * Serializable asset holding a mesh and an array of bone names.
 */
using UnityEngine;

namespace dortelor.tech
{
	[System.Serializable]
	public class CharacterModelSaveData : ScriptableObject 
	{
		[SerializeField]
		public string[] boneNames;
		[SerializeField]
		public Mesh mesh;
	}
}
