/// <summary>
/// A status that must be asked with On() or Off(), not tested as a bool.
/// </summary>
[System.Serializable]
public abstract class NoBoolean
{
	/// <summary>
	/// Status queries are split into On and Off, with no conversion to bool, so every caller states
	/// which answer it tests.
	/// </summary>
	public abstract bool On();
	public abstract bool Off();
	public abstract int Total();
	public abstract int Total_Protection();
	public abstract int Total_Speed();
	public abstract bool RelevantTotal();
	public abstract float TimeRemaining();
	public abstract bool Intrinsically();
	public abstract bool Extrinsically();
	public abstract void AddTime(float t);
	public abstract void AddTime(float t, Item it);
	public abstract void SetMinimumTime(float m);
	public abstract void SetMaximumTime(float m);
	public abstract void TimePasses(float t);
	public abstract void AddCause(Item it);
	public abstract void RemoveCause(Item it);
	/// <summary>
	/// Set() with no argument passes true; the overload with an Item also names a cause, alongside
	/// AddCause and RemoveCause.
	/// </summary>
	public abstract void Set(bool i = true);
	public abstract void Set(bool i, Item cause);
	/// <summary>
	/// SetSilently and SetExtrinsicCausesSilently take the same argument types as Set and
	/// SetExtrinsicCauses.
	/// </summary>
	public abstract void SetSilently(bool i);
	public abstract void SetExtrinsicCauses(int i);
	public abstract void SetExtrinsicCausesSilently(int i);
	public abstract int CountExtrinsicCauses();
	public abstract void SerializeTo(TextTree t);
	public abstract void Deserialize(TextTree t);
}
