using UnityEngine;

// One row of the Levels data, shown by a level button
public class UILevelInfo
{
	public string LevelPrefabName;
	public string Title;
	public string Description;
	public Sprite EventImage;
	public LevelManager.Environments Environment;
}
