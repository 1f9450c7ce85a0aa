/*
 * Drives three particle effects for rain: screen splashes parented to a camera, falling rain, and
 * ground splashes. StartRain and StopRain play, or stop and clear, all three and record the state
 * in a flag. AttachToCamera reparents the screen container and, if rain is on, plays the effects
 * again. Each frame Update moves the rain container onto the attached camera and keeps the ground
 * container beneath it at height zero.
 */
using UnityEngine;

public class RainFXController : MonoBehaviour 
{
    [SerializeField] GameObject ScreenSplashContainer;
    [SerializeField] GameObject ScreenSplashFX;

    [SerializeField] GameObject RainContainer;
    [SerializeField] GameObject RainFX;

    [SerializeField] GameObject GroundSplashContainer;
    [SerializeField] GameObject GroundSplashFX;

    GameObject CameraAttached;
    bool IsRaining;

    const float GroundHeight = 0;
    
    void Start ()
    {
    }

    // Update is called once per frame
    void Update () 
    {
        if (CameraAttached != null)
        {
            RainContainer.transform.position = CameraAttached.transform.position;
            GroundSplashContainer.transform.position = new Vector3(CameraAttached.transform.position.x, 0, CameraAttached.transform.position.z);
            // Only yaw is kept, so the ground splashes stay level when the camera pitches: camera
            // angles (30, 90, 0) give (0, 90, 0).
            GroundSplashContainer.transform.rotation = Quaternion.Euler(new Vector3(0, CameraAttached.transform.rotation.eulerAngles.y, 0));
        }
    }

    public void StopRain()
    {
        ScreenSplashFX.GetComponent<ParticleSystem>().Stop();
        // Clear removes particles still alive, so drops vanish at once instead of finishing their
        // lifetime.
        ScreenSplashFX.GetComponent<ParticleSystem>().Clear();
        RainFX.GetComponent<ParticleSystem>().Stop();
        RainFX.GetComponent<ParticleSystem>().Clear();
        GroundSplashFX.GetComponent<ParticleSystem>().Stop();
        GroundSplashFX.GetComponent<ParticleSystem>().Clear();
        IsRaining = false;
    }

    public void StartRain()
    {
        ScreenSplashFX.GetComponent<ParticleSystem>().Play();
        RainFX.GetComponent<ParticleSystem>().Play();
        GroundSplashFX.GetComponent<ParticleSystem>().Play();
        IsRaining = true;
    }

    public void AttachToCamera(GameObject camera)
    {
        // A null camera stops Update from following but leaves the screen container under its
        // previous parent.
        CameraAttached = camera;
        if (camera != null)
        {
            ScreenSplashContainer.transform.parent = CameraAttached.transform;
            ScreenSplashContainer.transform.localPosition = Vector3.zero;
            ScreenSplashContainer.transform.localRotation = Quaternion.identity;
            ScreenSplashContainer.transform.localScale = Vector3.one;

            if (IsRaining)
            {
                ScreenSplashFX.GetComponent<ParticleSystem>().Play();
                RainFX.GetComponent<ParticleSystem>().Play();
                GroundSplashFX.GetComponent<ParticleSystem>().Play();
            }
        }
    }
}
