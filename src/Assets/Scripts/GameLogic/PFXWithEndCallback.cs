using UnityEngine;

// A pooled particle effect: plays its particle systems, drifts with the given velocity and, when its lifetime is over,
// hands itself back to the player's pool
public class PFXWithEndCallback : MonoBehaviour
{
	// Which of the player's attack pools this effect goes back to
	[SerializeField]
	private Player.AttackPFXTypes AttackType;
	[SerializeField]
	private float Lifetime = 1.0f;

	private ParticleSystem[] ParticleSystems;
	private Vector3 Velocity;
	private float EndTime;

	public void StartEffect(Vector3 position, Vector3 velocity)
	{
		if (ParticleSystems == null)
		{
			ParticleSystems = GetComponentsInChildren<ParticleSystem>(true);
		}
		transform.position = position;
		Velocity = velocity;
		gameObject.SetActive(true);
		for (int i = 0; i < ParticleSystems.Length; i++)
		{
			ParticleSystems[i].Play();
		}
		EndTime = Time.time + Lifetime;
	}

	void Update()
	{
		transform.position += Velocity * Time.deltaTime;
		if (Time.time >= EndTime)
		{
			EffectFinished();
		}
	}

	protected virtual void EffectFinished()
	{
		Player.Instance.RecycleAttackPFX(gameObject, AttackType);
	}
}
