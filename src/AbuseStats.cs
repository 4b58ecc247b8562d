/*
 * Lowers by one the exercise value of each ability score whose flag is set on the effect's target
 * when ActivateEffect runs. The flags are public fields, so each instance picks which scores it
 * touches.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[System.Serializable] public class AbuseStats : MonoBehaviour { public bool exerciseSTR; public bool exerciseDEX;public bool exerciseCON;public bool exerciseINT;public bool exerciseWIS;public bool exerciseCHA; public virtual void ActivateEffect(EffectInput input) { if (exerciseSTR) input.target.STR.exercise=input.target.STR.exercise-1 ;if (exerciseDEX) input.target.DEX.exercise=input.target.DEX.exercise-1; if(exerciseCON) input.target.CON.exercise = input.target.CON.exercise-1 ;if (exerciseINT) input.target.INT.exercise = input.target.INT.exercise-1 ;if (exerciseWIS) input.target.WIS.exercise=input.target.WIS.exercise-1;if (exerciseCHA) input.target.CHA.exercise=input.target.CHA.exercise-1 ; }  public virtual void Main() { } }
