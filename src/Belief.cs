/*
 * Describes a belief as a name and a deity, with virtual defaults that specific beliefs can
 * override for prayers, holy-book text, talismans and modifiers to eating, mana and charisma. One
 * shared instance of each listed belief lives in a static array that Named searches. The holy-book
 * screen builds its text from Description and reports the player's choice through
 * WI.messageAnswer.
 */
using System;
using P31RestKit;
using UnityEngine;
using UnityScript.Lang;

using Object = UnityEngine.Object;
using Array  = System.Array;

[System.Serializable]
public class Belief {
	public string name;
	public string deity;
	public Belief( string n, string d ) {
		name = n;
		deity = d;
	}
	
	[System.NonSerialized]
	public static FoodGod foodGod = new FoodGod();
	[System.NonSerialized]
	public static NorseGods norseGods = new NorseGods();
	[System.NonSerialized]
	public static NoGods noGods = new NoGods();
	[System.NonSerialized]
	public static InnerGod innerGod = new InnerGod();
	[System.NonSerialized]
	public static DarkGod darkGod = new DarkGod();
	[System.NonSerialized]
	public static NatureGod natureGod = new NatureGod();
	[System.NonSerialized]
	public static LuckGod luckGod = new LuckGod();
	[System.NonSerialized]
	public static PassionGod passionGod = new PassionGod();
	[System.NonSerialized]
	public static AncestorGods ancestorGods = new AncestorGods();
	[System.NonSerialized]
	public static DruidGods druidGods = new DruidGods();
	
	/// <summary>
	/// Named searches this array in order, so with duplicate names the earlier entry is returned.
	/// </summary>
	[System.NonSerialized]
	public static Belief[] beliefs = new Belief[] {
		noGods, foodGod, norseGods, innerGod, darkGod, natureGod, luckGod, passionGod, ancestorGods, druidGods
	};
	
	
	public virtual string PrimaryDeity( Alignment alignment ) {
		return deity;
	}
	
	
	/// <summary>
	/// Draws one frame of the holy-book screen and returns true once a button is pressed, leaving
	/// WI.messageAnswer at 1 to accept or 0 to decline. Paragraphs come from splitting the
	/// description at blank lines; the accept button sits above the last paragraph and the decline
	/// button below it. A player who already holds this belief sees only OK, which answers 1.
	/// </summary>
	public virtual bool BookGUI() {
		bool special = false;
		string[] lines = Description(null).Split(new string[] {"\n\n"}, StringSplitOptions.None);
		GUILayout.Label(HolyBookMessage(), WI.labelCenterWrapStyle);
		if (Player.creature.belief==this) {
			GUILayout.Label("This is already your belief.", WI.labelCenterWrapStyle);
			if (WI.input.Button("OK")) {
				WI.messageAnswer = 1;
				special = true;
			}
		}
		else {
			for (	int i=0; i<lines.Length; i++) {
				
				if (i==lines.Length - 1) {
					
					// A deity of exactly "no gods" gets a Disbelieve label instead.
					if (WI.input.Button(deity==  "no gods" ? ("Disbelieve!") : "Believe!") ) {
						
						WI.messageAnswer = 1;
						special = true;
					}
					
					GUILayout.Label(lines[i], WI.labelSmallWrapStyle);
					
					// With no current belief the decline button reads Ignore; otherwise it names
					// the deity the player would keep.
					if (WI.input.Button(Player.creature.belief==null ?  "Ignore" :  "Stay with " + Player.creature.belief.deity + "!")) {
						
						WI.messageAnswer = 0;
						special = true;
					}
				}
				else {
					GUILayout.Label(lines[i], WI.labelSmallWrapStyle);
				}
			}
		}
		return special;
	}
	
	
	/// <summary>
	/// A null believer gives generic wording about the belief system; otherwise the text uses the
	/// believer's pronouns. An empty deity leaves out the prayer sentence.
	/// </summary>
	public virtual string Description( Creature believer ) {
		string str = WI.Capitalize( believer==null ? name + " is a belief system." :  believer.MyP() + " belief is " + name + ".");
		if (deity==string.Empty) {  }
		else {
			str += (believer==null ?  "Believers in " + name + " pray" :  believer.It() + believer.PluralVerb(" pray")) + " to " + deity + ".";
		}
		return str;
	}
	
	
	
	public virtual string HolyBookTitle() {
		return "Holy Book";
	}
	
	
	
	public virtual string HolyBookMessage()  { return "This book promotes a belief in " + deity + "."; }
	
	
	
	
	public virtual ItemType TalismanType( Creature believer)  { return null; }
	
	
	public virtual string PrayVerb( Creature believer)  { return "Pray to " + deity + "..."; }
	public virtual Texture PrayIcon( Creature believer)  { return Dungeon.instance.brokenIcon;}
	public virtual string[] Prayers( Creature believer)  { return new string[0]; }
	public virtual Texture[] PrayerIcons( Creature believer) { return null; }
	public virtual void DoPrayer(Creature believer, string s) {}
	
	
	public virtual void GivePlayerMessage( Creature believer, string msg ) {
		GivePlayerMessage(believer, msg, deity);
	}
	
	/// <summary>
	/// Replaces every %d with the deity only when the player holds this belief, so non-believers
	/// read "something" instead.
	/// </summary>
	public virtual string PlayerMessage( Creature believer, string msg, string specificDeity ) {
		msg = msg.Replace("%d", Player.creature.belief == this ?  specificDeity : "something");
		return msg;
	}
	
	/// <summary>
	/// Nothing is shown unless the player can see the believer; the player's own messages go
	/// through WI.DoMessage with the deity passed along, while other creatures' messages appear as
	/// quick messages.
	/// </summary>
	public virtual void GivePlayerMessage( Creature believer, string msg, string specificDeity ) {
		if (Player.CanSee(believer)) {
			msg = msg.Replace("%d", Player.creature.belief == this ?  specificDeity : "something");
			if (believer.IsPlayer()) WI.DoMessage(specificDeity, msg);
			else WI.DoQuickMessage(msg);
		} 
	}
	
	public virtual bool KillableByGod( Creature c) { return c.IsAlive(); }
	public virtual void AteFood( Creature believer, float amount) {}
	public virtual void LeveledUp( Creature believer)  {}
	public virtual bool TakeTheDead( Creature believer, Creature victim, Vector3 killforce)  { return false; }
	public virtual int EatTimeMultiplier() { return 1; }
	public virtual float ManaRecoveryRate( Creature believer ) { return 1.0f; }
	public virtual bool ProvidesSkill( Creature believer, ItemType t) { return false; }
	public virtual void TimePasses( Creature believer, float deltaT ) {}
	/// <summary>
	/// Example: charisma 10 gives 0.9 + 0.1 = 1.0, and charisma 20 gives 1.1.
	/// </summary>
	public virtual float CharismaMultiplier( Creature believer ) { return 0.9f + believer.CHA.Value()*0.01f; }
	
	public static Belief Named( string s ) {
		foreach (Belief b in beliefs) {
			if (b.name==s) {
				return b;
			}
		}
		return null;
	}
	
	
	public virtual void Main() {}
	
}
