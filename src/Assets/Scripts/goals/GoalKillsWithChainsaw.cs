/// <summary>
/// Tracks kills made with the chainsaw, using the per-character count from GameStats as progress.
/// </summary>
public class GoalKillsWithChainsaw : Goal
{
	protected override string DescriptionTemplate
	{
		get { return "HACK # ENEMIES WITH THE CHAINSAW"; }
	}

	public override int CurrentAmount
	{
		get { return GameStats.Get(GameStats.Ints.KillsWithChainsaw, this.AsCharacter); }
	}
}
