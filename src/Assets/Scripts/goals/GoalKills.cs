/// <summary>
/// Tracks enemy kills, using the per-character count from GameStats as progress.
/// </summary>
public class GoalKills : Goal
{
	protected override string DescriptionTemplate
	{
		get { return "KILL # ENEMIES"; }
	}

	public override int CurrentAmount
	{
		get { return GameStats.Get(GameStats.Ints.Kills, this.AsCharacter); }
	}
}
