public partial class Creature
{
	/// <summary>
	/// Inspector data only: the Creature.customizations array is never read in code.
	/// </summary>
	[System.Serializable]
	public class CreatureCustomization
	{
	}
}
