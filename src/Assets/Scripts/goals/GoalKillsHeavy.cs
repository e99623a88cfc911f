/// <summary>
/// Tracks heavy-enemy kills, using the per-character count from GameStats as progress.
/// </summary>
public class GoalKillsHeavy : Goal
{
	protected override string DescriptionTemplate
	{
		get { return "KILL # HEAVY CULEBRA"; }
	}

	public override int CurrentAmount
	{
		get { return GameStats.Get(GameStats.Ints.KillsHeavy, this.AsCharacter); }
	}
}
