/*
 * Copies projection, viewport, occlusion and HDR settings from SourceCamera onto this object's
 * camera at Start and every LateUpdate, in edit mode too, so the two cameras render with matching
 * setups.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class SyncCameras : MonoBehaviour
{
    [SerializeField]
    private Camera SourceCamera;
    void Start()
    {
        PerformSync();
    }
    /// <summary>
    /// Runs after every Update, so changes made to the source camera during Update are copied in
    /// the same frame.
    /// </summary>
    void LateUpdate()
    {
        PerformSync();
    }

    void PerformSync()
    {
        camera.orthographic = SourceCamera.orthographic;
        camera.orthographicSize = SourceCamera.orthographicSize;
        camera.fieldOfView = SourceCamera.fieldOfView;
        camera.nearClipPlane = SourceCamera.nearClipPlane;
        camera.farClipPlane = SourceCamera.farClipPlane;
        camera.rect = SourceCamera.rect;
        camera.useOcclusionCulling = SourceCamera.useOcclusionCulling;
        camera.hdr = SourceCamera.hdr;
    }
}
