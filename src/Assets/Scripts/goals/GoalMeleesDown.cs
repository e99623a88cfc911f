/// <summary>
/// Tracks slide melee hits, using the per-character count from GameStats as progress.
/// </summary>
public class GoalMeleesDown : Goal
{
	protected override string DescriptionTemplate
	{
		get { return "SLIDE INTO # ENEMIES!"; }
	}

	public override int CurrentAmount
	{
		get { return GameStats.Get(GameStats.Ints.MeleesDown, this.AsCharacter); }
	}
}
