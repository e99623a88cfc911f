using System;
using UnityEngine;

// Design data of one weapon, held by GameSettings
[Serializable]
public class WeaponInfo
{
	public enum WeaponTypes
	{
		Melee,
		Ranged,
		Special
	}

	public enum Hands
	{
		Left,
		Right,
		OneInEachHand
	}

	public WeaponTypes WeaponType;
	public Hands Hand;
	public int AmountUsedPerAttack = 1;
	public string Description;
	public Sprite Icon;
	public Sprite LargeImage;
	public GameObject OnTrackPickupArt;
}
