/*
 * Empty component; attaching it only tags a GameObject with this type.
 */
using UnityEngine;

public class EnemyMouthLocator : MonoBehaviour
{
}
