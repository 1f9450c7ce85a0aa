/*
 * Builds physics colliders on a character rig according to Type. Capsule puts one capsule on the
 * joint named by ROOT_JOINT_NAME. Colliders searches the child called skeleton for bones whose
 * names hash to an entry of boneHashCodes, giving each a capsule (a sphere for the head) and the
 * root an optional box. ApplyType is the entry point: it calls Reset to destroy every collider
 * under this transform first, so applying again does not stack colliders. The colliders array and
 * rootBox remember what was built or adopted so it can be removed later.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// skeletonColliders. 
/// 
/// Uses the Skeleton associated to a character and maps colliders to
/// its bones.
/// </summary>
public class skeletonColliders : MonoBehaviour {
    private const string ROOT_JOINT_NAME = "root_JNT";

    private const bool jointEnabledDefault = true;

    private const float rootOffsetYDefault = 0.23f;
    private const float headOffsetYDefault = 0.18f;
    private const float headOffsetZDefault = 0.03f;
    private const float shoulderOffsetYDefault = 0.07f;
    private const float elbowOffsetYDefault = 0.25f;
    private const float kneeOffsetYDefault = 0.19f;
    
    private const float rootRadiusDefault = 0.21f;
    private const float rootHeightDefault = 0.8f;
    private const float headRadiusDefault = 0.31f;
    private const float shoulderRadiusDefault = 0.09f;
    private const float shoulderHeightDefault  = 0.43f;
    private const float elbowRadiusDefault = 0.09f;
    private const float elbowHeightDefault  = 0.5f;
    private const float kneeRadiusDefault = 0.1f;
    private const float kneeHeightDefault  = 0.5f;

    private const bool boxColliderEnabledDefault = false;
    private const float boxOffsetYDefault = 0.3f;
    private const float boxSizeXZDefault = 1f;
    private const float boxSizeYDefault = 1.25f;

    private const float scaleDefault = 0.1f;
    private const bool scaleByBoneLengthDefault = false;

    private const uint collidersCount = 9;
    public  bool CreateOnEnable  = false;
    public  bool DrawBones       = false;   
	public  bool box_Collider    = false;

    /// <summary>
    /// Count has no case in ApplyType, so choosing it only clears colliders through Reset.
    /// </summary>
    public enum PhysicsType { None, Capsule, Colliders, Count};
    public  PhysicsType Type       = PhysicsType.None;

    /// <summary>
    /// Slot i holds the collider for boneHashCodes[i], whether it was added here or found on the
    /// bone. removeCollidersHelper destroys every filled slot and skips empty ones across all
    /// collidersCount entries.
    /// </summary>
    private Collider[] colliders;
    private BoxCollider rootBox;

    private int headJointHashCode = "head_JNT".GetHashCode();
    private int rootJointHashCode = ROOT_JOINT_NAME.GetHashCode();

    public  Vector3 box_offset = new Vector3(0, boxOffsetYDefault, 0);
    public  Vector3 box_size   = new Vector3(boxSizeXZDefault, boxSizeYDefault, boxSizeXZDefault);

    public  bool  root_JNT     = jointEnabledDefault;
    public  Vector3  rootOffset = new Vector3(0, rootOffsetYDefault, 0);
    [Range(.05f, .3f)]
    public  float  rootRadius   = rootRadiusDefault;
    [Range(.05f, 1.5f)]
    public  float  rootHeight   = rootHeightDefault;

    public  bool head_JNT     = jointEnabledDefault;
    public  Vector3  headOffset = new Vector3(0, headOffsetYDefault, headOffsetZDefault);
    [Range(.05f, .75f)]
    public  float  headRadius   = headRadiusDefault;
    
    public  bool  shoulder_JNT = jointEnabledDefault;
    public  Vector3  shoulderOffset = new Vector3(0, shoulderOffsetYDefault, 0);
    [Range(.04f, .2f)]
    public  float  shoulderRadius = shoulderRadiusDefault;
    [Range(.05f, 1f)]
    public  float  shoulderHeight = shoulderHeightDefault;
    
    public  bool  elbow_JNT = jointEnabledDefault;
    public  Vector3  elbowOffset = new Vector3(0, elbowOffsetYDefault, 0);
    [Range(.04f, .2f)]
    public  float  elbowRadius = elbowRadiusDefault;
    [Range(.05f, 1f)]
    public  float  elbowHeight = elbowHeightDefault;

    public  bool  knee_JNT = jointEnabledDefault;
    public  Vector3  kneeOffset = new Vector3(0, kneeOffsetYDefault, 0);
    [Range(.04f, .2f)]
    public  float  kneeRadius = kneeRadiusDefault;
    [Range(.05f, 1f)]
    public  float  kneeHeight = kneeHeightDefault;

    /// <summary>
    /// Order matters: each index selects the matching entry of the size, height, offset and
    /// jointEnabled arrays in populateColliders and the slot in colliders. Left and right sides
    /// share one setting.
    /// </summary>
    private List<int> boneHashCodes = new List<int>{
        (ROOT_JOINT_NAME).GetHashCode(),
        ("head_JNT").GetHashCode(),
        ("Rshoulder_JNT").GetHashCode(),
        ("Lshoulder_JNT").GetHashCode(),
        ("Relbow_JNT").GetHashCode(),
        ("Lelbow_JNT").GetHashCode(),
        ("Rknee_JNT").GetHashCode(), 
        ("Lknee_JNT").GetHashCode()};

    public  float CapsuleTypeRadius = 1f;
    public  float CapsuleTypeHeight = 2f;
    public  Vector3 CapsuleTypeOffset = Vector3.zero;
    /// <summary>
    /// This holds the capsule made for the Capsule type, so RemoveCapsule can destroy it without
    /// searching.
    /// </summary>
    private Component cachedCapsuleType;

    /// <summary>
    /// CapsuleCollider.direction uses 0, 1 and 2 for X, Y and Z, so 1 aligns the capsule with the
    /// joint's Y axis.
    /// </summary>
    private const int  Y_AXIS_DIRECTION = 1;
        
    public void ApplyType() {
        // Clearing first means that switching Type, or applying twice, leaves only the colliders
        // for the current choice.
        Reset();
        switch (Type)
        {
            case PhysicsType.None: break;
            case PhysicsType.Colliders: populateColliders() ; break;

            case PhysicsType.Capsule:
                PopulateRootJNTCapsule();
                break;
        }
    }

    public void Reset() {
        
        // The true argument includes inactive children, so colliders on disabled bones go as well.
        // Every collider under this transform is removed, not only those made here.
        Collider[] allColliders = transform.GetComponentsInChildren<Collider>(true);
        foreach (Collider c in allColliders)
        {
            GameObject.DestroyImmediate(c);
        }
        cachedCapsuleType = null;
        colliders = null;
        rootBox =  null;
    }

    void PopulateRootJNTCapsule()
    {
        Debug.Assert(Type == PhysicsType.Capsule);
        Transform midSpine = transform.FindChildByName(ROOT_JOINT_NAME);
        if (midSpine != null)
        {
            CapsuleCollider capsuleTypeColl = midSpine.gameObject.AddMissingComponent<CapsuleCollider>();
            cachedCapsuleType = capsuleTypeColl;
            capsuleTypeColl.radius = CapsuleTypeRadius;
            capsuleTypeColl.height = CapsuleTypeHeight;
            capsuleTypeColl.center = CapsuleTypeOffset;
            capsuleTypeColl.direction = Y_AXIS_DIRECTION;
        }
    }

    void RemoveCapsule()
    {
        Debug.Assert(Type == PhysicsType.Capsule);
        // When no capsule is cached, it is looked up on the root joint again before being
        // destroyed.
        if (cachedCapsuleType == null)
        {
            Transform midSpine = transform.FindChildByName(ROOT_JOINT_NAME);
            if (midSpine != null)
            {
                cachedCapsuleType = midSpine.gameObject.GetComponent<CapsuleCollider>();
            }
        }
        if (cachedCapsuleType != null)
        {
            DestroyImmediate(cachedCapsuleType);
            cachedCapsuleType = null;
        }
    }

    private void populateColliders() {

        // These are parallel arrays in boneHashCodes order. For example, a bone named Relbow_JNT
        // matches index 4 and gets elbowRadius, elbowHeight, elbowOffset and elbow_JNT. The head's
        // height is 0 because it gets a SphereCollider.
        float[] size    = new float[] {
            rootRadius,     headRadius,     shoulderRadius,     shoulderRadius, 
            elbowRadius,    elbowRadius,    kneeRadius,         kneeRadius};

        float[] height  = new float[] {
            rootHeight,     0,              shoulderHeight,     shoulderHeight, 
            elbowHeight,    elbowHeight,    kneeHeight,         kneeHeight};

        Vector3[] offset = new Vector3[] { 
             rootOffset,    headOffset,     shoulderOffset,    shoulderOffset, 
             elbowOffset,   elbowOffset,    kneeOffset,         kneeOffset};

        bool[] jointEnabled = new bool[] {
            root_JNT,       head_JNT,       shoulder_JNT,       shoulder_JNT,
            elbow_JNT,      elbow_JNT,      knee_JNT,           knee_JNT};

        // After ApplyType's Reset, colliders and rootBox are already null, so this step does
        // nothing on that path.
        removeCollidersHelper();

        if (colliders == null) {
            colliders = new Collider[collidersCount];
        }
       
        // Without a skeleton child the method returns with the colliders array allocated but
        // empty.
        Transform root = transform.FindChildOnlyByName("skeleton");
        if(root == null) return;
        List<Transform> allBones = new List<Transform>();
        // The true argument includes inactive bones, and the list also contains root itself.
        root.GetComponentsInChildren(true, allBones);

        foreach (Transform obj in allBones) {

            int index = boneHashCodes.FindIndex(x => x == obj.name.GetHashCode());
            if (index >= 0) {

                Collider c = obj.GetComponent<Collider>();

                // Root JNT
                if ((obj.name).GetHashCode() == rootJointHashCode)
                {
                    // The root checks only for an existing capsule, so another collider type on it
                    // does not block adding one. If a capsule exists or root_JNT is off, the slot
                    // takes c, which is that capsule or null.
                    c = obj.GetComponent<CapsuleCollider>();
                    if (root_JNT && c == null)
                    {
                        CapsuleCollider capJoint = obj.gameObject.AddComponent<CapsuleCollider>();
                        colliders[index] = capJoint;
                        capJoint.radius = size[index];
                        capJoint.height = height[index];
                        capJoint.center = offset[index];
                    }
                    else
                    {
                        colliders[index] = c;
                    }

                    // The box follows the same rule. It is added when box_Collider is set and none
                    // exists; otherwise any existing box is adopted, so the next rebuild removes
                    // it even with box_Collider off.
                    BoxCollider bc = obj.GetComponent<BoxCollider>();
                    if (box_Collider && bc == null)
                    {
                        rootBox = obj.gameObject.AddComponent<BoxCollider>();
                        rootBox.size = box_size;
                        rootBox.center = box_offset;
                    }
                    else
                    {
                        rootBox = bc;
                    }
                }
                else if (c == null && jointEnabled[index])
                {
									if((obj.name).GetHashCode() == headJointHashCode) {
										SphereCollider headCap = obj.gameObject.AddComponent<SphereCollider>();
										colliders[index] = headCap;
										headCap.radius = size[index];
										headCap.center = offset[index];
									}
									else
									{
										CapsuleCollider spCap = obj.gameObject.AddComponent<CapsuleCollider>();
										colliders[index] = spCap;
										spCap.radius = size[index];
										spCap.height = height[index];
										spCap.center = offset[index];
                                    }
                }
                else
                {
                    // An existing collider on the bone is adopted into the slot, so the next
                    // removeCollidersHelper destroys it. A disabled joint with no collider leaves
                    // the slot null.
                    colliders[index] = c;
                }
            }
        }
    }

	void removeCollidersHelper() {
        if (colliders != null) {
			for (int i = 0; i < collidersCount; i++) {
				if (colliders[i] != null) {
					DestroyImmediate(colliders[i]);
					colliders[i] = null;
				}
			}
		}

		// rootBox can be a box this component added or one it adopted from the root bone.
		if (rootBox != null) {
			DestroyImmediate(rootBox);
			rootBox = null;
		}
	}
}
