/*
 * Holds a serialized list of decorator entries, each pairing a prefab and an attachment bone name
 * with animation clips, and looks them up by clip name or prefab name through a lazily found scene
 * instance.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using dortelor.tech;

public class PoseDecoratorManager : MonoBehaviour
{

	[SerializeField]
	public PoseDecorator[] PoseDecorators;

	private static PoseDecoratorManager _instance;
	public static PoseDecoratorManager instance {
		get {
			if (_instance != null) {
				return _instance;
			}

			_instance = FindObjectOfType (typeof(PoseDecoratorManager)) as PoseDecoratorManager;
			Debug.Assert(_instance != null, "Missing Pose Decorator Manager!");
			return _instance;
		}
	}

	public List<PoseDecorator> getDecoratorsForPose(string pose){
		List<PoseDecorator> ret = new List<PoseDecorator>();

		foreach(PoseDecorator pd in PoseDecorators){
			// A decorator is added once per matching clip, so duplicate clip names in its poses
			// add it more than once.
			foreach(AnimationClip ac in pd.poses){
				if(ac.name == pose){
					ret.Add(pd);
				}
			}
		}

		return ret;
	}

	public PoseDecorator getDecoratorForDecoName(string Decorator){
		foreach(PoseDecorator pd in PoseDecorators){
			if(pd.decoPrefab.name == Decorator){
				return pd;
			}
		}
		return null;
	}

	[System.Serializable]
	public class PoseDecorator {
		public GameObject decoPrefab;
		public string attachmentBone;
		public AnimationClip[] poses; 
	}
	
}
