/*
 * Pooled particle effect: Play activates the object, starts every child particle system at the
 * given rotation plus a random jitter, and sets a deadline in unscaled time after which Update
 * hands the object to the RecycleStack passed to Play.
 */
using UnityEngine;

public class GroundBloodController : MonoBehaviour
{
	ParticleSystem[] ParticleSystems;
	RecycleStack RecyclePool;
	float TimeToRecycle;
	float StartRotationRangeRad;

	[SerializeField]
	float StartRotationRange = 10.0f;
	[SerializeField]
	float Lifetime = 2.0f;

	void Awake()
	{
		ParticleSystems = GetComponentsInChildren<ParticleSystem>( true );
		// The inspector value is in degrees and is stored in radians to match startRotation.
		StartRotationRangeRad = StartRotationRange * Mathf.Deg2Rad;
	}

	public void Play( float startRotation, RecycleStack recyclePool )
	{
		RecyclePool = recyclePool;
		gameObject.SetActive( true );
		for ( int i = 0; i < ParticleSystems.Length; ++i )
		{
			ParticleSystems[ i ].startRotation = startRotation + UnityEngine.Random.Range( -StartRotationRangeRad, StartRotationRangeRad );
			ParticleSystems[ i ].Play();
		}

		TimeToRecycle = Time.unscaledTime + Lifetime;
	}

	void Update()
	{
		if ( Time.unscaledTime > TimeToRecycle )
		{
			RecyclePool.Recycle( gameObject );
		}
	}
}
