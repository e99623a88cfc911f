using UnityEngine;

/// <summary>
/// Stores the type of an enemy.
/// </summary>
public class EnemyConfig : MonoBehaviour {
  public enum EnemyTypes {
    Culebra,
    Human
  }

  /// <summary>
  /// Set per object in the inspector; only Culebra and Human exist.
  /// </summary>
  public EnemyTypes EnemyType;
}
