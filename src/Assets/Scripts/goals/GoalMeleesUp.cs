/// <summary>
/// Tracks upward melee slashes, using the per-character count from GameStats as progress.
/// </summary>
public class GoalMeleesUp : Goal
{
	protected override string DescriptionTemplate
	{
		get { return "PERFORM # UPWARD SLASHES"; }
	}

	public override int CurrentAmount
	{
		get { return GameStats.Get(GameStats.Ints.MeleesUp, this.AsCharacter); }
	}
}
