/*
 * Fills a reward panel's title, description, and picture for one of four reward kinds: coins,
 * character, weapon, or environment. Each overload sets the title first, and the coin, character,
 * and environment overloads build their description from that title.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIObjectivesRewardPanel : MonoBehaviour
{
    [SerializeField]
    private Text TitleLabel;

    [SerializeField]
    private Text DescriptionLabel;

    [SerializeField]
    private Image ForegroundImage;

    /// <summary>
    /// Sets only the two labels and leaves ForegroundImage as the prefab has it.
    /// </summary>
    public void Populate(int numCoins)
    {
        TitleLabel.text = numCoins.ToString();
        DescriptionLabel.text = "PAYMENT OF " + TitleLabel.text + " COINS!";
    }

    public void Populate(Player.Characters character)
    {
        TitleLabel.text       = Player.Instance.GetCharacterName(character, true);
        DescriptionLabel.text = "PLAY AS " + TitleLabel.text + "!";
        ForegroundImage.sprite= Player.Instance.GetCharacterPortrait(character);
    }

    public void Populate(Weapon.WeaponNames weapon)
    {
        TitleLabel.text       = Weapon.GetName(weapon); ;
        DescriptionLabel.text = Weapon.GetDescription(weapon);
        ForegroundImage.sprite= Weapon.GetLargeImage(weapon);
    }

    public void Populate(LevelManager.Environments environment)
    {
        TitleLabel.text        = LevelManager.Instance.GetEnvironmentName(environment);
        DescriptionLabel.text  = "BATTLE YOUR WAY THROUGH THE " + TitleLabel.text + "!";
        ForegroundImage.sprite = LevelManager.Instance.GetEnvironmentImage(environment);
    }
}
