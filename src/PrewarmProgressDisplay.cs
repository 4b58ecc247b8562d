/*
 * Spins the rotator and shows it only while prewarm progress is strictly between 0 and 1.
 */
using UnityEngine;
using System;

[System.Serializable]
public class PrewarmProgressDisplay : MonoBehaviour
{
	public GameObject rotator;
	public Vector3 rotation = Vector3.forward;
	
    public void Update()
	{
		float progress = Dungeon.PrewarmProgress();
		if (progress > 0 && progress < 1)
		{
			rotator.SetActive(true);
			rotator.transform.Rotate(rotation * Time.deltaTime);
		}
		else
			rotator.SetActive(false);
	}
}
