/*
 * Adds to Creature a teleport-effect coroutine and the enums for attitude, movement state, ragdoll
 * joints, visibility and how a creature appears in its starting room.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;

public partial class Creature : MonoBehaviour, SimpleIndexable
{
    /// <summary>
    /// Hides the animated model, plays out and in effects at the origin and at HotSpot(), and
    /// finishes the teleport about 0.9 seconds later. A second call while doingTeleportVisual is
    /// set returns at once.
    /// </summary>
    IEnumerator TeleportVisual(Vector3 origin, bool suspendOrigin)
    {
        if (doingTeleportVisual) yield break;
        doingTeleportVisual = true;
        if (IsPlayer()) WI.AddActiveVisualEffect();
        if (_animation) _animation.gameObject.SetActive(false);

        // Both effect objects are destroyed after 2 seconds, whether or not the coroutine reaches
        // its end.
        GameObject outVisual = (GameObject)Instantiate(Dungeon.instance.teleportOutVisual, origin, Quaternion.identity);
        GameObject inVisual = (GameObject)Instantiate(Dungeon.instance.teleportInVisual, HotSpot(), Quaternion.identity);
        Destroy(outVisual, 2f);
        Destroy(inVisual, 2f);

        // Both waits are skipped when the creature's GameObject is inactive.
        if (gameObject.activeSelf) yield return new WaitForSeconds(0.3f);

        if (IsPlayer()) Player.freezeCamera = false;
        // With suspendOrigin, the room at the origin point and its connected rooms are suspended
        // before the player enters the current room.
        if (suspendOrigin) Dungeon.instance.RoomAt(origin).SuspendConnected();
        if (IsPlayer()) currentRoom.PlayerEnter();

        if (gameObject.activeSelf) yield return new WaitForSeconds(0.6f);

        // EndTeleport runs only after both waits, so it comes after the room changes above.
        EndTeleport();
        yield return null;
    }

    [Serializable]
    public enum Attitude
    {
        Normal = 0,
        Defensive = 1,
        Aggressive = 2,
        Evasive = 3,
    }

    [Serializable]
    public enum CharacterState
    {
        Idle = 0,
        Walking = 1,
        Climbing = 2,
        Jumping = 4,
    }

    [Serializable]
    public enum RagdollJointType
    {
        Skeletal = 0,
        Blob = 1,
        Pieces = 2,
        SkeletalFallAway = 3,
        PiecesFallAway = 4,
    }

    [Serializable]
    public enum SpecialVisualization
    {
        None = 0,
        Invisible = 1,
        InvisibleSeen = 2,
        InfraSeen = 3,
    }

    [Serializable]
    public enum StartRoomMode
    {
        NotVisible = 0,
        Wait = 1,
        StepUp = 2,
        WalkAway = 3,
        GoDownStairs = 4,
        PetGoDownStairs = 5,
    }
}
