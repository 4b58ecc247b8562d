using Events = System.Collections.IEnumerator;

public partial class Player : UnityEngine.MonoBehaviour
{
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

		[System.Serializable]
		internal sealed class OneActionOnSomethingEnumerator :
				Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, Events
		{
			internal UnityEngine.YieldInstruction _selection;

			internal string _title_7;

			internal string _action_8;

			internal string _noneMessage_9;

			internal float _time_10;

			public OneActionOnSomethingEnumerator(string title, string action, string noneMessage, float time)
			{
				_title_7 = title;
				_action_8 = action;
				_noneMessage_9 = noneMessage;
				_time_10 = time;
			}

			/// <summary>
			/// State 0 shows the filtered item menu; state 2 runs after the menu closes; state 1 is
			/// the finished state and every later call returns false.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						// The menu can close without a choice, so the action only runs if an item
						// is still selected.
						if (WI.inventorySelectedItem)
						{
							// A negative time means "use the item's own attack duration". Passing
							// -1 makes the cost the selected weapon's weaponAttack.duration.
							if (_time_10 >= 0)
							{
								Player.creature.UseTime(_time_10);
							}
							else
							{
								Player.creature.UseTime(WI.inventorySelectedItem.type.weaponAttack.duration);
							}
							WI.inventorySelectedItem.DoAction(_action_8);
						}
						YieldDefault(1);
						return false;
				}
				// Only items that have this action are listed. The single action name is passed as
				// the filter argument to ItemHasAction.
				_selection = WI.DoInventorySelectOneFilteredOptionalMenu(Player.creature.inventory, _title_7, Player.ItemHasAction, new string[]{_action_8}, Player.DoAction);
				// A null selection means the menu did not open. That happens when no item matches,
				// so the "none" message is shown in its place.
				if (_selection != null)
				{
					return Yield(2, _selection);
				}
				// On mobile the message opens a titled dialog; elsewhere it is a short quick
				// message.
				if (WI.mobile)
				{
					WI.DoMessage(_title_7, _noneMessage_9);
				}
				else
				{
					WI.DoQuickMessage(_noneMessage_9);
				}
				YieldDefault(1);
				return false;
			}
		}
	}

	[System.Serializable]
	internal sealed class OneActionOnSomethingFilteredGenerator :
			Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
	{
		internal string _title_11;

		internal System.Func<Item, bool> _filter_12;

		internal System.Action<Item> _fn_13;

		internal string _noneMessage_14;

		internal float _time_15;

		public OneActionOnSomethingFilteredGenerator(string title, System.Func<Item, bool> filter, System.Action<Item> fn, string noneMessage, float time)
		{
			_title_11 = title;
			_filter_12 = filter;
			_fn_13 = fn;
			_noneMessage_14 = noneMessage;
			_time_15 = time;
		}

		public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
		{
			return new Player.OneActionOnSomethingFilteredGenerator.OneActionOnSomethingFilteredEnumerator(_title_11, _filter_12, _fn_13, _noneMessage_14, _time_15);
		}

		[System.Serializable]
		internal sealed class OneActionOnSomethingFilteredEnumerator :
				Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, Events
		{
			internal UnityEngine.YieldInstruction _selection;

			internal string _title_16;

			internal System.Func<Item, bool> _filter_17;

			internal System.Action<Item> _fn_18;

			internal string _noneMessage_19;

			internal float _time_20;

			public OneActionOnSomethingFilteredEnumerator(string title, System.Func<Item, bool> filter, System.Action<Item> fn, string noneMessage, float time)
			{
				_title_16 = title;
				_filter_17 = filter;
				_fn_18 = fn;
				_noneMessage_19 = noneMessage;
				_time_20 = time;
			}

			/// <summary>
			/// This works like the single-action version, but it uses a caller-supplied filter and
			/// callback, and the time is always spent as given, with no negative-time fallback.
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
							// Time is spent before the callback runs, so the turn is charged even
							// if the callback changes the selection or the inventory.
							Player.creature.UseTime(_time_20);
							_fn_18(WI.inventorySelectedItem);
						}
						YieldDefault(1);
						return false;
				}
				_selection = WI.DoInventorySelectOneFiltered(Player.creature.inventory, _title_16, _filter_17);
				if (_selection != null)
				{
					return Yield(2, _selection);
				}
				if (WI.mobile)
				{
					WI.DoMessage(_title_16, _noneMessage_19);
				}
				else
				{
					WI.DoQuickMessage(_noneMessage_19);
				}
				YieldDefault(1);
				return false;
			}
		}
	}

	[System.Serializable]
	internal sealed class OneActionOnSomethingAllGenerator :
			Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
	{
		internal string _title_21;

		internal string _action_22;

		internal string _noneMessage_23;

		internal float _time_24;

		internal SpecialButtons _sb_25;

		public OneActionOnSomethingAllGenerator(string title, string action, string noneMessage, float time, SpecialButtons sb)
		{
			_title_21 = title;
			_action_22 = action;
			_noneMessage_23 = noneMessage;
			_time_24 = time;
			_sb_25 = sb;
		}

		public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
		{
			return new Player.OneActionOnSomethingAllGenerator.OneActionOnSomethingAllEnumerator(_title_21, _action_22, _noneMessage_23, _time_24, _sb_25);
		}

		[System.Serializable]
		internal sealed class OneActionOnSomethingAllEnumerator :
				Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, Events
		{
			internal Inventory _i_26;

			internal UnityEngine.YieldInstruction _selection;

			internal UnityScript.Lang.Array _itemList_27;

			internal int _n_28;

			internal object _item;

			internal Events _itemEnumerator;

			internal string _title_29;

			internal string _action_30;

			internal string _noneMessage_31;

			internal float _time_32;

			internal SpecialButtons _sb_33;

			public OneActionOnSomethingAllEnumerator(string title, string action, string noneMessage, float time, SpecialButtons sb)
			{
				_title_29 = title;
				_action_30 = action;
				_noneMessage_31 = noneMessage;
				_time_32 = time;
				_sb_33 = sb;
			}

			/// <summary>
			/// Multi-select action: the player flags quantities across the inventory, confirms, and
			/// then each flagged item or part-stack gets the action.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						// Answer 1 is the confirm button; any other answer drops the selection and
						// no time is spent.
						if (WI.messageAnswer == 1)
						{
							_itemList_27 = new UnityScript.Lang.Array();
							_n_28 = 0;
							while (_n_28 < _i_26.items.Length)
							{
								// The flags array holds the count picked per slot, in the same
								// index order as items. A flag of 0 means the slot was not picked.
								if (_i_26.flags[_n_28] > 0)
								{
									// A partial pick splits the stack. For example, flagging 2 of
									// a stack of 5 unmerges a stack of 2, and 3 stay behind in the
									// slot.
									if (_i_26.flags[_n_28] < _i_26.items[_n_28].count)
									{
										_itemList_27.Add((object)_i_26.items[_n_28].Unmerge(_i_26.flags[_n_28]));
									}
									else
									{
										_itemList_27.Add((object)_i_26.items[_n_28]);
									}
								}
								_n_28++;
							}
							// Time is charged once for the whole batch, and only when at least one
							// item was picked.
							if (_itemList_27.length > 0)
							{
								Player.creature.UseTime(_time_32);
								// The list is built first and acted on afterward, so DoAction
								// calls that change the inventory cannot disturb the flags scan
								// above.
								_itemEnumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator((object)_itemList_27);
								while (_itemEnumerator.MoveNext())
								{
									_item = _itemEnumerator.Current;
									((Item)_item).DoAction(_action_30);
									UnityScript.Lang.UnityRuntimeServices.Update(_itemEnumerator, _item);
								}
							}
						}
						YieldDefault(1);
						return false;
				}
				_i_26 = Player.creature.inventory;
				_selection = WI.DoInventorySelectMultipleFiltered(_i_26, _title_29, _action_30, Player.ItemHasAction, new string[]{_action_30});
				// The extra inventory buttons are set after the menu is requested, because they
				// apply to the menu that was just opened.
				WI.SetInventoryButtons(_sb_33);
				if (_selection != null)
				{
					return Yield(2, _selection);
				}
				WI.DoMessage(_title_29, _noneMessage_31);
				YieldDefault(1);
				return false;
			}
		}
	}

	[System.Serializable]
	internal sealed class OnActionSpecialGenerator :
			Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
	{
		internal Player _self__34;

		public OnActionSpecialGenerator(Player self_)
		{
			_self__34 = self_;
		}

		public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
		{
			return new Player.OnActionSpecialGenerator.OnActionSpecialEnumerator(_self__34);
		}

		[System.Serializable]
		internal sealed class OnActionSpecialEnumerator :
				Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, Events
		{
			internal Player _self__35;

			public OnActionSpecialEnumerator(Player self_)
			{
				_self__35 = self_;
			}

			/// <summary>
			/// A special wall takes priority. With no wall nearby, this falls back to the normal
			/// quaff menu.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						// Any non-zero answer means "Drink", the second button.
						if (WI.messageAnswer > 0)
						{
							_self__35.currentSpecialWalls.QuaffBy(Player.creature);
							return false;
						}
						break;
					case 3:
						// If TriggerQuaff set didInteract, the wall consumed the action. Otherwise
						// control falls through to the regular quaff menu.
						if (Player.didInteract)
						{
							return false;
						}
						break;
					default:
						if (_self__35.currentSpecialWalls)
						{
							// This is cleared before the wall's coroutine runs, so that only that
							// coroutine can set it to true.
							Player.didInteract = false;
							if (_self__35.currentSpecialWalls.Quaffable())
							{
								return Yield(2, WI.DoModalDialog(_self__35.currentSpecialWalls.Label(), "Drink from the " + _self__35.currentSpecialWalls.Label() + "?", new string[]{"No", "Drink"}));
							}
							return Yield(3, _self__35.StartCoroutine_Auto(_self__35.currentSpecialWalls.TriggerQuaff(Player.creature)));
						}
						break;
				}
				// Once the player has drunk green bottles, the "nothing to drink" message adds a
				// hint to buy more.
				if (_self__35.greenBottlesDrunk != 0)
				{
					_self__35.StartCoroutine_Auto(_self__35.OneActionOnSomething("Quaff", "Quaff", "You have nothing to drink.\nGo to the store and buy some more.", Player.quaffTime));
				}
				else
				{
					_self__35.StartCoroutine_Auto(_self__35.OneActionOnSomething("Quaff", "Quaff", "You have nothing to drink.", Player.quaffTime));
				}
				YieldDefault(1);
				return false;
			}
		}
	}

	[System.Serializable]
	internal sealed class OnActionAsFountainGenerator :
			Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
	{
		internal FountainWall _f_36;

		internal Player _self__37;

		public OnActionAsFountainGenerator(FountainWall f, Player self_)
		{
			_f_36 = f;
			_self__37 = self_;
		}

		public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
		{
			return new Player.OnActionAsFountainGenerator.OnActionAsFountainEnumerator(_f_36, _self__37);
		}

		[System.Serializable]
		internal sealed class OnActionAsFountainEnumerator :
				Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, Events
		{
			internal Item _drip_38;

			internal int _n_39;

			internal int _count_40;

			internal FountainWall _f_41;

			internal Player _self__42;

			public OnActionAsFountainEnumerator(FountainWall f, Player self_)
			{
				_f_41 = f;
				_self__42 = self_;
			}

			/// <summary>
			/// States: 2 is after the Drink/Dip dialog, 3 is after the choice of the dip item, and
			/// 4 is after the choice of how many of a stack to dip.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						// Button indices follow the dialog: 0 No, 1 Dip, 2 Drink.
						if (WI.messageAnswer == 2)
						{
							_f_41.QuaffBy(Player.creature);
							Player.didInteract = true;
							YieldDefault(1);
							return false;
						}
						if (WI.messageAnswer != 1)
						{
							YieldDefault(1);
							return false;
						}
						return Yield(3, WI.DoInventorySelectOneFiltered(Player.creature.inventory, "Dip into Fountain", _self__42.ItemIsDippable));
					case 3:
						if (!WI.inventorySelectedItem)
						{
							YieldDefault(1);
							return false;
						}
						_drip_38 = WI.inventorySelectedItem;
						// A single item dips with a count of 1. Only stacks go on to ask how many.
						_count_40 = 1;
						if (WI.inventorySelectedItem.count > 1)
						{
							// The multi-select list is filtered to this one item, so the first
							// flagged slot found in state 4 is that item.
							return Yield(4, WI.DoInventorySelectMultipleFiltered(Player.creature.inventory, "Dip into Fountain", "Dip", _drip_38.IsThis));
						}
						break;
					case 4:
						// If the flagged count is 0 everywhere, drip stays null and nothing is
						// dipped.
						if (WI.messageAnswer >= 1)
						{
							_drip_38 = null;
							_n_39 = 0;
							while (_n_39 < Player.creature.inventory.items.Length)
							{
								if (Player.creature.inventory.flags[_n_39] > 0)
								{
									_drip_38 = Player.creature.inventory.items[_n_39];
									_count_40 = Player.creature.inventory.flags[_n_39];
									break;
								}
								_n_39++;
							}
						}
						else
						{
							_drip_38 = null;
						}
						break;
					default:
						// A fountain with no charges is refused before any dialog. Negative charge
						// values still open the dialog.
						if (_f_41.charges == 0)
						{
							WI.DoQuickMessage("The fountain is dry.");
							return false;
						}
						return Yield(2, WI.DoModalDialog("Fountain", "Drink from the fountain, or dip something into it?", new string[]{"No", "Dip", "Drink"}));
				}
				if ((bool)_drip_38)
				{
					WI.DoQuickMessage(string.Concat(new object[]{
								"You dip ",
								_drip_38.LabelThe(_count_40),
								" into the fountain."
							}));
					_f_41.Activate(_drip_38, _count_40);
					// A dip costs a fixed half turn. Drinking leaves the cost to QuaffBy.
					Player.creature.UseTime(0.5f);
					Player.didInteract = true;
				}
				YieldDefault(1);
				return false;
			}
		}
	}

	[System.Serializable]
	internal sealed class UseLiftGenerator :
			Boo.Lang.GenericGenerator<UnityEngine.Coroutine>
	{
		internal LiftControl _lc_43;

		internal Player _self__44;

		public UseLiftGenerator(LiftControl lc, Player self_)
		{
			_lc_43 = lc;
			_self__44 = self_;
		}

		public override System.Collections.Generic.IEnumerator<UnityEngine.Coroutine> GetEnumerator()
		{
			return new Player.UseLiftGenerator.UseLiftEnumerator(_lc_43, _self__44);
		}

		[System.Serializable]
		internal sealed class UseLiftEnumerator :
				Boo.Lang.GenericGeneratorEnumerator<UnityEngine.Coroutine>, Events
		{
			internal UnityEngine.Vector3 _pos_45;

			internal Room _room;

			internal Creature[] _others_46;

			internal Creature[] _creaturesInCage_47;

			internal int _n_48;

			internal LiftControl _lc_49;

			internal Player _self__50;

			public UseLiftEnumerator(LiftControl lc, Player self_)
			{
				_lc_49 = lc;
				_self__50 = self_;
			}

			/// <summary>
			/// Runs only when every check passes. Each failure turns the lift control off and
			/// returns without a move.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						_lc_49.TurnOff();
						YieldDefault(1);
						return false;
				}
				if (_self__50.busy)
				{
					_lc_49.TurnOff();
					return false;
				}
				_pos_45 = _lc_49.lift.transform.position;
				_room = Dungeon.instance.RoomAt(_pos_45);
				// The edge test leaves a one-level margin. With top 5 and height 10, up is refused
				// at depth 6 or less, and down at depth 14 or more.
				if (_lc_49.up)
				{
					if (_room.depth <= Dungeon.instance.gnomishMines.top + 1)
					{
						WI.DoQuickMessage("You are already at the top.");
						_lc_49.TurnOff();
						return false;
					}
				}
				else if (_room.depth >= Dungeon.instance.gnomishMines.top + Dungeon.instance.gnomishMines.height - 1)
				{
					WI.DoQuickMessage("You are already at the bottom.");
					_lc_49.TurnOff();
					return false;
				}
				// Any creature within 3 units that BlockingLift accepts stops the lift, the player
				// included.
				_others_46 = Creature.AllInRange(_pos_45, 3, _lc_49.BlockingLift);
				if (_others_46.Length > 0)
				{
					// The player is reported first; one creature is named; two or more get a
					// general message.
					if (System.Array.IndexOf(_others_46, Player.creature) >= 0)
					{
						WI.DoQuickMessage("Your body is blocking the lift cage.");
					}
					else if (_others_46.Length == 1)
					{
						WI.DoQuickMessage(_others_46[0].LabelThe() + " is blocking the lift cage.");
					}
					else
					{
						WI.DoQuickMessage("Creatures are blocking the lift cage.");
					}
					_lc_49.TurnOff();
					return false;
				}
				_creaturesInCage_47 = Creature.AllInRange(_pos_45, 3, LiftControl.InLift);
				if (System.Array.IndexOf(_creaturesInCage_47, Player.creature) < 0)
				{
					WI.DoQuickMessage("You're not in the lift cage!");
					_lc_49.TurnOff();
					return false;
				}
				_n_48 = 0;
				// The lift waits until every creature in the cage has caught up with the player's
				// time. Until then it returns false and does nothing, so the creatures act before
				// they are moved.
				while (_n_48 < _creaturesInCage_47.Length)
				{
					if (_creaturesInCage_47[_n_48].time < Player.creature.time)
					{
						return false;
					}
					_n_48++;
				}
				// Each move shifts the lift 10 units along the y axis over 2 seconds: positive
				// going up, negative going down.
				return Yield(2, _self__50.StartCoroutine_Auto(_self__50.MoveLift(2f, !_lc_49.up ? -10f : 10f)));
			}
		}
	}

	public virtual System.Collections.Generic.IEnumerator<object> MoveLift(float liftTime, float dy) { return new MoveLiftGenerator(liftTime, dy, this).GetEnumerator(); }

	[System.Serializable]
	internal sealed class MoveLiftGenerator :
			Boo.Lang.GenericGenerator<object>
	{
		internal float _liftTime_51;

		internal float _dy_52;

		internal Player _self__53;

		public MoveLiftGenerator(float liftTime, float dy, Player self_)
		{
			_liftTime_51 = liftTime;
			_dy_52 = dy;
			_self__53 = self_;
		}

		public override System.Collections.Generic.IEnumerator<object> GetEnumerator()
		{
			return new Player.MoveLiftGenerator.MoveLiftEnumerator(_liftTime_51, _dy_52, _self__53);
		}

		[System.Serializable]
		internal sealed class MoveLiftEnumerator :
				Boo.Lang.GenericGeneratorEnumerator<object>, Events
		{
			internal UnityEngine.Vector3 _pos_54;

			internal Creature[] _creaturesInCage_55;

			internal UnityEngine.Vector3[] _origPositions_56;

			internal int _n_57;

			internal float _t0_58;

			internal float _t_59;

			internal UnityEngine.Vector3 _d_60;

			internal Room _newRoom_61;

			internal UnityEngine.Vector3 _d_62;

			internal float _liftTime_63;

			internal float _dy_64;

			internal Player _self__65;

			public MoveLiftEnumerator(float liftTime, float dy, Player self_)
			{
				_liftTime_63 = liftTime;
				_dy_64 = dy;
				_self__65 = self_;
			}

			/// <summary>
			/// Animates the lift and its passengers over liftTime seconds, one frame per step, then
			/// snaps everything to the final position.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						break;
					default:
						// The creatures in the cage and their start positions are captured once,
						// so the same set moves together for the whole ride.
						_pos_54 = Dungeon.instance.gnomishMines.lift.position;
						_creaturesInCage_55 = Creature.AllInRange(_pos_54, 3, LiftControl.InLift);
						_origPositions_56 = new UnityEngine.Vector3[_creaturesInCage_55.Length];
						_n_57 = 0;
						while (_n_57 < _creaturesInCage_55.Length)
						{
							_origPositions_56[_n_57] = ((UnityEngine.Component)_creaturesInCage_55[_n_57]).transform.position;
							// Other creatures are taken out of the dungeon grid for the ride and
							// put back at the end. The player is handled through SetNewPlayerRoom.
							if (!_creaturesInCage_55[_n_57].IsPlayer())
							{
								Dungeon.instance.RemoveCreatureAt(_origPositions_56[_n_57], _creaturesInCage_55[_n_57]);
							}
							_n_57++;
						}
						_t0_58 = UnityEngine.Time.time;
						_t_59 = 0;
						_d_60 = new UnityEngine.Vector3(0, _dy_64, 0);
						// busy blocks new lift requests and shop dialogs until the ride ends.
						_self__65.busy = true;
						_newRoom_61 = Dungeon.instance.RoomAt(_pos_54 + _d_60);
						// The destination room is entered at the start, so it is in place while
						// the cage moves.
						_newRoom_61.PlayerEnter();
						break;
				}
				if (_t0_58 + _liftTime_63 > UnityEngine.Time.time)
				{
					// Progress runs from 0 to 1 over liftTime. InCubic makes it start slowly, and
					// OutBackE with 0.25 overshoots a little before it settles.
					_t_59 = UnityEngine.Mathf.Lerp(0f, 1f, (UnityEngine.Time.time - _t0_58) / _liftTime_63);
					_t_59 = Easing.OutBackE(0, 1, Easing.InCubic(0f, 1f, _t_59), 0.25f);
					_d_62 = _d_60 * _t_59;
					_n_57 = 0;
					while (_n_57 < _creaturesInCage_55.Length)
					{
						// A creature may be destroyed during the ride, so dead references are
						// skipped.
						if ((bool)_creaturesInCage_55[_n_57])
						{
							((UnityEngine.Component)_creaturesInCage_55[_n_57]).transform.position = _origPositions_56[_n_57] + _d_62 * (_dy_64 <= 0 ? 0.999f : 1.001f);
						}
						_n_57++;
					}
					Dungeon.instance.gnomishMines.lift.position = _pos_54 + _d_62;
					return YieldDefault(2);
				}
				// The last frame uses the full offset, so riders never stop short because of the
				// easing.
				_n_57 = 0;
				while (_n_57 < _creaturesInCage_55.Length)
				{
					if ((bool)_creaturesInCage_55[_n_57])
					{
						((UnityEngine.Component)_creaturesInCage_55[_n_57]).transform.position = _origPositions_56[_n_57] + _d_60 * (_dy_64 <= 0 ? 0.999f : 1.001f);
						if (!_creaturesInCage_55[_n_57].IsPlayer())
						{
							Dungeon.instance.SetCreatureAt(((UnityEngine.Component)_creaturesInCage_55[_n_57]).transform.position, _creaturesInCage_55[_n_57]);
						}
					}
					_n_57++;
				}
				Dungeon.instance.gnomishMines.lift.position = _pos_54 + _d_60;
				_self__65.busy = false;
				Player.creature.SetNewPlayerRoom(_newRoom_61);
				// The ride costs a quarter turn after busy has been cleared.
				Player.creature.UseTime(0.25f);
				YieldDefault(1);
				return false;
			}
		}
	}

	[System.Serializable]
	internal sealed class DoActionOnPortalGenerator :
			Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
	{
		internal TriggerInteraction _ti_66;

		public DoActionOnPortalGenerator(TriggerInteraction ti)
		{
			_ti_66 = ti;
		}

		public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
		{
			return new Player.DoActionOnPortalGenerator.DoActionOnPortalEnumerator(_ti_66);
		}

		[System.Serializable]
		internal sealed class DoActionOnPortalEnumerator :
				Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, Events
		{
			internal string[] _options_67;

			internal TriggerInteraction.Options _o_68;

			internal int _i_69;

			internal TriggerInteraction.Options[] _optionArray;

			internal int _optionCount;

			internal TriggerInteraction _ti_70;

			public DoActionOnPortalEnumerator(TriggerInteraction ti)
			{
				_ti_70 = ti;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						// Answer 0 is Cancel. Answer k maps to options[k-1], because Cancel takes
						// index 0.
						if (WI.messageAnswer != 0)
						{
							Player.didInteract = true;
							// The yield result is only set on the chosen path. Cancel returns
							// false with nothing set.
							new EffectInput(Player.creature).ActivateOnce(_ti_70.options[WI.messageAnswer - 1].effect);
							YieldDefault(1);
						}
						return false;
				}
				// Cancel comes first, then one button per option in order. This keeps
				// messageAnswer-1 lined up with the options array.
				_options_67 = new string[]{
							"Cancel"
						};
				_i_69 = 0;
				_optionArray = _ti_70.options;
				_optionCount = _optionArray.Length;
				while (_i_69 < _optionCount)
				{
					_o_68 = _optionArray[_i_69];
					_options_67 = (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), (System.Array)_options_67, (System.Array)new string[]{
								_o_68.button});
					_i_69++;
				}
				return Yield(2, WI.DoModalDialog(_ti_70.actionTitle, _ti_70.actionPrompt, _options_67));
			}
		}
	}

	[System.Serializable]
	internal sealed class OnActionAsShopKeepWallGenerator :
			Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
	{
		internal Shop _s_71;

		internal Player _self__72;

		public OnActionAsShopKeepWallGenerator(Shop s, Player self_)
		{
			_s_71 = s;
			_self__72 = self_;
		}

		public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
		{
			return new Player.OnActionAsShopKeepWallGenerator.OnActionAsShopKeepWallEnumerator(_s_71, _self__72);
		}

		[System.Serializable]
		internal sealed class OnActionAsShopKeepWallEnumerator :
				Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, Events
		{
			internal bool _buy_73;

			internal bool _service_74;

			internal Inventory _selling_75;

			internal bool _sell_76;

			internal bool _shopKeep_78;

			internal bool _canBuy_77;

			internal int _n_79;

			internal string _prompt_80;

			internal string[] _buttons_81;

			internal UnityEngine.YieldInstruction _selection;

			internal Shop _s_82;

			internal Player _self__83;

			public OnActionAsShopKeepWallEnumerator(Shop s, Player self_)
			{
				_s_82 = s;
				_self__83 = self_;
			}

			/// <summary>
			/// Shop dialog states: 2 is the main menu answer, 3 is after services, 4 is after the
			/// buy selection.
			/// </summary>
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
						// A null flags array means the buy menu was dismissed, so no time is spent
						// and nothing is bought.
						if (_selling_75.flags != null)
						{
							Player.creature.UseTime(0.5f);
							_s_82.SellFlagged(_selling_75);
						}
						YieldDefault(1);
						return false;
					case 2:
						if (WI.messageAnswer == 0)
						{
							return false;
						}
						Player.didInteract = true;
						// The answer is mapped by button label, not index, because the button set
						// changes from shop to shop.
						_buy_73 = _buttons_81[WI.messageAnswer] == "Buy";
						_service_74 = _buttons_81[WI.messageAnswer] == "Services";
						break;
					default:
						// No shop dialog opens during a lift ride or while another screen is open.
						if (_self__83.busy || WI.ScreenBusy())
						{
							return false;
						}
						_buy_73 = true;
						_service_74 = false;
						_selling_75 = _s_82.GetInventory();
						// Known item identities are applied to the shop stock before it is shown.
						_self__83.ApplySpecialKnowledge(_selling_75, false);
						WI.messageAnswer = 0;
						// A keeperless shop gives a message only when it names a keeper creature.
						// It can also run its own command, and it never opens a dialog.
						if (!_s_82.ShopKeeperPresent())
						{
							if (!string.IsNullOrEmpty(_s_82.shopKeeperCreature))
							{
								if (!_s_82.shopKeeper || _s_82.shopKeeper.IsDead())
								{
									WI.DoQuickMessage("The store seems abandoned.");
								}
								else
								{
									WI.DoQuickMessage(_s_82.shopKeeper.LabelThe() + " is not here to serve you.");
								}
							}
							if (!string.IsNullOrEmpty(_s_82.abandonedShopCommand))
							{
								Player.DoCommand(_s_82.abandonedShopCommand);
							}
							return false;
						}
						// A shopkeeper who is hostile does not trade.
						if (_s_82.shopKeeper.peace.Off())
						{
							return false;
						}
						// The shopkeeper must be within 1.4 units, which covers adjacent tiles
						// including diagonals.
						if (!(_s_82.shopKeeper.DistanceTo(Player.creature) <= 1.4f))
						{
							return false;
						}
						_sell_76 = _s_82.buy != ShopBuyType.Nothing;
						// A sell count of "0" or an empty string marks a shop that does not stock
						// goods for sale.
						_shopKeep_78 = _s_82.sellCountDice != "0" && _s_82.sellCountDice != string.Empty;
						_canBuy_77 = _selling_75.items.Length > 0 && _shopKeep_78;
						_n_79 = _s_82.services.Length;
						_prompt_80 = "Are you here ";
						if (_sell_76 && _canBuy_77 && _n_79 != 0)
						{
							_prompt_80 += "for services, to sell, or to buy?";
						}
						else if (_sell_76 && _canBuy_77)
						{
							_prompt_80 += "to sell or to buy?";
						}
						else if (_sell_76 && _n_79 != 0)
						{
							_prompt_80 += "for services or to sell?";
						}
						else if (!_sell_76 && _canBuy_77 && _n_79 != 0)
						{
							_prompt_80 += "for services or to buy?";
						}
						else if (!_sell_76 && _canBuy_77)
						{
							_prompt_80 += "to buy?";
						}
						else if (_sell_76 && !_canBuy_77)
						{
							_prompt_80 += "to sell?";
						}
						else if (!_sell_76 && _n_79 != 0)
						{
							_prompt_80 += "for services?";
						}
						else
						{
							_prompt_80 = string.Empty;
						}
						// A shop that normally stocks goods but has none left says so before the
						// prompt.
						if (_shopKeep_78 && !_canBuy_77)
						{
							_prompt_80 = "I'm out of stock. " + _prompt_80;
						}
						if (_s_82.storeCredit > 0)
						{
							_prompt_80 += " You have " + _s_82.storeCredit + " coins of store credit.";
						}
						else if (_s_82.storeCredit < 0)
						{
							_prompt_80 += " You still owe me " + -_s_82.storeCredit + " coins.";
						}
						// Button order is Nothing, Services, Sell, Buy. Each appears only when
						// that option is available, and index 0 is always Nothing.
						_buttons_81 = new string[]{
									"Nothing"
								};
						if (_n_79 != 0)
						{
							_buttons_81 = (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), (System.Array)_buttons_81, (System.Array)new string[]{
										"Services"
									});
						}
						if (_sell_76)
						{
							_buttons_81 = (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), (System.Array)_buttons_81, (System.Array)new string[]{
										"Sell"
									});
						}
						if (_canBuy_77)
						{
							_buttons_81 = (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), (System.Array)_buttons_81, (System.Array)new string[]{
										"Buy"
									});
						}
						// A shop that offers only services skips the menu and goes straight to
						// services.
						if (_sell_76 || _shopKeep_78)
						{
							return Yield(2, WI.DoModalDialog(_s_82.shopKeeper.LabelA(), "\"" + _prompt_80 + "\"", _buttons_81));
						}
						if (_n_79 != 0)
						{
							_service_74 = true;
						}
						else
						{
							WI.DoQuickMessage("\"I'm out of stock. Come back later, maybe.\"");
							return false;
						}
						break;
				}
				if (_service_74)
				{
					return Yield(3, _self__83.StartCoroutine_Auto(_s_82.DoServices()));
				}
				if (_buy_73)
				{
					// Buying uses the shop's inventory, and the result is applied in state 4.
					_selection = WI.DoInventorySelectMultiple(_selling_75, !_s_82.ShopKeeperPresent() ? "Unkept Shop" : _s_82.shopKeeper.LabelA(), "Buy");
					if (_selection != null)
					{
						WI.inventoryShop = _s_82;
						WI.inventoryShopMode = !_s_82.ShopKeeperPresent() ? ShopMode.NoShopKeeper : ShopMode.Buy;
						return Yield(4, _selection);
					}
				}
				else
				{
					// If the answer was neither Buy nor Services, it was Sell.
					Player.SellToShop(_s_82);
				}
				YieldDefault(1);
				return false;
			}
		}
	}

	[System.Serializable]
	internal sealed class OnActionAsShopBuyGenerator :
			Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
	{
		internal Shop _s_84;

		public OnActionAsShopBuyGenerator(Shop s)
		{
			_s_84 = s;
		}

		public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
		{
			return new Player.OnActionAsShopBuyGenerator.OnActionAsShopBuyEnumerator(_s_84);
		}

		[System.Serializable]
		internal sealed class OnActionAsShopBuyEnumerator :
				Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, Events
		{
			internal Inventory _inventory_85;

			internal UnityEngine.YieldInstruction _selection;

			internal Shop _s_86;

			public OnActionAsShopBuyEnumerator(Shop s)
			{
				_s_86 = s;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						// A null flags array means the sell menu was cancelled.
						if (_inventory_85.flags != null)
						{
							Player.creature.UseTime(0.5f);
							_s_86.BuyFlagged();
						}
						YieldDefault(1);
						return false;
				}
				_inventory_85 = Player.creature.inventory;
				// Only items the shop will buy are listed, and items it already owns start out
				// flagged.
				_selection = WI.DoInventorySelectMultipleFilteredInitialized(_inventory_85, _s_86.shopKeeper.LabelA(), "Sell", _s_86.WillBuy, _s_86.OwnsItem);
				if (_selection != null)
				{
					WI.inventoryShop = _s_86;
					WI.inventoryShopMode = ShopMode.Sell;
					return Yield(2, _selection);
				}
				WI.DoQuickMessage("\"You have nothing I want, sorry.\"");
				YieldDefault(1);
				return false;
			}
		}
	}

}
