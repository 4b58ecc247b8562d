using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The missing halves of three generator classes: their fields, constructors and enumerator
/// factories (the interact menu kr, the mercy dialog pr, and reading ma).
/// </summary>
public partial class Player : MonoBehaviour
{
	internal sealed partial class kr
	{
		internal bool wide, cursor;
		internal Player self;

		/// <summary>
		/// wide lists everything within 15 including pets and co-op players, otherwise 4 without
		/// pets; cursor acts at once on the cursored object when it is in the list.
		/// </summary>
		public kr(bool wide, bool cursor, Player self_)
		{
			this.wide = wide;
			this.cursor = cursor;
			self = self_;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator() { return new ks(wide, cursor, self); }

		internal sealed partial class ks
		{
			internal string[] bok;
			internal Texture[] bol;
			internal int bom;
			internal GameObject bon;
			internal Creature boo, bop;
			internal Creature[] boq, bor, bpc;
			internal int bot, bov, boy, bpb, bpd;
			internal PlayerInfo[] bou;
			internal string bow;
			internal YieldInstruction boz;
			internal PlayerInfo bpa;
			internal bool bpe, bpf;
			internal Player bpg;

			public ks(bool wide, bool cursor, Player self_)
			{
				bpe = wide;
				bpf = cursor;
				bpg = self_;
			}
		}
	}

	internal sealed partial class pr
	{
		internal Creature creature;
		internal Item ransom;
		internal string plea, thanks;
		internal Player self;

		/// <summary>
		/// Kill or spare c: sparing drops the ransom and sends c away, killing destroys the ransom.
		/// </summary>
		public pr(Creature c, Item ransom, string plea, string thanks, Player self_)
		{
			creature = c;
			this.ransom = ransom;
			this.plea = plea;
			this.thanks = thanks;
			self = self_;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator() { return new pt(creature, ransom, plea, thanks, self); }

		internal sealed partial class pt
		{
			internal int cij, cil;
			internal Item[] cik;
			internal Creature cim;
			internal Item cin;
			internal string cio, cip;
			internal Player ciq;

			public pt(Creature c, Item ransom, string plea, string thanks, Player self_)
			{
				cim = c;
				cin = ransom;
				cio = plea;
				cip = thanks;
				ciq = self_;
			}
		}
	}

	internal sealed partial class ma
	{
		internal Player self;
		public ma(Player self_) { self = self_; }
		public override IEnumerator<YieldInstruction> GetEnumerator() { return new mb(self); }

		internal sealed partial class mb
		{
			internal string bup;
			internal Player buq;
			public mb(Player self_) { buq = self_; }
		}
	}
}
