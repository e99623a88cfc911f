using UnityEngine;

// One-off player effects, made once and replayed where needed
public class PFXContainerList : MonoBehaviour
{
	public enum ListEntriesDeath
	{
		BloodSpray01,
		Lightning01
	}

	// Prefabs, in the order of ListEntriesDeath
	[SerializeField]
	private GameObject[] EntriesDeath;

	private GameObject[] Instances;

	public void Initialise(Transform owner)
	{
		Instances = new GameObject[EntriesDeath.Length];
		for (int i = 0; i < Instances.Length; i++)
		{
			Instances[i] = Instantiate(EntriesDeath[i]);
			Instances[i].transform.SetParent(owner, false);
			Instances[i].SetActive(false);
		}
	}

	public void PlayAtPosition(int entry, Vector3 position)
	{
		var instance = Instances[entry];
		instance.transform.position = position;
		instance.SetActive(true);
		var particleSystems = instance.GetComponentsInChildren<ParticleSystem>(true);
		for (int i = 0; i < particleSystems.Length; i++)
		{
			particleSystems[i].Play();
		}
	}
}
