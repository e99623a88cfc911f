/*
 * Starts the enemy behind its placed position along its forward axis, so that it runs forward
 * toward that spot. The starting offset grows with the player's distance to the spot.
 */
using UnityEngine;

public class OnTrackEnemyRunMeetPlayerAtPos : OnTrackEnemy
{
    private Vector3 TargetPos;

    protected override void PostAwake()
    {
        base.PostAwake();

        ChildPrefab.SetActive(false); // wait for run animation
    }

    protected override void Start()
    {
        base.Start();
        TargetPos = MyTrans.position;
    }

    protected override void UpdateRunning()
    {
        if (SpawnState == SpawnStates.Alive_FirstFrame) {
            // Example: player 10 units away, RunSpeed 3 and fixedDeltaTime 0.02 give an offset of
            // 0.6 units behind the placed spot.
            float speedDiff = (TargetPos - PlayerScript.MyTrans.position).magnitude * RunSpeed;
            MyTrans.position = TargetPos - MyTrans.forward * speedDiff * Time.fixedDeltaTime;
        }
        else {
            base.UpdateRunning();
        }
    }
}
