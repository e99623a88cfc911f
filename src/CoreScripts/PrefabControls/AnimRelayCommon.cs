using UnityEngine;

public static class AnimRelayCommon
{
	// Points every AnimationEventRelay under root (inactive ones too) at root
	public static void LinkChildAnimRelays(GameObject root)
	{
		var relays = root.GetComponentsInChildren<AnimationEventRelay>(true);
		for (int i = 0; i < relays.Length; i++)
		{
			relays[i].reciever = root;
		}
	}
}
