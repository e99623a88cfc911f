/*
 * Per-character data asset for one playable character: portraits, display names, a start node ID,
 * a female flag, audio event names and QTE animation trigger names.
 */
using UnityEngine;

[CreateAssetMenu]
public class PlayerConfig : ScriptableObject
{
	public Sprite LargeSprite;
	public Sprite SmallSprite;
	public string FullName;
	public string ShortName;
	public int StartNodeID;
	public bool IsFemale;

	public string AudioImpact;
	public string AudioPickup;
	public string AudioVOGrunt;
	public string AudioVOPain;

	public string QTESpecialMove;
	public string[] QTEAnimsSwipeUp;
	public string[] QTEAnimsSwipeDown;
	public string[] QTEAnimsSwipeLeft;
	public string[] QTEAnimsSwipeRight;
}
