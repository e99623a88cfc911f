/// <summary>
/// Tracks shield uses, using the per-character count from GameStats as progress.
/// </summary>
public class GoalShieldsUsed : Goal
{
	protected override string DescriptionTemplate
	{
		get { return "USE A SHIELD # TIMES!"; }
	}

	public override int CurrentAmount
	{
		get { return GameStats.Get(GameStats.Ints.ShieldsUsed, this.AsCharacter); }
	}
}
