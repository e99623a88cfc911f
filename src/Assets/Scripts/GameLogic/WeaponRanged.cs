using UnityEngine;

public class WeaponRanged : Weapon
{
	[SerializeField]
	private string AttackAudio;
	[SerializeField]
	private ParticleSystem MuzzleFlash;

	public void SetAttackAudio(string audioId)
	{
		AttackAudio = audioId;
	}

	public void Attack()
	{
		if (!string.IsNullOrEmpty(AttackAudio))
		{
			AudioController.Play(AttackAudio);
		}
		if (MuzzleFlash != null)
		{
			MuzzleFlash.Play();
		}
	}
}
