/// <summary>
/// Tracks enemies shot while running, using the per-character count from GameStats as progress.
/// </summary>
public class GoalKillsShotWhileRunning : Goal
{
	protected override string DescriptionTemplate
	{
		get { return "SHOOT # ENEMIES WHILE RUNNING"; }
	}

	public override int CurrentAmount
	{
		get { return GameStats.Get(GameStats.Ints.KillsShotWhileRunning, this.AsCharacter); }
	}
}
