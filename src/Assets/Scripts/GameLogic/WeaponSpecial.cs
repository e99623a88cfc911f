using UnityEngine;

public class WeaponSpecial : Weapon
{
	// Enemies inside this area (in front of the player) are hit by the weapon
	public ActionAreaRect ActionAreaAttack = new ActionAreaRect(0.0f, 3.0f, 0.8f, 0.8f, false);
	// How far in front of the player a hit enemy is held
	public float AttackPositionOffset = 1.5f;

	[SerializeField]
	private string AttackAudio;
	[SerializeField]
	private ParticleSystem AttackPFX;

	public void Attack(Transform artTrans)
	{
		SetAnimTrigger("Attack1");
		if (!string.IsNullOrEmpty(AttackAudio))
		{
			AudioController.Play(AttackAudio);
		}
		if (AttackPFX != null)
		{
			AttackPFX.transform.position = artTrans.position + artTrans.forward * AttackPositionOffset;
			AttackPFX.Play();
		}
	}
}
