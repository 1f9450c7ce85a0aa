/*
 * Scroll item that shows or hides its whole GameObject whenever its active state changes.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class TournamentRewardScrollItemBehaviour : ScrollItemBehavior
{
    void Start()
    {
    }

    protected override void OnActiveStateChanged()
    {
        gameObject.SetActive(itemActive);
    }
}
