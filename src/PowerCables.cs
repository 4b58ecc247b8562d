/*
 * Copies the source component's voltage onto the target component every 0.05 seconds, starting one
 * frame after the cable is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[System.Serializable]
public class PowerCables : MonoBehaviour {
	public CircuitComponent from;  // Power source
	public CircuitComponent to;
	
	public void OnEnable () {	
		StartCoroutine(TransferPower());
	}
	
	public virtual IEnumerator TransferPower() {
		yield return null;
		
		while(true) {
			to.SetVoltage(from.Voltage());
			yield return new WaitForSeconds(0.05f);
		}
	}
}
