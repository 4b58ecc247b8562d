using System;
using System.Globalization;

/// <summary>
/// Deterministic xorshift64* stream: the same seed always gives the same sequence, so a saved seed
/// regenerates the same dungeon. State() is the whole state as text, and FromState restores it.
/// </summary>
public class RandomStream
{
	ulong s;

	public RandomStream(int seed)
	{
		// splitmix64 spreads nearby seeds apart; the state must never be zero.
		ulong z = (ulong)(uint)seed + 0x9E3779B97F4A7C15UL;
		z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
		z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
		s = (z ^ (z >> 31)) | 1;
	}

	RandomStream() { }

	ulong NextULong()
	{
		s ^= s >> 12;
		s ^= s << 25;
		s ^= s >> 27;
		return s * 0x2545F4914F6CDD1DUL;
	}

	public static RandomStream FromState(ulong state)
	{
		return new RandomStream { s = state == 0 ? 1 : state };
	}

	public static RandomStream FromState(string state)
	{
		return FromState(ulong.Parse(state, CultureInfo.InvariantCulture));
	}

	public static RandomStream TimeDependent()
	{
		return new RandomStream((int)DateTime.Now.Ticks ^ Environment.TickCount);
	}

	public virtual string State()
	{
		return s.ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>0 to int.MaxValue.</summary>
	public virtual int Next()
	{
		return (int)(NextULong() >> 33);
	}

	/// <summary>0 up to but not including max; 0 when max is 0 or less.</summary>
	public virtual int Next(int max)
	{
		return max <= 0 ? 0 : (int)((NextULong() >> 1) % (ulong)max);
	}

	/// <summary>min up to but not including max.</summary>
	public virtual int Next(int min, int max)
	{
		return max <= min ? min : min + Next(max - min);
	}

	public virtual T Next<T>(T[] choices)
	{
		return choices[Next(choices.Length)];
	}

	public virtual double NextDouble()
	{
		return (NextULong() >> 11) * (1.0 / 9007199254740992.0);
	}

	public virtual float NextSingle()
	{
		return (NextULong() >> 40) * (1f / 16777216f);
	}

	public virtual float NextSingle(float min, float max)
	{
		return min + (max - min) * NextSingle();
	}

	/// <summary>
	/// True with the chance that an event happening ratePerSecond times a second on average
	/// happens at least once within deltaT seconds.
	/// </summary>
	public virtual bool PerSecond(float ratePerSecond, float deltaT)
	{
		return NextDouble() < 1 - Math.Exp(-ratePerSecond * deltaT);
	}

	/// <summary>One die: 1 to sides.</summary>
	public virtual int d(int sides)
	{
		return 1 + Next(sides);
	}

	/// <summary>Rolls "NdS", "NdS+K", "NdS-K", "dS" or a plain number; empty rolls 0.</summary>
	public virtual int Dice(string dice)
	{
		int n, sides, add;
		ParseDice(dice, out n, out sides, out add);
		int total = add;
		for (int i = 0; i < n; i++) total += d(sides);
		return total;
	}

	public static float DiceAverage(string dice)
	{
		int n, sides, add;
		ParseDice(dice, out n, out sides, out add);
		return n * (sides + 1) * 0.5f + add;
	}

	static void ParseDice(string dice, out int n, out int sides, out int add)
	{
		n = sides = add = 0;
		if (string.IsNullOrEmpty(dice)) return;
		string t = dice.Replace(" ", string.Empty).ToLowerInvariant();
		int sign = t.IndexOfAny(new[] { '+', '-' }, 1);
		if (sign > 0)
		{
			add = int.Parse(t.Substring(sign), CultureInfo.InvariantCulture);
			t = t.Substring(0, sign);
		}
		int di = t.IndexOf('d');
		if (di < 0) { add += int.Parse(t, CultureInfo.InvariantCulture); return; }
		n = di == 0 ? 1 : int.Parse(t.Substring(0, di), CultureInfo.InvariantCulture);
		sides = int.Parse(t.Substring(di + 1), CultureInfo.InvariantCulture);
	}
}
