/*
 * Builds the level-select row from the "Levels" design CSV. Awake parses every data row into a
 * UILevelInfo list, then builds one button per entry. It rebuilds all buttons whenever environment
 * unlocks change, placing them evenly along X. RefreshEnvironment selects the button whose
 * environment is LevelManager's current one. The static Instance points at the most recently
 * awakened list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILevelList : MonoBehaviour
{
    [SerializeField]
    private GameObject EventButtonPrefab;

    [SerializeField]
    private float StartX;

    [SerializeField]
    private float IntervalX;

    [SerializeField]
    private float PosY;

    /// <summary>
    /// Filled once by ParseCSVFile, in file order; the button-building callback reads it, so
    /// parsing has to come first.
    /// </summary>
    private List<UILevelInfo>               Missions;
    private List<UIToggleButtonLevelSelect> LevelButtons = new List<UIToggleButtonLevelSelect>();
    public static UILevelList Instance;

    enum CSVPos
    {
        LevelPrefabName,
        Title,
        Description,
        EventImageName,
        PreGameEnvironment
    }

    private void Awake()
    {
        Instance = this;
        ParseCSVFile();

        // Removing before adding keeps a second Awake from leaving two subscriptions, which would
        // rebuild the buttons twice per change.
        Unlockables.Environments.UnlockedChangedEvent -= UnlockablesChangeCallback;
        Unlockables.Environments.UnlockedChangedEvent += UnlockablesChangeCallback;
        // Builds the buttons right away rather than waiting for the first unlock change.
        UnlockablesChangeCallback();
    }

    public void RefreshEnvironment()
    {
        int i = 0;
        // A linear search for the first button whose environment matches. If none matches, i ends
        // equal to Count and the guard below skips the call.
        for (; i < LevelButtons.Count && LevelButtons[i].Info.Environment != LevelManager.Instance.CurrentEnvironment; i++);
        if (i < LevelButtons.Count)
        {
            LevelButtons[i].SetLevel();
        }
    }

    private void ParseCSVFile()
    {
        Missions            = new List<UILevelInfo>();
        // CSVPos has five members, so every data row must split into exactly five fields.
        int csvPosNumColumns = Enum.GetValues(typeof(CSVPos)).Length;
        string csvFileText  = OTAManager.Instance.LoadDesignCSVFile("Levels");
        // Rows are split on '\n' only, so a '\r' from CRLF line endings stays at the end of the
        // last column.
        string[] csvRows    = csvFileText.Split('\n');

        //first row has info on what is stored in each column.  Skip it.
        for (int i = 1 ; i < csvRows.Length ; i++)
        {
            string csvRow = csvRows[i];
            if (string.IsNullOrEmpty(csvRow.Trim()))
            {
                continue;
            }

            //parse level info
            string[] columns = csvRow.Split(',');
            // Fields are split on every comma with no quoting, so a comma inside a title or
            // description makes the column count too high. That row is logged and dropped.
            if (columns.Length != csvPosNumColumns)
            {
                // i is the index into all rows, with the header at 0, so the first data row
                // reports as row 1.
                Debug.LogError("CSV row " + i + ": Incorrect number of columns (has " + columns.Length + ", expected " + csvPosNumColumns);
            }
            else
            {
                string imageName = columns[(int)CSVPos.EventImageName];
                Sprite image = Resources.Load<Sprite>("LevelPictures/" + imageName);
                // A missing picture is only logged; the mission is still added with a null
                // EventImage.
                if (image == null)
                {
                    Debug.LogError("Could not load 'Resources/LevelPictures/" + imageName + "'");
                }

                UILevelInfo info   = new UILevelInfo();
                info.LevelPrefabName = columns[(int)CSVPos.LevelPrefabName];
                info.Title         = columns[(int)CSVPos.Title];
                info.Description   = columns[(int)CSVPos.Description];
                info.EventImage    = image;
                // Enum.Parse throws on a name that is not in LevelManager.Environments, which
                // stops parsing of all later rows.
                info.Environment   = (LevelManager.Environments)Enum.Parse(typeof(LevelManager.Environments), columns[(int)CSVPos.PreGameEnvironment]);

                Missions.Add(info);
            }
        }
    }

    void OnEnable()
    {
        for (int i = 0; i < LevelButtons.Count; i++)
        {
            LevelButtons[i].SetInitialState();
        }
    }

    void OnDestroy()
    {
        Unlockables.Environments.UnlockedChangedEvent -= UnlockablesChangeCallback;
    }

    void UnlockablesChangeCallback()
    {
        int numChildren = transform.childCount;
        // Every child of this transform is destroyed, not just level buttons. Destroy only takes
        // effect at the end of the frame, so the children still count during the loop.
        for (int i = numChildren - 1; i >= 0; i--)
        {
            GameObject.Destroy(transform.GetChild(i).gameObject);
        }
        LevelButtons.Clear();

        Vector3 pos = new Vector3(0, PosY, 0);

        for (int i = 0 ; i < Missions.Count ; i++)
        {
            UILevelInfo info  = Missions[i];
			GameObject lvlObj = GameObject.Instantiate(EventButtonPrefab);
            RectTransform rt  = lvlObj.GetComponent<RectTransform>();
            rt.SetParent(transform);
            // Buttons step along X from StartX. For example, StartX 100 and IntervalX 250 put the
            // third mission (i = 2) at x = 600.
            pos.x = StartX + (i * IntervalX);
            rt.localPosition = pos;
            rt.localScale    = Vector3.one;

            UIToggleButtonLevelSelect levelButton = lvlObj.GetComponent<UIToggleButtonLevelSelect>();
            levelButton.Populate(info);
            levelButton.SetInitialState();

            LevelButtons.Add(levelButton);
        }
    }
}
