using UnityEngine;
using UnityEngine.UI;

//Created to be attached to the main nav panel prefab.  Autofills that screen to show correct data.
public class UIMainNavPopulator : MonoBehaviour
{
    [Header("Character")]
    [SerializeField]
    private Text CurrentCharacterName;
    [SerializeField]
    private Image CurrentCharacterPortrait;
    [SerializeField]
    private Text NextCharacterName;

    [Header("Environment")]
    [SerializeField]
    private Text CurrentEnvironmentName;

	/// <summary>
	/// Refilled on every enable so the names and portrait match any change made while the panel was
	/// hidden.
	/// </summary>
	void OnEnable()
	{
        CurrentCharacterName.text       = Player.Instance.GetCurrentCharactersName(true);
        CurrentCharacterPortrait.sprite = Player.Instance.GetCurrentCharactersPortrait();
        NextCharacterName.text          = "[PLACEHOLDER]";

        CurrentEnvironmentName.text     = LevelManager.Instance.GetCurrentEnvironmentName();
    }
}
