/// <summary>
/// Tracks seconds spent running, truncating a float stat to int, and marks itself continuous so
/// GoalGroup checks it on every pass.
/// </summary>
public class GoalRunDuration : Goal
{
	protected override string DescriptionTemplate
	{
		get { return "RUN FOR # SECONDS"; }
	}

	public override int CurrentAmount
	{
		get {  return (int)GameStats.Get(GameStats.Floats.DurationRun, this.AsCharacter); }
	}

	public override bool IsContinuous
	{
		get { return true; }
	}
}
