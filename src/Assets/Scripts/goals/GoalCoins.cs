/// <summary>
/// Tracks coins collected, using the per-character count from GameStats as progress.
/// </summary>
public class GoalCoins : Goal
{
	protected override string DescriptionTemplate
	{
		get { return "COLLECT # COINS"; }
	}

	public override int CurrentAmount
	{
		get { return GameStats.Get(GameStats.Ints.CoinsCollected, this.AsCharacter); }
	}
}
