/*
 * Runs like a base enemy but turns toward the player each update while the player is inside its
 * react area.
 */
using UnityEngine;

public class OnTrackEnemyRunAtPlayer : OnTrackEnemy
{
    protected override void PostAwake()
    {
        base.PostAwake();
        // Caches the starting rotation before any turning.
        EulerAngles = MyTrans.eulerAngles;
    }

    protected override void UpdateRunning()
    {
        if (IsPlayerInActionArea(PlayerScript, GetReactToPlayerArea())) {
            RotateTowards(PlayerScript.MyTrans.position);
        }

        base.UpdateRunning();
    }
}
