/*
 * Mirrors this toggle's on/off value into the required Animator's "isToggled" bool each time the
 * value changes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class ButtonToggle : Toggle
{
    private void Start()
    {
        // Only later changes reach the Animator; Start does not push the current value.
        onValueChanged.AddListener(
            delegate (bool value)
            {
                onToggleChanged(value);
            }
        );
    }

    private void onToggleChanged(bool state)
    {
        GetComponent<Animator>().SetBool("isToggled", state);
    }
}
