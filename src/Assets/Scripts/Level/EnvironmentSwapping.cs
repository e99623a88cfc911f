/*
 * Maps a prefab to its counterpart for a given environment, using inspector-set groups that each
 * hold one Temple, Desert, Warehouse and Wilderness variant. Other code reaches it through the
 * static Instance, which Awake assigns.
 */
using UnityEngine;

public class EnvironmentSwapping : MonoBehaviour{
	public static EnvironmentSwapping Instance;

	[SerializeField]
	private MatchingPrefabs[] OnTrackArtMatches;




	private void Awake(){
		Instance = this;
	}

	public GameObject GetEnvironmentSpecificPrefab(GameObject prefab, LevelManager.Environments environment) {
		bool replacementFound = false;

		// The loop stops at the first group that contains the prefab. If no group contains it, the
		// prefab is returned unchanged.
		for (int i = 0; !replacementFound && i < OnTrackArtMatches.Length; i++)
			replacementFound = OnTrackArtMatches[i].TryGetMatchFor(ref prefab, environment);

		return prefab;
	}





	[System.Serializable]
	public class MatchingPrefabs {
		public GameObject TempleVersion;
		public GameObject DesertVersion;
		public GameObject WarehouseVersion;
		public GameObject WildernessVersion;

		public bool TryGetMatchFor(ref GameObject prefab, LevelManager.Environments environment) {
			// A prefab listed as any variant of this group matches, so a Desert prefab asked for
			// Temple yields TempleVersion.
			if (prefab == TempleVersion || prefab == DesertVersion || prefab == WarehouseVersion || prefab == WildernessVersion) {
				switch (environment) {
					case LevelManager.Environments.Temple:
						prefab = TempleVersion;
						break;
					case LevelManager.Environments.Desert:
						prefab = DesertVersion;
						break;
					case LevelManager.Environments.Warehouse:
						prefab = WarehouseVersion;
						break;
					case LevelManager.Environments.Wilderness:
						prefab = WildernessVersion;
						break;
					default:
						// Environment values other than the four handled here throw instead of
						// returning false.
						throw new UnityException("Unhandled environment " + environment);
				}
				return true;
			}

			return false;
		}
	}
}
