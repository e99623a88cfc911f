/*
 * Base for progress goals. A subclass supplies the running counter and a description template, and
 * progress is the counter's rise since StartAmount, capped at TotalNeeded. Bit flags add
 * conditions to the generated description and set AsCharacter for subclasses.
 */
using System;
using System.Text;

public abstract class Goal
{
	protected abstract string DescriptionTemplate { get; }

	public int TotalNeeded;
	public uint Flags;
	public int StartAmount;
	private int TaggedAmount;

	protected Player.Characters? AsCharacter;
	private string _Description;


	/// <summary>
	/// Bit values combined with |. Each maps to a phrase in Description, and the character bits
	/// also set AsCharacter.
	/// </summary>
	public const int	FLAG_ONE_RUN =				512,
						FLAG_USE_REGULATOR =		256,
						FLAG_USE_KATE =				128,
						FLAG_USE_RICHIE =			64,
						FLAG_USE_SANTANICO =		32,
						FLAG_USE_SETH =				16,
						FLAG_USE_FREDDIE =			8,
						FLAG_NO_COINS =				4,
						FLAG_NO_KILLS =				2,
						FLAG_NO_DAMAGE =			1;


	public abstract int CurrentAmount { get; }
	public virtual float GetTaggedProgress() { return ((float)(TaggedAmount - StartAmount)) / TotalNeeded; }
	public virtual float GetProgress() { return ((float)GetCurrent()) / TotalNeeded; }
	public virtual bool IsCompleted() { return GetCurrent() >= TotalNeeded; }

	public virtual bool IsContinuous { get { return false; } }


	public void TagCurrentAmount() { TaggedAmount = CurrentAmount; }

	public void GoalStarted() { StartAmount = CurrentAmount; }

	/// <summary>
	/// The result is capped at TotalNeeded but goes negative if CurrentAmount falls below
	/// StartAmount.
	/// </summary>
	public int GetCurrent() { return Math.Min(CurrentAmount - StartAmount, TotalNeeded); }

	/// <summary>
	/// Moves StartAmount back so that GetCurrent now equals TotalNeeded; for example, a current
	/// amount of 40 and 25 needed gives StartAmount 15.
	/// </summary>
	public void SetComplete() { StartAmount = CurrentAmount - TotalNeeded; }

	public void Populate(int total, uint flags)
	{
		TotalNeeded = total;
		Flags = flags;
	}


	/// <summary>
	/// Built on first read and then cached: '#' in the template is replaced by TotalNeeded, and
	/// flag phrases are appended in a fixed order. Later changes to TotalNeeded or Flags do not
	/// alter it.
	/// </summary>
	public string Description
	{
		get
		{
			if (string.IsNullOrEmpty(_Description))
			{
				StringBuilder builder = new StringBuilder(DescriptionTemplate.Replace("#", TotalNeeded.ToString()));
				if ((Flags & FLAG_ONE_RUN) != 0) builder.Append(" IN ONE RUN");
				if ((Flags & FLAG_NO_DAMAGE) != 0) builder.Append(" WITHOUT TAKING ANY DAMAGE");
				if ((Flags & FLAG_NO_KILLS) != 0) builder.Append(" WITHOUT KILLING ANY ENEMIES");
				if ((Flags & FLAG_NO_COINS) != 0) builder.Append(" WITHOUT COLLECTING ANY COINS");
				if ((Flags & FLAG_USE_FREDDIE) != 0) builder.Append(" USING FREDDIE");
				if ((Flags & FLAG_USE_SETH) != 0) builder.Append(" USING SETH");
				if ((Flags & FLAG_USE_SANTANICO) != 0) builder.Append(" USING SANTANICO");
				if ((Flags & FLAG_USE_RICHIE) != 0) builder.Append(" USING RICHIE");
				if ((Flags & FLAG_USE_KATE) != 0) builder.Append(" USING KATE");
				if ((Flags & FLAG_USE_REGULATOR) != 0) builder.Append(" USING THE REGULATOR");
				builder.Append("!");

				_Description = builder.ToString();
			}

			return _Description;
		}
	}

	/// <summary>
	/// Multiplies the current TotalNeeded by GoalRepeatMultiplier once per repeat, then truncates:
	/// 10 with two repeats at 1.5 gives 22.5, stored as 22. Calling it again compounds the
	/// increase.
	/// </summary>
	public void ApplyRepeatMultiplier(int repeatTimes)
	{
		float totalNeeded = TotalNeeded;
		for (int i = 0; i < repeatTimes; ++i)
		{
			totalNeeded *= GameSettings.Instance.GoalRepeatMultiplier;
		}

		TotalNeeded = (int)totalNeeded;
	}

	/// <summary>
	/// Character flags are checked from the lowest bit upward, so the first one set wins; with none
	/// set, AsCharacter is null.
	/// </summary>
	public void RefreshCharacterSpecific()
	{
		if ((Flags & FLAG_USE_FREDDIE) != 0) AsCharacter = Player.Characters.Freddie;
		else if ((Flags & FLAG_USE_SETH) != 0) AsCharacter = Player.Characters.Seth;
		else if ((Flags & FLAG_USE_SANTANICO) != 0) AsCharacter = Player.Characters.Santanico;
		else if ((Flags & FLAG_USE_RICHIE) != 0) AsCharacter = Player.Characters.Richie;
		else if ((Flags & FLAG_USE_KATE) != 0) AsCharacter = Player.Characters.Kate;
		else if ((Flags & FLAG_USE_REGULATOR) != 0) AsCharacter = Player.Characters.Regulator;
		else AsCharacter = null;
	}
}
