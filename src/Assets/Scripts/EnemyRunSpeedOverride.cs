using UnityEngine;

/// <summary>
/// Stores speed change properties used when players are near enemies. Attached to runner enemies.
/// </summary>
public class EnemyRunSpeedOverride : MonoBehaviour {
  public float SpeedChangeMultOverride; //how fast the speed ramps up/down for this enemy
  /// <summary>
  /// Defaults to -1 until set; nothing in this class reads these fields.
  /// </summary>
  public float TargetSpeed = -1; //what speed does the enemy want to run, to lock up the speed ramp rate with
}
