/*
 * Tags its GameObject with one icon kind: health bar or ranged attack.
 */
using UnityEngine;

public class EnemyIconLocator : MonoBehaviour
{
    public IconTypes IconType;

    public enum IconTypes
    {
        HealthBar,
        RangedAttack
    }
}
