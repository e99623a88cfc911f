/// <summary>
/// Tracks items collected, using the per-character count from GameStats as progress.
/// </summary>
public class GoalItems : Goal
{
	protected override string DescriptionTemplate
	{
		get { return "COLLECT # ITEMS"; }
	}

	public override int CurrentAmount
	{
		get { return GameStats.Get(GameStats.Ints.ItemsCollected, this.AsCharacter); }
	}
}
