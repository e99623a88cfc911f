using UnityEngine;
using UnityEngine.UI;

public class SimpleTotalCounter : MonoBehaviour {

	// Shows a running total (the coins spent on perks)

	[SerializeField]
	private Text TotalText;

	private int Total;

	public void Add(int amount) {
		Total += amount;
		TotalText.text = Total.ToString();
	}

	public void Subtract(int amount) {
		Total -= amount;
		TotalText.text = Total.ToString();
	}
}
