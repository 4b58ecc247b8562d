public partial class Player : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Builds the generator below and returns its enumerator, so each call gets fresh state. A
	/// negative time makes the chosen item's weapon attack duration the time cost.
	/// </summary>
	public virtual System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> OneActionOnSomething(string title, string action, string noneMessage, float time) { return new OneActionOnSomethingGenerator(title, action, noneMessage, time).GetEnumerator(); }

	internal sealed partial class OneActionOnSomethingGenerator :
			Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
	{
		public OneActionOnSomethingGenerator(string title, string action, string noneMessage, float time)
		{
			this.title = title;
			this.action = action;
			this.noneMessage = noneMessage;
			this.time = time;
		}

		public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
		{
			return new Player.OneActionOnSomethingGenerator.OneActionOnSomethingEnumerator(title, action, noneMessage, time);
		}

		/// <summary>
		/// Resumable state for one run. The value in _state picks where MoveNext resumes: 1 means
		/// finished, 2 means the selection yielded earlier has been resumed.
		/// </summary>
		[System.Serializable]
		internal sealed class OneActionOnSomethingEnumerator :
				Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, System.Collections.IEnumerator
		{
			/// <summary>
			/// Holds what WI.DoInventorySelectOneFilteredOptionalMenu returned. It is yielded to
			/// the caller, and the chosen item is read from WI.inventorySelectedItem on the next
			/// step.
			/// </summary>
			internal UnityEngine.YieldInstruction selection;

			internal string title;

			internal string action;

			internal string noneMessage;

			internal float time;

			public OneActionOnSomethingEnumerator(string title, string action, string noneMessage, float time)
			{
				this.title = title;
				this.action = action;
				this.noneMessage = noneMessage;
				this.time = time;
			}

			/// <summary>
			/// The first call runs the code after the switch, and the second call (state 2) acts on
			/// the item. Every path ends with YieldDefault(1) or returns false, so later calls stop
			/// at once.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						if (WI.inventorySelectedItem)
						{
							// Only a negative time falls back to the item's own weapon attack
							// duration. Zero counts as a real cost, so time 0 uses no time at all.
							if (time >= 0)
							{
								Player.creature.UseTime(time);
							}
							else
							{
								Player.creature.UseTime(WI.inventorySelectedItem.type.weaponAttack.duration);
							}
							// The time is charged before the action runs, and both happen only if
							// an item was actually picked. Resuming with no selected item charges
							// nothing.
							WI.inventorySelectedItem.DoAction(action);
						}
						// Marks the enumerator finished so a further MoveNext returns false
						// through case 1.
						YieldDefault(1);
						return false;
				}
				// Filters the creature's inventory with Player.ItemHasAction against the single
				// action string, and passes Player.DoAction as the callback.
				selection = WI.DoInventorySelectOneFilteredOptionalMenu(Player.creature.inventory, title, Player.ItemHasAction, new string[]{action}, Player.DoAction);
				if (selection != null)
				{
					return Yield(2, selection);
				}
				// A null selection means nothing qualified. The same noneMessage goes through
				// WI.DoMessage with the title when WI.mobile is set, and through WI.DoQuickMessage
				// otherwise.
				if (WI.mobile)
				{
					WI.DoMessage(title, noneMessage);
				}
				else
				{
					WI.DoQuickMessage(noneMessage);
				}
				YieldDefault(1);
				return false;
			}
		}
	}

	/// <summary>
	/// Does the same as the generator above, but the caller supplies the predicate that picks items
	/// and the callback that runs on the picked item.
	/// </summary>
	[System.Serializable]
	internal sealed class OneActionOnSomethingFilteredGenerator :
			Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
	{
		internal string title;

		/// <summary>
		/// filter picks which inventory items may be chosen, and fn is called once with the chosen
		/// item after time has been charged.
		/// </summary>
		internal System.Func<Item, bool> filter;

		internal System.Action<Item> fn;

		internal string noneMessage;

		internal float time;

		public OneActionOnSomethingFilteredGenerator(string title, System.Func<Item, bool> filter, System.Action<Item> fn, string noneMessage, float time)
		{
			this.title = title;
			this.filter = filter;
			this.fn = fn;
			this.noneMessage = noneMessage;
			this.time = time;
		}

		public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
		{
			return new Player.OneActionOnSomethingFilteredGenerator.OneActionOnSomethingFilteredEnumerator(title, filter, fn, noneMessage, time);
		}

		[System.Serializable]
		internal sealed class OneActionOnSomethingFilteredEnumerator :
				Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, System.Collections.IEnumerator
		{
			internal UnityEngine.YieldInstruction selection;

			internal string title;

			internal System.Func<Item, bool> filter;

			internal System.Action<Item> fn;

			internal string noneMessage;

			internal float time;

			public OneActionOnSomethingFilteredEnumerator(string title, System.Func<Item, bool> filter, System.Action<Item> fn, string noneMessage, float time)
			{
				this.title = title;
				this.filter = filter;
				this.fn = fn;
				this.noneMessage = noneMessage;
				this.time = time;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						if (WI.inventorySelectedItem)
						{
							// Unlike the action-based version, a negative time is passed to
							// UseTime unchanged, with no fallback to a weapon duration.
							Player.creature.UseTime(time);
							fn(WI.inventorySelectedItem);
						}
						YieldDefault(1);
						return false;
				}
				selection = WI.DoInventorySelectOneFiltered(Player.creature.inventory, title, filter);
				if (selection != null)
				{
					return Yield(2, selection);
				}
				if (WI.mobile)
				{
					WI.DoMessage(title, noneMessage);
				}
				else
				{
					WI.DoQuickMessage(noneMessage);
				}
				YieldDefault(1);
				return false;
			}
		}
	}

	/// <summary>
	/// Lets several items, or part of a stack, be chosen for one named action, then runs that
	/// action on each piece with a single time charge.
	/// </summary>
	[System.Serializable]
	internal sealed class OneActionOnSomethingAllGenerator :
			Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
	{
		internal string title;

		internal string action;

		internal string noneMessage;

		internal float time;

		/// <summary>
		/// Passed to WI.SetInventoryButtons right after the selection call, so it applies to the
		/// selection just opened.
		/// </summary>
		internal SpecialButtons buttons;

		public OneActionOnSomethingAllGenerator(string title, string action, string noneMessage, float time, SpecialButtons sb)
		{
			this.title = title;
			this.action = action;
			this.noneMessage = noneMessage;
			this.time = time;
			buttons = sb;
		}

		public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
		{
			return new Player.OneActionOnSomethingAllGenerator.OneActionOnSomethingAllEnumerator(title, action, noneMessage, time, buttons);
		}

		[System.Serializable]
		internal sealed class OneActionOnSomethingAllEnumerator :
				Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, System.Collections.IEnumerator
		{
			/// <summary>
			/// Kept across states because the per-slot flags are read from this same inventory
			/// after the selection resumes.
			/// </summary>
			internal Inventory inventory;

			internal UnityEngine.YieldInstruction selection;

			internal UnityScript.Lang.Array itemList;

			internal int n;

			internal object item;

			internal System.Collections.IEnumerator itemEnumerator;

			internal string title;

			internal string action;

			internal string noneMessage;

			internal float time;

			internal SpecialButtons buttons;

			public OneActionOnSomethingAllEnumerator(string title, string action, string noneMessage, float time, SpecialButtons sb)
			{
				this.title = title;
				this.action = action;
				this.noneMessage = noneMessage;
				this.time = time;
				buttons = sb;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						// Only a WI.messageAnswer of exactly 1 goes ahead. Any other answer skips
						// straight to finishing without using time.
						if (WI.messageAnswer == 1)
						{
							itemList = new UnityScript.Lang.Array();
							n = 0;
							while (n < inventory.items.Length)
							{
								// A positive inventory.flags[n] is how many units of slot n were
								// chosen, and zero means the slot was not chosen.
								if (inventory.flags[n] > 0)
								{
									// When only part of a stack is chosen, Unmerge takes that many
									// units out. For example, a stack of count 5 with flag 2 adds
									// a 2-unit item, and 3 stay in the slot. A flag equal to or
									// above the count adds the whole item.
									if (inventory.flags[n] < inventory.items[n].count)
									{
										itemList.Add(inventory.items[n].Unmerge(inventory.flags[n]));
									}
									else
									{
										itemList.Add(inventory.items[n]);
									}
								}
								n++;
							}
							// Time is charged once for the whole batch, not per item, and nothing
							// is charged when no slot was flagged.
							if (itemList.length > 0)
							{
								Player.creature.UseTime(time);
								itemEnumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(itemList);
								while (itemEnumerator.MoveNext())
								{
									item = itemEnumerator.Current;
									((Item)item).DoAction(action);
									// Passes the item back to UnityRuntimeServices.Update after
									// the action, as the UnityScript array enumeration expects.
									UnityScript.Lang.UnityRuntimeServices.Update(itemEnumerator, item);
								}
							}
						}
						YieldDefault(1);
						return false;
				}
				inventory = Player.creature.inventory;
				selection = WI.DoInventorySelectMultipleFiltered(inventory, title, action, Player.ItemHasAction, new string[]{action});
				WI.SetInventoryButtons(buttons);
				if (selection != null)
				{
					return Yield(2, selection);
				}
				// Unlike the single-item versions, this always uses WI.DoMessage with the title,
				// whatever WI.mobile says.
				WI.DoMessage(title, noneMessage);
				YieldDefault(1);
				return false;
			}
		}
	}

	/// <summary>
	/// Handles the action key for Player.currentSpecialWalls. If there is nothing there, or the
	/// wall interaction does not happen, it falls back to quaffing something from the inventory.
	/// </summary>
	[System.Serializable]
	internal sealed class OnActionSpecialGenerator :
			Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
	{
		internal Player self;

		public OnActionSpecialGenerator(Player player)
		{
			self = player;
		}

		public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
		{
			return new Player.OnActionSpecialGenerator.OnActionSpecialEnumerator(self);
		}

		[System.Serializable]
		internal sealed class OnActionSpecialEnumerator :
				Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, System.Collections.IEnumerator
		{
			internal Player self;

			public OnActionSpecialEnumerator(Player player)
			{
				self = player;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						// The button array is {"No", "Drink"}, so any answer above 0 drinks from
						// the wall and ends. Answer 0 breaks out of the switch into the inventory
						// fallback.
						if (WI.messageAnswer > 0)
						{
							self.currentSpecialWalls.QuaffBy(Player.creature);
							return false;
						}
						break;
					case 3:
						// didInteract was cleared before TriggerQuaff was started. If that
						// coroutine set it, the turn is done; otherwise control falls through to
						// the inventory quaff.
						if (Player.didInteract)
						{
							return false;
						}
						break;
					default:
						// A quaffable wall asks first (state 2), and any other special wall runs
						// TriggerQuaff as a nested coroutine (state 3). Without a wall, control
						// goes straight to the inventory fallback.
						if (self.currentSpecialWalls)
						{
							Player.didInteract = false;
							if (self.currentSpecialWalls.Quaffable())
							{
								return Yield(2, WI.DoModalDialog(self.currentSpecialWalls.Label(), "Drink from the " + self.currentSpecialWalls.Label() + "?", new string[]{"No", "Drink"}));
							}
							return Yield(3, self.StartCoroutine_Auto(self.currentSpecialWalls.TriggerQuaff(Player.creature)));
						}
						break;
				}
				// The only difference between these two branches is the none-message. A nonzero
				// greenBottlesDrunk adds the hint about the store.
				if (self.greenBottlesDrunk != 0)
				{
					// Started as a separate coroutine and not yielded, so this enumerator finishes
					// at once while the quaff selection runs on its own.
					self.StartCoroutine_Auto(self.OneActionOnSomething("Quaff", "Quaff", "You have nothing to drink.\nGo to the store and buy some more.", Player.quaffTime));
				}
				else
				{
					self.StartCoroutine_Auto(self.OneActionOnSomething("Quaff", "Quaff", "You have nothing to drink.", Player.quaffTime));
				}
				YieldDefault(1);
				return false;
			}
		}
	}

	/// <summary>
	/// Runs the fountain prompt. A dry fountain only prints a message. Otherwise the player can
	/// drink, dip one item, or dip part of a stack, and the dipped item and count go to
	/// FountainWall.Activate.
	/// </summary>
	[System.Serializable]
	internal sealed class OnActionAsFountainGenerator :
			Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
	{
		internal FountainWall fountain;

		internal Player self;

		public OnActionAsFountainGenerator(FountainWall f, Player player)
		{
			fountain = f;
			self = player;
		}

		public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
		{
			return new Player.OnActionAsFountainGenerator.OnActionAsFountainEnumerator(fountain, self);
		}

		[System.Serializable]
		internal sealed class OnActionAsFountainEnumerator :
				Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, System.Collections.IEnumerator
		{
			internal Item drip;

			internal int n;

			internal int count;

			internal FountainWall fountain;

			internal Player self;

			public OnActionAsFountainEnumerator(FountainWall f, Player player)
			{
				fountain = f;
				self = player;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						// The buttons are {"No", "Dip", "Drink"}, so answer 2 drinks, answer 1
						// goes on to the dip selection, and 0 ends.
						if (WI.messageAnswer == 2)
						{
							fountain.QuaffBy(Player.creature);
							Player.didInteract = true;
							YieldDefault(1);
							return false;
						}
						if (WI.messageAnswer != 1)
						{
							YieldDefault(1);
							return false;
						}
						// The one-item selection is limited by self.ItemIsDippable. The chosen
						// item arrives through WI.inventorySelectedItem when state 3 resumes.
						return Yield(3, WI.DoInventorySelectOneFiltered(Player.creature.inventory, "Dip into Fountain", self.ItemIsDippable));
					case 3:
						if (!WI.inventorySelectedItem)
						{
							YieldDefault(1);
							return false;
						}
						drip = WI.inventorySelectedItem;
						count = 1;
						// A single item is dipped straight away with count 1. For a stack, a
						// second multiple-selection restricted to drip.IsThis asks how many units
						// to use.
						if (WI.inventorySelectedItem.count > 1)
						{
							return Yield(4, WI.DoInventorySelectMultipleFiltered(Player.creature.inventory, "Dip into Fountain", "Dip", drip.IsThis));
						}
						break;
					case 4:
						// Takes the first flagged slot and its flag as the count. For example,
						// dipping 3 of a stack of 7 gives count 3, and the item is not split here.
						// An answer below 1 clears drip so nothing is dipped.
						if (WI.messageAnswer >= 1)
						{
							drip = null;
							n = 0;
							while (n < Player.creature.inventory.items.Length)
							{
								if (Player.creature.inventory.flags[n] > 0)
								{
									drip = Player.creature.inventory.items[n];
									count = Player.creature.inventory.flags[n];
									break;
								}
								n++;
							}
						}
						else
						{
							drip = null;
						}
						break;
					default:
						// Only exactly zero charges counts as dry. The check runs before any
						// prompt, so a dry fountain costs no time.
						if (fountain.charges == 0)
						{
							WI.DoQuickMessage("The fountain is dry.");
							return false;
						}
						return Yield(2, WI.DoModalDialog("Fountain", "Drink from the fountain, or dip something into it?", new string[]{"No", "Dip", "Drink"}));
				}
				// Reached from state 3 with a single item or from state 4 after counting. A null
				// drip, from a cancel or no flagged slot, skips the dip and its half-turn cost.
				if (drip)
				{
					WI.DoQuickMessage(string.Concat(new object[]{
								"You dip ",
								drip.LabelThe(count),
								" into the fountain."
							}));
					fountain.Activate(drip, count);
					Player.creature.UseTime(0.5f);
					Player.didInteract = true;
				}
				YieldDefault(1);
				return false;
			}
		}
	}

	/// <summary>
	/// Starts the lift for the player. It checks the mine depth bounds, anything blocking the cage,
	/// that the player is inside it, and that everyone aboard has caught up in time, then runs
	/// MoveLift and turns the control off when it completes.
	/// </summary>
	[System.Serializable]
	internal sealed class UseLiftGenerator :
			Boo.Lang.GenericGenerator<UnityEngine.Coroutine>
	{
		internal LiftControl liftControl;

		internal Player self;

		public UseLiftGenerator(LiftControl lc, Player player)
		{
			liftControl = lc;
			self = player;
		}

		public override System.Collections.Generic.IEnumerator<UnityEngine.Coroutine> GetEnumerator()
		{
			return new Player.UseLiftGenerator.UseLiftEnumerator(liftControl, self);
		}

		[System.Serializable]
		internal sealed class UseLiftEnumerator :
				Boo.Lang.GenericGeneratorEnumerator<UnityEngine.Coroutine>, System.Collections.IEnumerator
		{
			internal UnityEngine.Vector3 pos;

			internal Room room;

			internal Creature[] others;

			internal Creature[] creaturesInCage;

			internal int n;

			internal LiftControl liftControl;

			internal Player self;

			public UseLiftEnumerator(LiftControl lc, Player player)
			{
				liftControl = lc;
				self = player;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						liftControl.TurnOff();
						YieldDefault(1);
						return false;
				}
				// While the player is busy, for example during a lift move already running, the
				// control is switched off and nothing happens.
				if (self.busy)
				{
					liftControl.TurnOff();
					return false;
				}
				pos = liftControl.lift.transform.position;
				room = Dungeon.instance.RoomAt(pos);
				if (liftControl.up)
				{
					// Bounds come from gnomishMines.top and height. With top 5 and height 4, going
					// up is refused at depth 6 or less, and going down at depth 8 or more.
					if (room.depth <= Dungeon.instance.gnomishMines.top + 1)
					{
						WI.DoQuickMessage("You are already at the top.");
						liftControl.TurnOff();
						return false;
					}
				}
				else if (room.depth >= Dungeon.instance.gnomishMines.top + Dungeon.instance.gnomishMines.height - 1)
				{
					WI.DoQuickMessage("You are already at the bottom.");
					liftControl.TurnOff();
					return false;
				}
				// Uses liftControl.BlockingLift within range 3 of the lift. The message names the
				// player first if included, then a single creature by label, then a generic
				// plural.
				others = Creature.AllInRange(pos, 3, liftControl.BlockingLift);
				if (others.Length > 0)
				{
					if (System.Array.IndexOf(others, Player.creature) >= 0)
					{
						WI.DoQuickMessage("Your body is blocking the lift cage.");
					}
					else if (others.Length == 1)
					{
						WI.DoQuickMessage(others[0].LabelThe() + " is blocking the lift cage.");
					}
					else
					{
						WI.DoQuickMessage("Creatures are blocking the lift cage.");
					}
					liftControl.TurnOff();
					return false;
				}
				// Everyone the LiftControl.InLift test finds in range 3 rides along. The player
				// must be among them or the lift does not move.
				creaturesInCage = Creature.AllInRange(pos, 3, LiftControl.InLift);
				if (System.Array.IndexOf(creaturesInCage, Player.creature) < 0)
				{
					WI.DoQuickMessage("You're not in the lift cage!");
					liftControl.TurnOff();
					return false;
				}
				n = 0;
				// If any rider has a lower time than the player, this returns without moving the
				// lift and without calling TurnOff.
				while (n < creaturesInCage.Length)
				{
					if (creaturesInCage[n].time < Player.creature.time)
					{
						return false;
					}
					n++;
				}
				// dy is +10 going up and -10 going down. State 2 waits on the nested coroutine and
				// then calls TurnOff.
				return Yield(2, self.StartCoroutine_Auto(self.MoveLift(2f, !liftControl.up ? -10f : 10f)));
			}
		}
	}

	/// <summary>
	/// Moves the lift cage and its riders by dy over liftTime seconds. It holds Player.busy for the
	/// whole move, takes other creatures off the dungeon grid during travel, and puts them back at
	/// the end position.
	/// </summary>
	public virtual System.Collections.Generic.IEnumerator<object> MoveLift(float liftTime, float dy) { return new MoveLiftGenerator(liftTime, dy, this).GetEnumerator(); }

	[System.Serializable]
	internal sealed class MoveLiftGenerator :
			Boo.Lang.GenericGenerator<object>
	{
		internal float liftTime;

		internal float dy;

		internal Player self;

		public MoveLiftGenerator(float liftTime, float dy, Player player)
		{
			this.liftTime = liftTime;
			this.dy = dy;
			self = player;
		}

		public override System.Collections.Generic.IEnumerator<object> GetEnumerator()
		{
			return new Player.MoveLiftGenerator.MoveLiftEnumerator(liftTime, dy, self);
		}

		[System.Serializable]
		internal sealed class MoveLiftEnumerator :
				Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
		{
			internal UnityEngine.Vector3 pos;

			internal Creature[] creaturesInCage;

			internal UnityEngine.Vector3[] origPositions;

			internal int n;

			internal float t0;

			internal float t;

			internal UnityEngine.Vector3 offset;

			internal Room newRoom;

			internal UnityEngine.Vector3 easedOffset;

			internal float liftTime;

			internal float dy;

			internal Player self;

			public MoveLiftEnumerator(float liftTime, float dy, Player player)
			{
				this.liftTime = liftTime;
				this.dy = dy;
				self = player;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						break;
					default:
						// The rider list and their starting positions are captured once here.
						// Later frames move these same creatures even if new ones step into range.
						pos = Dungeon.instance.gnomishMines.lift.position;
						creaturesInCage = Creature.AllInRange(pos, 3, LiftControl.InLift);
						origPositions = new UnityEngine.Vector3[creaturesInCage.Length];
						n = 0;
						while (n < creaturesInCage.Length)
						{
							origPositions[n] = creaturesInCage[n].transform.position;
							// The player stays on the dungeon grid, while other riders are removed
							// at their start cell and re-added by SetCreatureAt at the
							// destination.
							if (!creaturesInCage[n].IsPlayer())
							{
								Dungeon.instance.RemoveCreatureAt(origPositions[n], creaturesInCage[n]);
							}
							n++;
						}
						t0 = UnityEngine.Time.time;
						t = 0;
						offset = new UnityEngine.Vector3(0, dy, 0);
						// Set before the animation so UseLift and the shop check refuse new
						// actions until the final frame clears it.
						self.busy = true;
						newRoom = Dungeon.instance.RoomAt(pos + offset);
						newRoom.PlayerEnter();
						break;
				}
				// Each frame while time remains, the elapsed fraction, for example 1s of 2s = 0.5,
				// is reshaped by Easing.InCubic and then Easing.OutBackE before scaling the full
				// offset. The enumerator then yields null and resumes in state 2.
				if (t0 + liftTime > UnityEngine.Time.time)
				{
					t = UnityEngine.Mathf.Lerp(0f, 1f, (UnityEngine.Time.time - t0) / liftTime);
					t = Easing.OutBackE(0, 1, Easing.InCubic(0f, 1f, t), 0.25f);
					easedOffset = offset * t;
					n = 0;
					while (n < creaturesInCage.Length)
					{
						if (creaturesInCage[n])
						{
							// A rider that no longer exists is skipped. Riders get the eased
							// offset times 0.999 going down or 1.001 going up, so they travel
							// slightly less or more than the cage.
							creaturesInCage[n].transform.position = origPositions[n] + easedOffset * (dy <= 0 ? 0.999f : 1.001f);
						}
						n++;
					}
					Dungeon.instance.gnomishMines.lift.position = pos + easedOffset;
					return YieldDefault(2);
				}
				// The final frame snaps to the exact offset with no easing, so the end position
				// does not depend on frame timing.
				n = 0;
				while (n < creaturesInCage.Length)
				{
					if (creaturesInCage[n])
					{
						creaturesInCage[n].transform.position = origPositions[n] + offset * (dy <= 0 ? 0.999f : 1.001f);
						if (!creaturesInCage[n].IsPlayer())
						{
							Dungeon.instance.SetCreatureAt(creaturesInCage[n].transform.position, creaturesInCage[n]);
						}
					}
					n++;
				}
				Dungeon.instance.gnomishMines.lift.position = pos + offset;
				// Busy is cleared before the player's room changes and the quarter-turn time cost
				// is charged.
				self.busy = false;
				Player.creature.SetNewPlayerRoom(newRoom);
				Player.creature.UseTime(0.25f);
				YieldDefault(1);
				return false;
			}
		}
	}

	/// <summary>
	/// Builds a choice prompt from the options of a TriggerInteraction and applies the chosen
	/// option's effect to the player's creature once.
	/// </summary>
	[System.Serializable]
	internal sealed class DoActionOnPortalGenerator :
			Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
	{
		internal TriggerInteraction interaction;

		public DoActionOnPortalGenerator(TriggerInteraction ti)
		{
			interaction = ti;
		}

		public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
		{
			return new Player.DoActionOnPortalGenerator.DoActionOnPortalEnumerator(interaction);
		}

		[System.Serializable]
		internal sealed class DoActionOnPortalEnumerator :
				Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, System.Collections.IEnumerator
		{
			internal string[] options;

			internal TriggerInteraction.Options option;

			internal int i;

			internal TriggerInteraction.Options[] optionArray;

			internal int optionCount;

			internal TriggerInteraction interaction;

			public DoActionOnPortalEnumerator(TriggerInteraction ti)
			{
				interaction = ti;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						if (WI.messageAnswer != 0)
						{
							Player.didInteract = true;
							// "Cancel" sits at index 0, so answer k maps to interaction.options[k
							// - 1]. For example, answer 2 runs the second option's effect. Answer
							// 0 does nothing.
							new EffectInput(Player.creature).ActivateOnce(interaction.options[WI.messageAnswer - 1].effect);
							YieldDefault(1);
						}
						return false;
				}
				// The labels are built in the same order as interaction.options, after the leading
				// "Cancel", which keeps the index shift above correct.
				options = new string[]{
							"Cancel"
						};
				i = 0;
				optionArray = interaction.options;
				optionCount = optionArray.Length;
				while (i < optionCount)
				{
					option = optionArray[i];
					options = (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), options, new string[]{
								option.button});
					i++;
				}
				return Yield(2, WI.DoModalDialog(interaction.actionTitle, interaction.actionPrompt, options));
			}
		}
	}

	/// <summary>
	/// Runs a shop visit. It checks the keeper is present, peaceful and adjacent, builds a prompt
	/// and buttons from what the shop can do, and then moves on to services, buying through a
	/// flagged selection, or selling.
	/// </summary>
	[System.Serializable]
	internal sealed class OnActionAsShopKeepWallGenerator :
			Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
	{
		internal Shop shop;

		internal Player self;

		public OnActionAsShopKeepWallGenerator(Shop s, Player player)
		{
			shop = s;
			self = player;
		}

		public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
		{
			return new Player.OnActionAsShopKeepWallGenerator.OnActionAsShopKeepWallEnumerator(shop, self);
		}

		[System.Serializable]
		internal sealed class OnActionAsShopKeepWallEnumerator :
				Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, System.Collections.IEnumerator
		{
			internal bool buy;

			internal bool service;

			internal Inventory selling;

			internal bool sell;

			internal bool shopKeep;

			internal bool canBuy;

			internal int serviceCount;

			internal string prompt;

			internal string[] buttons;

			internal UnityEngine.YieldInstruction selection;

			internal Shop shop;

			internal Player self;

			public OnActionAsShopKeepWallEnumerator(Shop s, Player player)
			{
				shop = s;
				self = player;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 3:
						YieldDefault(1);
						return false;
					case 4:
						// Null flags are treated as no purchase, so the half-turn cost and
						// SellFlagged only run when the selection produced flags.
						if (selling.flags != null)
						{
							Player.creature.UseTime(0.5f);
							shop.SellFlagged(selling);
						}
						YieldDefault(1);
						return false;
					case 2:
						if (WI.messageAnswer == 0)
						{
							return false;
						}
						Player.didInteract = true;
						// WI.messageAnswer indexes the same buttons array shown. Index 0 is always
						// "Nothing", and any choice other than Buy or Services falls into selling.
						buy = buttons[WI.messageAnswer] == "Buy";
						service = buttons[WI.messageAnswer] == "Services";
						break;
					default:
						// A busy player or WI.ScreenBusy() stops the visit before anything is read
						// or shown.
						if (self.busy || WI.ScreenBusy())
						{
							return false;
						}
						buy = true;
						service = false;
						selling = shop.GetInventory();
						self.ApplySpecialKnowledge(selling, false);
						WI.messageAnswer = 0;
						// With no keeper present, the message is given only when the shop names a
						// keeper creature. An optional abandonedShopCommand then runs, and no
						// trade happens here.
						if (!shop.ShopKeeperPresent())
						{
							if (!string.IsNullOrEmpty(shop.shopKeeperCreature))
							{
								if (!shop.shopKeeper || shop.shopKeeper.IsDead())
								{
									WI.DoQuickMessage("The store seems abandoned.");
								}
								else
								{
									WI.DoQuickMessage(shop.shopKeeper.LabelThe() + " is not here to serve you.");
								}
							}
							if (!string.IsNullOrEmpty(shop.abandonedShopCommand))
							{
								Player.DoCommand(shop.abandonedShopCommand);
							}
							return false;
						}
						if (shop.shopKeeper.peace.Off())
						{
							return false;
						}
						// The keeper must be within 1.4 units, which takes in diagonal neighbours;
						// further away, the action does nothing.
						if (!(shop.shopKeeper.DistanceTo(Player.creature) <= 1.4f))
						{
							return false;
						}
						sell = shop.buy != ShopBuyType.Nothing;
						// The shop stocks goods unless sellCountDice is "0" or empty. canBuy also
						// needs the inventory it currently offers to be non-empty.
						shopKeep = shop.sellCountDice != "0" && shop.sellCountDice != string.Empty;
						canBuy = selling.items.Length > 0 && shopKeep;
						serviceCount = shop.services.Length;
						prompt = "Are you here ";
						// The chain covers the combinations of sell, canBuy and services. With
						// none of them the prompt is empty, and with sell alone and no stock it
						// reads "to sell?".
						if (sell && canBuy && serviceCount != 0)
						{
							prompt += "for services, to sell, or to buy?";
						}
						else if (sell && canBuy)
						{
							prompt += "to sell or to buy?";
						}
						else if (sell && serviceCount != 0)
						{
							prompt += "for services or to sell?";
						}
						else if (!sell && canBuy && serviceCount != 0)
						{
							prompt += "for services or to buy?";
						}
						else if (!sell && canBuy)
						{
							prompt += "to buy?";
						}
						else if (sell && !canBuy)
						{
							prompt += "to sell?";
						}
						else if (!sell && serviceCount != 0)
						{
							prompt += "for services?";
						}
						else
						{
							prompt = string.Empty;
						}
						if (shopKeep && !canBuy)
						{
							prompt = "I'm out of stock. " + prompt;
						}
						if (shop.storeCredit > 0)
						{
							prompt += " You have " + shop.storeCredit + " coins of store credit.";
						}
						else if (shop.storeCredit < 0)
						{
							prompt += " You still owe me " + -shop.storeCredit + " coins.";
						}
						// Buttons are added in the fixed order Nothing, Services, Sell, Buy. With
						// sell and canBuy but no services, this gives {"Nothing", "Sell", "Buy"}.
						buttons = new string[]{
									"Nothing"
								};
						if (serviceCount != 0)
						{
							buttons = (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), buttons, new string[]{
										"Services"
									});
						}
						if (sell)
						{
							buttons = (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), buttons, new string[]{
										"Sell"
									});
						}
						if (canBuy)
						{
							buttons = (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), buttons, new string[]{
										"Buy"
									});
						}
						// The prompt is shown only when the shop buys or stocks goods. A
						// services-only shop skips it and goes straight to services.
						if (sell || shopKeep)
						{
							return Yield(2, WI.DoModalDialog(shop.shopKeeper.LabelA(), "\"" + prompt + "\"", buttons));
						}
						if (serviceCount != 0)
						{
							service = true;
						}
						else
						{
							WI.DoQuickMessage("\"I'm out of stock. Come back later, maybe.\"");
							return false;
						}
						break;
				}
				if (service)
				{
					return Yield(3, self.StartCoroutine_Auto(shop.DoServices()));
				}
				if (buy)
				{
					// The title and shop mode both fall back to the unkept variants when
					// ShopKeeperPresent() is false at this point.
					selection = WI.DoInventorySelectMultiple(selling, !shop.ShopKeeperPresent() ? "Unkept Shop" : shop.shopKeeper.LabelA(), "Buy");
					if (selection != null)
					{
						WI.inventoryShop = shop;
						WI.inventoryShopMode = !shop.ShopKeeperPresent() ? ShopMode.NoShopKeeper : ShopMode.Buy;
						return Yield(4, selection);
					}
				}
				else
				{
					Player.SellToShop(shop);
				}
				YieldDefault(1);
				return false;
			}
		}
	}

	/// <summary>
	/// Lets the shop take items from the player. The player's own inventory is filtered by what the
	/// shop will take, and the flagged items go to Shop.BuyFlagged.
	/// </summary>
	[System.Serializable]
	internal sealed class OnActionAsShopBuyGenerator :
			Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
	{
		internal Shop shop;

		public OnActionAsShopBuyGenerator(Shop s)
		{
			shop = s;
		}

		public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
		{
			return new Player.OnActionAsShopBuyGenerator.OnActionAsShopBuyEnumerator(shop);
		}

		[System.Serializable]
		internal sealed class OnActionAsShopBuyEnumerator :
				Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, System.Collections.IEnumerator
		{
			internal Inventory inventory;

			internal UnityEngine.YieldInstruction selection;

			internal Shop shop;

			public OnActionAsShopBuyEnumerator(Shop s)
			{
				shop = s;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						// Null flags mean nothing was chosen, so no time is used and BuyFlagged is
						// not called.
						if (inventory.flags != null)
						{
							Player.creature.UseTime(0.5f);
							shop.BuyFlagged();
						}
						YieldDefault(1);
						return false;
				}
				inventory = Player.creature.inventory;
				// shop.WillBuy limits which items may be chosen, and shop.OwnsItem is passed as
				// the initializer for this selection.
				selection = WI.DoInventorySelectMultipleFilteredInitialized(inventory, shop.shopKeeper.LabelA(), "Sell", shop.WillBuy, shop.OwnsItem);
				if (selection != null)
				{
					WI.inventoryShop = shop;
					WI.inventoryShopMode = ShopMode.Sell;
					return Yield(2, selection);
				}
				WI.DoQuickMessage("\"You have nothing I want, sorry.\"");
				YieldDefault(1);
				return false;
			}
		}
	}

}
