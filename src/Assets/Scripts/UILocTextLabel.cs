/*
 * Shows the localized string for a category and 1-based row number on a label, filling it on Start
 * and whenever RefreshText is called again. A valid but empty entry shows "[MISSING!]", and an
 * out-of-range row throws.
 */
using UnityEngine;

public class UILocTextLabel : UILabelBase
{
    public LocManager.Categories Category;
    public int CSVLineNo = 1;

    private void Start()
    {
        RefreshText();
    }

    public void RefreshText()
    {
        string output;
        if (LocManager.Instance.Get(Category, CSVLineNo, out output))
        {
            if (string.IsNullOrEmpty(output))
            {
                output = "[MISSING!]";
            }

            if (LabelText == null)
            {
                Awake();
            }

            LabelText.text = output;
        }
        else
        {
            throw new UnityException("Invalid loc text on '" + gameObject.name + "' (Category '" + Category + "', CSV Line No '" + CSVLineNo + "')");
        }
    }
}
