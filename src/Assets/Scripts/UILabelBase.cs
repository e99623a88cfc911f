using UnityEngine;
using UnityEngine.UI;

// Base of the scripts that write into a Text on their own GameObject
public class UILabelBase : MonoBehaviour
{
	[SerializeField]
	protected Text LabelText;

	protected virtual void Awake()
	{
		if (LabelText == null)
		{
			LabelText = GetComponent<Text>();
		}
	}
}
