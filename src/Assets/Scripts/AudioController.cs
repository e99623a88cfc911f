/*
 * Defines three enums used with audio and lanes: action-area widths measured in lanes, whether an
 * audio sub-item is a clip or an item, and the modes for picking sub-items.
 */
using UnityEngine;

public enum ActionAreaWidths
{
    CurrentLane,
    OneLaneLeft,
    OneLaneRight,
    ThreeLanes,
    FiveLanes
}

public enum AudioSubItemType
{
    Clip,
    Item
}

public enum AudioPickSubItemMode
{
    Disabled,
    Random,
    RandomNotSameTwice,
    Sequence,
    SequenceWithRandomStart,
    AllSimultaneously,
    TwoSimultaneously,
    StartLoopSequenceWithFirst,
    RandomNotSameTwiceOddsEvens
}
