/*
 * Holds five hit-effect anchor transforms and returns one of them, chosen at random with equal
 * odds.
 */
using UnityEngine;

public class EnemyHitPFXLocators : MonoBehaviour {

	public Transform HitLocator;
	public Transform HitUpLocator;
	public Transform HitDownLocator;
	public Transform HitLeftLocator;
	public Transform HitRightLocator;
	
	public Transform GetRandomLocator()
	{
		// Integer Random.Range excludes its upper bound, so it yields 0 to 4, one value per
		// locator.
		switch (Random.Range(0,5))
		{
		case 0:
			return HitLocator;
		case 1:
			return HitUpLocator;
		case 2:
			return HitDownLocator;
		case 3:
			return HitLeftLocator;
		case 4:
			return HitRightLocator;
		}
		return null;
	}
}
