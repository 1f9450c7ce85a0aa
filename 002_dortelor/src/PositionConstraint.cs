/*
 * Each frame, moves and rotates this object to a blend between two entries of targets, picked by
 * currentTarget and nextTarget. An index of -1, one past the array, or a missing transform means
 * this object itself. The blend factor is amount passed through Mathfx.Hermite. With
 * gravitateTowards set, the object moves only part of the way, by 1/distance.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PositionConstraint : MonoBehaviour
{
    public Transform[] targets;
    [Header("Index of target in array. -1 = self/ none")]
    public int currentTarget = -1;
    public int nextTarget = -1;
    [Range(0, 1)]
    public float amount;
    public bool gravitateTowards;

    public void setAmount(float amount)
    {
        this.amount = Mathf.Clamp01(amount);
    }

    private void Update()
    {
        // Does nothing while the game is paused with a time scale of zero.
        if (Time.timeScale == 0) return;
        
        // Out-of-range indices are written back as -1, so the inspector also shows the reset.
        currentTarget = currentTarget >= targets.Length ? -1 : currentTarget;
        nextTarget = nextTarget >= targets.Length ? -1 : nextTarget;

        float hermiteAmount = Mathfx.Hermite(0,1, amount);

        Transform currentTransform = currentTarget!= -1 ? targets[currentTarget] : transform;
        Transform nextTransform = nextTarget != -1 ?  targets[nextTarget] : transform;

        if (!currentTransform) currentTransform = transform;
        if (!nextTransform) nextTransform = transform;

        Vector3 currentPos = currentTransform.position;
        Vector3 nextPos = nextTransform.position;
        Quaternion currentRot = currentTransform.rotation;
        Quaternion nextRot = nextTransform.rotation;

        Vector3 targetPos = Vector3.Lerp(currentPos, nextPos, hermiteAmount);

        if (gravitateTowards)
        {
            float distance = Vector3.Distance(transform.position, targetPos);
            if (!distance.AlmostEquals(0, 1f)) {
                
                // Nearer targets pull harder. For example, a distance of 4 moves a quarter of the
                // way, and distances under 1 give a factor that Vector3.Lerp clamps to 1.
                float gravity = 1/distance;
                targetPos = Vector3.Lerp(transform.position, targetPos, gravity);
            }
        }

        transform.position = targetPos;
        // Rotation uses the full blend with no gravity step, so it can lead the position.
        transform.rotation = Quaternion.Lerp(currentRot, nextRot, hermiteAmount);
       
    }
  
}
