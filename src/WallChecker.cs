/*
 * Only in the editor, and while a dungeon instance exists, this recolors the object each frame
 * with the dungeon's debug color for its position.
 */
using UnityEngine;
using System;

[System.Serializable]
public class WallChecker : MonoBehaviour {
	public void Update () {
		if( Application.isEditor && Dungeon.instance  )
		{
			this.GetComponent<Renderer>().material.color = Dungeon.instance.IsWallQuickDebug( this.transform.position );
		}
	}
}
