/// <summary>
/// Tracks bullet-time jumps, using the per-character count from GameStats as progress.
/// </summary>
public class GoalBulletTimeJumps : Goal
{
	protected override string DescriptionTemplate
	{
		get { return "DO # BULLET-TIME JUMPS"; }
	}

	public override int CurrentAmount
	{
		get { return GameStats.Get(GameStats.Ints.BulletTimeJumps, this.AsCharacter); }
	}
}
