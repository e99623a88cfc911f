using UnityEngine;

public class WeaponMelee : Weapon
{
	public enum AttackTypes
	{
		Left,
		Right,
		Up
	}

	[SerializeField]
	private string AttackAudio;
	[SerializeField]
	private string HitFleshAudio;

	public void Attack(AttackTypes type, bool hitsFlesh)
	{
		SetAnimTrigger("Attack" + type);
		if (!string.IsNullOrEmpty(AttackAudio))
		{
			AudioController.Play(AttackAudio);
		}
		if (hitsFlesh && !string.IsNullOrEmpty(HitFleshAudio))
		{
			AudioController.Play(HitFleshAudio);
		}
	}
}
