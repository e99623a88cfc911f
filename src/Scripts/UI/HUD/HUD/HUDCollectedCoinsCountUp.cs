/*
 * Writes the CoinsCollected stat into the label, using LabelFormat as a numeric format.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

//Pick coin animation
public class HUDCollectedCoinsCountUp : UILabelBase
{
    [SerializeField]
    protected string LabelFormat = "000";

    private string StrFormat;

    public void Populate()
    {
        // Builds "{0:000}", so a count of 7 is shown as "007".
        StringBuilder builder = new StringBuilder("{0:");
        builder.Append(LabelFormat);
        builder.Append("}");
        StrFormat = builder.ToString();

        LabelText.text = string.Format(StrFormat, GameStats.Get(GameStats.Ints.CoinsCollected));
    }
}
