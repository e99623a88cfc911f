/// <summary>
/// Tracks weapons picked up, using the per-character count from GameStats as progress.
/// </summary>
public class GoalWeapons : Goal
{
	protected override string DescriptionTemplate
	{
		get { return "PICK UP # WEAPONS"; }
	}

	public override int CurrentAmount
	{
		get { return GameStats.Get(GameStats.Ints.WeaponsCollected, this.AsCharacter); }
	}
}
