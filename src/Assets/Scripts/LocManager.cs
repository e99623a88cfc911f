/*
 * Loads localized text when the component wakes, reading one tab-separated design file per
 * category named "Loc_" plus the category, and serves each row's string in the current language.
 * Each row becomes a LanguageStrings whose columns follow the Languages enum order, so a row must
 * have exactly one column per language or loading throws. The current language comes from
 * PlayerPrefs, with an inspector default. Callers look strings up by category and 1-based row
 * number. When OTAManager has no instance, nothing loads and Instance stays unset.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocManager : MonoBehaviour
{
    public enum Categories
    {
        OneLiners,
        Frontend,
        HUD,
        Tutorial,
    }

    public enum Languages
    {
        English,
        French,
        Spanish,
        German,
        Mexican,
    }

    public class LanguageStrings
    {
        public string[] Strings = null;

        public LanguageStrings(string[] strings)
        {
            Strings = strings;
        }

        public string Get(Languages language)
        {
            // The column is the enum's integer value, so French (1) reads the second column.
            return Strings[(int)language];
        }
    }

    private const string PlayerPrefsKey = "CurrentLanguage";

    [SerializeField] private Languages DefaultLanguage = Languages.English;
    private Dictionary<Categories, List<LanguageStrings>> AllText = new Dictionary<Categories, List<LanguageStrings>>();

    public static LocManager Instance = null;
    public Languages CurrentLanguage { get; private set; }

    private void Awake()
    {
        if (!OTAManager.HasInstance())
        {
            return;
        }

        Instance = this;

        SetLanguage((Languages)PlayerPrefs.GetInt(PlayerPrefsKey, (int)DefaultLanguage));

        // Casting i works because Categories members take the default values 0 to 3 in declared
        // order.
        for (int i = 0; i < System.Enum.GetValues(typeof(Categories)).Length; i++)
        {
            Categories category = (Categories)i;
            AllText.Add(category, GetLanguageStrings(category));
        }
    }

    public static List<LanguageStrings> GetLanguageStrings(Categories category)
    {
        string contents = OTAManager.Instance.LoadDesignCSVFile("Loc_" + category);
        string[] lines = contents.Split('\n');

        List<LanguageStrings> strings = new List<LanguageStrings>();
        int numLanguageStrings = System.Enum.GetValues(typeof(Languages)).Length;
        // There is no header skip, and blank lines are dropped without taking a slot. The list
        // position counts only non-blank rows, while the error message's line number i is the
        // zero-based file line.
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];
            if (string.IsNullOrEmpty(line.Trim()))
            {
                continue;
            }

            string[] splits = line.Split('\t');   // Used to be ',' until we found a name had a comma in it
            if (splits.Length != numLanguageStrings)
            {
                // One malformed row aborts loading of the whole category.
                throw new UnityException("Error parsing '" + category + ".csv' line " + i + ": Incorrect number of columns (has " + splits.Length + ", expected " + numLanguageStrings + "\n" + line);
            }

            strings.Add(new LanguageStrings(splits));
        }

        return strings;
    }

    public void SetLanguage(Languages language)
    {
        CurrentLanguage = language;
    }

    public void SaveLanguageSelection()
    {
        PlayerPrefs.SetInt(PlayerPrefsKey, (int)CurrentLanguage);
        PlayerPrefs.Save();
    }

    public bool Get(Categories category, int csvLineNo, out string output)
    {
        List<LanguageStrings> categoryStrings = AllText[category];
        // Row numbers are 1-based. With 12 rows, 1 to 12 are valid, and 0 or 13 give an empty
        // output and false.
        if (csvLineNo < 1 || csvLineNo > categoryStrings.Count)
        {
            output = string.Empty;
            return false;
        }

        LanguageStrings textAndTranslation = categoryStrings[csvLineNo - 1];
        output = textAndTranslation.Get(CurrentLanguage);
        return true;
    }

    public string GetRandomOneLiner()
    {
        List<LanguageStrings> oneLiners = AllText[Categories.OneLiners];
        // Random.Range with integers excludes the max, giving 0 to Count-1. With no rows it
        // returns 0 and the indexing throws.
        int index = UnityEngine.Random.Range(0, oneLiners.Count);
        return oneLiners[index].Get(CurrentLanguage);
    }
}
