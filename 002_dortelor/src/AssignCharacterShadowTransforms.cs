/*
 * Each frame, copies the world positions of four assigned transforms into vectors on this object's
 * material, so its shader can read where the legs, pelvis and head are.
 */
using UnityEngine;


    public class AssignCharacterShadowTransforms : MonoBehaviour
    {
        public Transform LeftLeg;
        public Transform RightLeg;
        public Transform Pelvis;
        public Transform Head;
        /// <summary>
        /// Sent in place of any unassigned transform so the shader still gets a value, at (1000,
        /// 1000, 1000).
        /// </summary>
        private readonly Vector3 OFFSCREEN_POSITION = new Vector3(1000f, 1000f, 1000f);

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

            this.renderer.material.SetVector("_LeftLeg", (LeftLeg != null ? LeftLeg.transform.position : OFFSCREEN_POSITION));
            this.renderer.material.SetVector("_RightLeg", (RightLeg != null ? RightLeg.transform.position : OFFSCREEN_POSITION));
            this.renderer.material.SetVector("_Pelvis", (Pelvis != null ? Pelvis.transform.position : OFFSCREEN_POSITION));
            this.renderer.material.SetVector("_Head", (Head != null ? Head.transform.position : OFFSCREEN_POSITION));

        }
    }
