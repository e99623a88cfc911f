/// <summary>
/// Tracks doors bashed through, using the per-character count from GameStats as progress.
/// </summary>
public class GoalDoorBashes : Goal
{
	protected override string DescriptionTemplate
	{
		get { return "BASH THROUGH # DOORS"; }
	}

	public override int CurrentAmount
	{
		get { return GameStats.Get(GameStats.Ints.DoorBashes, this.AsCharacter); }
	}
}
