/*
 * Chooses renderer materials by the current quality level. Each QualityMaterial whose inclusive
 * qualityFrom..qualityTo range holds the level writes its material into slot materialNumber. Awake
 * captures the defaults and applies them once, and OnQualityChanged first resets to the defaults,
 * so later matching entries overwrite earlier ones for the same slot.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
 
[System.Serializable]
public class QualityMaterial
{
	public QualityLevel qualityFrom;
	public QualityLevel qualityTo;
	
	public Material material;
	public int materialNumber;
}

[System.Serializable]
public class AlternateMaterialsForQuality : MonoBehaviour
{
	public QualityMaterial[] alternatives;
	
	private Material[] defaultMaterials;
	
	public virtual void Awake()
	{
		defaultMaterials = GetComponent<Renderer>().sharedMaterials;
		OnQualityChanged();
	}
	
	public virtual void OnQualityChanged()
	{
		int qual = QualitySettings.GetQualityLevel();
		
		GetComponent<Renderer>().sharedMaterials = defaultMaterials;
		
		foreach(QualityMaterial qm in alternatives) {
			
			if((int)qm.qualityFrom <= qual && qual <= (int)qm.qualityTo) {
				
				Material[] mats = GetComponent<Renderer>().sharedMaterials;
				// materialNumber must be below the renderer's material count. For example, with
				// two materials and quality 3, an entry covering 2..4 with materialNumber 1
				// replaces only the second material.
				mats[qm.materialNumber] = qm.material;
				GetComponent<Renderer>().sharedMaterials = mats;
			}
		}
	}
	
	public virtual void Main()
	{
	}
}
