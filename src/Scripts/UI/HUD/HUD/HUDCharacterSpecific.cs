/*
 * Shows only the objects that belong to the current player character. Each serialized array lists
 * objects for one character, and CharacterChanged activates the objects of the matching array and
 * deactivates the objects of all the others. It runs through the base class on every enable.
 */
using UnityEngine;

public class HUDCharacterSpecific : HUDCharacterBase
{
    [SerializeField]
    private GameObject[] EnableForSeth;
    [SerializeField]
    private GameObject[] EnableForSantanico;
    [SerializeField]
    private GameObject[] EnableForFreddie;
    [SerializeField]
    private GameObject[] EnableForRichie;
    [SerializeField]
    private GameObject[] EnableForKate;
    [SerializeField]
    private GameObject[] EnableForRegulator;

    public override void CharacterChanged()
    {
        // Arrays left null are skipped. An object listed under two characters ends up in the state
        // set by whichever loop runs later, so listing it under the first and last character
        // leaves it shown only for the last.
        if (EnableForSeth != null)
        {
            for (int i = 0; i < EnableForSeth.Length; ++i)
            {
                EnableForSeth[i].SetActive(Player.Instance.CurrentCharacter == Player.Characters.Seth);
            }
        }
        if (EnableForSantanico != null)
        {
            for (int i = 0; i < EnableForSantanico.Length; ++i)
            {
                EnableForSantanico[i].SetActive(Player.Instance.CurrentCharacter == Player.Characters.Santanico);
            }
        }
        if (EnableForFreddie != null)
        {
            for (int i = 0; i < EnableForFreddie.Length; ++i)
            {
                EnableForFreddie[i].SetActive(Player.Instance.CurrentCharacter == Player.Characters.Freddie);
            }
        }
        if (EnableForRichie != null)
        {
            for (int i = 0; i < EnableForRichie.Length; ++i)
            {
                EnableForRichie[i].SetActive(Player.Instance.CurrentCharacter == Player.Characters.Richie);
            }
        }
        if (EnableForKate != null)
        {
            for (int i = 0; i < EnableForKate.Length; ++i)
            {
                EnableForKate[i].SetActive(Player.Instance.CurrentCharacter == Player.Characters.Kate);
            }
        }
        if (EnableForRegulator != null)
        {
            for (int i = 0; i < EnableForRegulator.Length; ++i)
            {
                EnableForRegulator[i].SetActive(Player.Instance.CurrentCharacter == Player.Characters.Regulator);
            }
        }
    }
}
