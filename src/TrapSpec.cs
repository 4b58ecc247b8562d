/*
 * Pairs a trap with an inclusive room depth range and tests whether a room falls within it.
 */
using System;
using UnityEngine;

[Serializable]
public class TrapSpec {
    public Trap trap;
    public int depthMin;
    public int depthMax = 100;
    
    public virtual bool AllowedIn(Room r)
    {
        // Both bounds inclusive: with the defaults 0 and 100, depth 100 passes and 101 fails.
        bool allowed = r.depth >= depthMin;
        if (allowed)
        {
            allowed = r.depth <= depthMax;
        }
        return allowed;
    }
}
