/// <summary>
/// Tracks meters run, truncating a float stat to int, and marks itself continuous so GoalGroup
/// checks it on every pass.
/// </summary>
public class GoalRunDistance : Goal
{
	protected override string DescriptionTemplate
	{
		get { return "RUN # METERS"; }
	}

	public override int CurrentAmount
	{
		get {  return (int)GameStats.Get(GameStats.Floats.DistanceRun, this.AsCharacter); }
	}

	public override bool IsContinuous
	{
		get { return true; }
	}
}
