/*
 * Plain holder that bundles one cup's tuning data with its state, lock and won states, keys,
 * prerequisites and difficulty colour.
 */
using UnityEngine;

public class CupData
{
    public global::SportsData.CupModeTuningData.CupData Data;
    public CupState State;
    public CupLockState LockState;
    public CupWonState WonState;
    public string Key;
    public string GroupKey;
    public CupWonPrereqData[] Prereqs;
    public Color32 DifficultyColour;
}
