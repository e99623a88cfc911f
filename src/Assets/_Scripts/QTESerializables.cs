/*
 * Serializable QTE data: a move with its type and ordered gestures, and per-difficulty swipe time,
 * tap count, damage and tapping animation speed.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// QTE move which may be a combo
/// </summary>
[Serializable]
public class QTEMove
{
    [UnityEngine.HideInInspector]
    public QTEMoveTypes MoveType;
    [UnityEngine.HideInInspector]
    public List<QTEGestures> Gestures = new List<QTEGestures>();

    public QTEMove()
    {
        // Field initializers run before the constructor body, so the list is empty here and every
        // new move starts with one None gesture.
        if (Gestures.Count == 0)
        {
            Gestures.Add(QTEGestures.None);
        }
    }
}


[Serializable]
public class QTETuning
{
    public float SwipeDuration = 1.5f;
    public int TapTimes = 12;
    public int AttackDamage = 35;
    public float AttackAnimSpeedDuringTapping = 1f;
}
