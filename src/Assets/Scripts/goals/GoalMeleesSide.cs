/// <summary>
/// Tracks sideways melee slashes, using the per-character count from GameStats as progress.
/// </summary>
public class GoalMeleesSide : Goal
{
	protected override string DescriptionTemplate
	{
		get { return "PERFORM # SLASHES TO THE SIDE"; }
	}

	public override int CurrentAmount
	{
		get { return GameStats.Get(GameStats.Ints.MeleesSide, this.AsCharacter); }
	}
}
