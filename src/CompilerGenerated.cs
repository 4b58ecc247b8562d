using System;

/// <summary>
/// The callable types that the Boo compiler emitted into the game assembly, as delegates.
/// uf adapts a one-argument item filter to the filter that also receives the action names.
/// </summary>
public static class CompilerGenerated
{
	public delegate bool sh(Item item);
	public delegate bool si(Creature c);
	public delegate void sm(Item item);
	public delegate bool sq(Item item, string[] actions);
	public delegate bool su(Item item, string action);
	public delegate bool tb();

	public static class uf
	{
		public static sq Adapt(sh filter)
		{
			return (item, actions) => filter(item);
		}
	}
}
