/// <summary>
/// Tracks kills made with the stakehammer, using the per-character count from GameStats as
/// progress.
/// </summary>
public class GoalKillsWithStakehammer : Goal
{
	protected override string DescriptionTemplate
	{
		get { return "TAKE DOWN # ENEMIES WITH THE STAKEHAMMER"; }
	}

	public override int CurrentAmount
	{
		get { return GameStats.Get(GameStats.Ints.KillsWithStakehammer, this.AsCharacter); }
	}
}
