/*
 * Plays or stops one of several particle systems chosen by index; an index outside the array does
 * nothing. Before playing, the system can be moved to a named child found under this object.
 */
using UnityEngine;

public class TriggerParticleSystemMulti : MonoBehaviour
{
    public ParticleSystem[] system_to_trigger;
    public string[] childNodes;
    public void playParticleSystem(int ind = 0)
    {
        if (ind >= 0 && system_to_trigger.Length > 0 && ind < system_to_trigger.Length)
        {
            // An absent or empty name for that index, or a name not found, leaves the system where
            // it is.
            if (childNodes != null && ind < childNodes.Length && childNodes[ind] != string.Empty)
            {
                var child = Interactivity.Util.FindChildRecursive(transform, childNodes[ind]);
                if (child != null)
                {
                    system_to_trigger[ind].transform.position = child.position;
                }
            }

            // Clearing first makes the effect restart from no particles instead of adding to live
            // ones.
            system_to_trigger[ind].particleSystem.Clear();
            system_to_trigger[ind].particleSystem.Play();
        }
    }
    public void stopParticleSystem(int ind = 0)
    {
        if (ind >= 0 && system_to_trigger.Length > 0 && ind < system_to_trigger.Length)
        {
            system_to_trigger[ind].particleSystem.Stop();
            system_to_trigger[ind].particleSystem.Clear();
        }
    }
}
