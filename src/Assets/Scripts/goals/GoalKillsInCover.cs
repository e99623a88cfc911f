/// <summary>
/// Tracks kills made in cover mode, using the per-character count from GameStats as progress.
/// </summary>
public class GoalKillsInCover : Goal
{
	protected override string DescriptionTemplate
	{
		get { return "SHOOT # ENEMIES IN COVER MODE"; }
	}

	public override int CurrentAmount
	{
		get { return GameStats.Get(GameStats.Ints.KillsInCover, this.AsCharacter); }
	}
}
