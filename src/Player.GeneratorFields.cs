using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The fields, constructors and enumerator factories of three generator classes: the interact
/// menu, the mercy dialog and reading.
/// </summary>
public partial class Player : MonoBehaviour
{
	internal sealed partial class InteractNearbyGenerator
	{
		internal bool wide, cursor;
		internal Player self;

		/// <summary>
		/// wide lists everything within 15 including pets and co-op players, otherwise 4 without
		/// pets; cursor acts at once on the cursored object when it is in the list.
		/// </summary>
		public InteractNearbyGenerator(bool wide, bool cursor, Player player)
		{
			this.wide = wide;
			this.cursor = cursor;
			self = player;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator() { return new InteractNearbyEnumerator(wide, cursor, self); }

		internal sealed partial class InteractNearbyEnumerator
		{
			internal string[] labels;
			internal Texture[] icons;
			internal int cursoredIndex;
			internal GameObject cursored;
			internal Creature cursoredCreature, goingCreature;
			internal Creature[] nearby, pets, creatureArray;
			internal int minGroupPets, playerIndex, choice, creatureIndex, creatureCount;
			internal PlayerInfo[] players;
			internal string playerLabel;
			internal YieldInstruction dialog;
			internal PlayerInfo friend;
			internal bool wide, cursor;
			internal Player self;

			public InteractNearbyEnumerator(bool wide, bool cursor, Player player)
			{
				this.wide = wide;
				this.cursor = cursor;
				self = player;
			}
		}
	}

	internal sealed partial class MercyDialogGenerator
	{
		internal Creature creature;
		internal Item ransom;
		internal string plea, thanks;
		internal Player self;

		/// <summary>
		/// Kill or spare c: sparing drops the ransom and sends c away, killing destroys the ransom.
		/// </summary>
		public MercyDialogGenerator(Creature c, Item ransom, string plea, string thanks, Player player)
		{
			creature = c;
			this.ransom = ransom;
			this.plea = plea;
			this.thanks = thanks;
			self = player;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator() { return new MercyDialogEnumerator(creature, ransom, plea, thanks, self); }

		internal sealed partial class MercyDialogEnumerator
		{
			internal int index, itemCount;
			internal Item[] items;
			internal Creature creature;
			internal Item ransom;
			internal string plea, thanks;
			internal Player self;

			public MercyDialogEnumerator(Creature c, Item ransom, string plea, string thanks, Player player)
			{
				creature = c;
				this.ransom = ransom;
				this.plea = plea;
				this.thanks = thanks;
				self = player;
			}
		}
	}

	internal sealed partial class ReadSomethingGenerator
	{
		internal Player self;
		public ReadSomethingGenerator(Player player) { self = player; }
		public override IEnumerator<YieldInstruction> GetEnumerator() { return new ReadSomethingEnumerator(self); }

		internal sealed partial class ReadSomethingEnumerator
		{
			internal string elseWord;
			internal Player self;
			public ReadSomethingEnumerator(Player player) { self = player; }
		}
	}
}
