/*
 * Shows the current character's name, full or short depending on DisplayFullName, in the Text
 * component on the same object.
 */
using UnityEngine;
using UnityEngine.UI;


//Little name alerts pop up after swap character action
public class HUDCharacterName : HUDCharacterBase
{
    [SerializeField]
    private bool DisplayFullName;

    private Text LabelText;

    protected override void Awake()
    {
        base.Awake();
        LabelText = GetComponent<Text>();
        if (LabelText == null)
        {
            throw new UnityException("Could not find Text component on '" + gameObject.name + "'");
        }
    }
    /// <summary>
    /// Runs on every enable, after Awake has found LabelText.
    /// </summary>
    public override void CharacterChanged()
    {
        LabelText.text = Player.Instance.GetCurrentCharactersName(DisplayFullName);
    }
}
