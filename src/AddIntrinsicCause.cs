using System;
using Boo.Lang.Runtime;
using UnityEngine;

/// <summary>
/// While worn, adds a cause to the target's intrinsic; removal must pass the same cause or it may
/// not match. Used up (a potion, a fountain's water), it gives the intrinsic for timeDice of time.
/// </summary>
[System.Serializable] public class AddIntrinsicCause : MonoBehaviour { public Intrinsic intrinsic;
public bool identifyCause; public string timeDice = string.Empty;
/// <summary>
/// Restrictions are checked the same way on equip and unequip so causes stay paired. With
/// identifyCause off, a null cause is added, hiding which item granted it.
/// </summary>
public EffectRestrictions restrictions; public AddIntrinsicCause() { this.identifyCause=true; this.restrictions=EffectRestrictions.None; } public virtual void ActivateEquipEffect(EffectInput input) { if(((restrictions == EffectRestrictions.PlayerOnly && !input.target.IsPlayer()) || (restrictions == EffectRestrictions.NonPlayerOnly && input.target.IsPlayer())))
 return;input.target.intrinsic[(int)intrinsic].AddCause(
!identifyCause?null:input.item);
}  public virtual void DeactivateEquipEffect(EffectInput input) { if((restrictions == EffectRestrictions.PlayerOnly && !input.target.IsPlayer()) || (restrictions == EffectRestrictions.NonPlayerOnly && input.target.IsPlayer()))
 return; input.target.intrinsic[(int)intrinsic].RemoveCause(
!identifyCause?null:input.item); } public virtual void ActivateEffect(EffectInput input) { if((restrictions == EffectRestrictions.PlayerOnly && !input.target.IsPlayer()) || (restrictions == EffectRestrictions.NonPlayerOnly && input.target.IsPlayer()))
 return; input.target.intrinsic[(int)intrinsic].AddTime(input.target.rnd.Dice(timeDice),
!identifyCause?null:input.item); } public virtual void Main() { } }
