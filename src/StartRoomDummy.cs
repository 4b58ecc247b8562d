/*
 * Keeps at most one start-room object alive across scene loads. Start destroys the object kept
 * before and, unless WI.mobile is set, marks this one to survive loads.
 */
using System;
using UnityEngine;

[System.Serializable] public class StartRoomDummy : MonoBehaviour { [System.NonSerialized] public static GameObject persistentGameObject; 
   public Vector3 initialCameraPosition = new Vector3 ( 2 , - 2 , 8 ) ;
public virtual void Start () { if (persistentGameObject) UnityEngine.Object.Destroy ( persistentGameObject ) ; if ( ! WI .mobile ) { persistentGameObject = this.gameObject ; 	UnityEngine.Object.DontDestroyOnLoad ( this.gameObject ); } }  public virtual void Main () { } }
