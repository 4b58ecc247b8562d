/*
 * Dropping or throwing the stone spends one charge and, if any charge is left, arms it. Each
 * Update then grows a field object around the stone up to radius. Once the field reaches
 * minExplodeRadius and a creature is inside, a countdown starts and the field's color pulses
 * faster as it nears zero. When the countdown ends, every attackable creature in range is damaged,
 * more heavily near the centre. The creature that dropped the stone is remembered and credited
 * with the attack, and the armed state survives saving through SerializeTo and Deserialize.
 */
using UnityEngine;
using System;

[Serializable]
public class AttackStone : Item
{

    public GameObject fieldPrefab;

    public string fieldDescription = "red bubble";

    public float radius = 4;
    public float minExplodeRadius = 1.5f;
    public float growthSpeed = 1;
    public float countDownTime = 1;
    public Color colorUnarmed = Color.green;
    public Color colorBase = Color.red;
    public Color colorPulse = Color.white;
    public float emissionProportion;
    public bool pulseOnceBeforeAttack = false;
    public bool loseChargeEveryAttack = false;
    public bool oneShot = true;

    public GameObject explosion;
    public Attack attack;

    public float hitHpMin = 20;
    public float hitHpMax = 30;

    public float killForce = 2;

    GameObject field;
    Material fieldMaterial;
    float pulse = 0;
    float time = 0;
    float attackTime = 0;
    bool attacking = false;
    bool activated = false;

    Creature dropper;

    override public void Awake()
    {
        attack.effect = Dungeon.InstantiateEffect(attack.effect);
        base.Awake();
    }

    override public void SerializeTo(TextTree t, int n, bool equip)
    {
        base.SerializeTo(t, n, equip);
        t.Add("attacking", attacking);
        t.Add("activated", activated);
        t.Add("time", time);
        // attackTime is written only while attacking, and Deserialize reads it under the same
        // flag, so attacking must be restored before attackTime is read.
        if (attacking) t.Add("attackTime", attackTime);
        t.Add("dropper", dropper);
    }

    override public void Deserialize(TextTree t)
    {
        base.Deserialize(t);
        attacking = t.GetBoolean("attacking");
        activated = t.GetBoolean("activated");
        time = t.GetFloat("time");
        if (attacking) attackTime = t.GetFloat("attackTime");
        dropper = t.GetCreature("dropper");
    }


    override public bool DoAction(string action, bool giveNegativeFeedback)
    {
        if (action == "Drop" || action == "Throw")
        {
            // A player dropper is stored as Player.originalCreature and mapped back to
            // Player.creature when the attack fires, so the credit lands on the current player
            // creature.
            dropper = owner && owner.IsPlayer() ? Player.originalCreature : owner;
            attacking = false;
            activated = true;
            // Each drop costs a charge: with enchantment 1 it becomes 0 and still arms, because
            // Update runs the field while enchantment is 0 or more; with 0 it becomes -1 and
            // fades.
            enchantment--;
            if (enchantment >= 0)
            {
                // Backdating the start by 0.3 gives the field a visible size on its first frame:
                // with growthSpeed 1 the size is 0.02 + 0.3 = 0.32.
                time = (float)(Player.creature.time - 0.3f);
                if (Player.CanSee(this))
                {
                    WI.DoMessage(type.Label(true, false, true), LabelThe() + " pulses and generates " + fieldDescription);
                    IdentifyType();
                }
            }
            else
            {
                // Keeps an exhausted stone at -1 however many times it is dropped.
                enchantment = -1;
                if (type.identified && Player.CanSee(this))
                {
                    WI.DoQuickMessage(LabelThe() + " glows briefly, then fades.");
                    enchantmentKnown = true;
                }
            }
        }
        // The base action still carries out the actual drop or throw after the stone is armed.
        return base.DoAction(action, giveNegativeFeedback);
    }

    override public void OnDisable()
    {
        // The field is a separate scene object, so it has to be destroyed whenever the stone is
        // disabled.
        StopField();
    }

    public virtual void StopField()
    {
        if (field)
        {
            Destroy(field);
            field = null;
        }
    }

    /// <summary>
    /// Acts as the filter passed to Creature.AllInRange; subclasses can narrow which creatures
    /// count as targets.
    /// </summary>
    public virtual bool Attackable(Creature c)
    {
        return c.IsAlive();
    }

    override public void Update()
    {
        if (enchantment >= 0 && activated)
        {
            if (!field)
            {
                field = (GameObject)Instantiate(fieldPrefab);
                fieldMaterial = field.GetComponent<Renderer>().material;
            }
            field.transform.position = transform.position;
            // Elapsed time is measured in the player creature's game time, not frame time.
            double timeSince = Player.creature.time - time;
            // With growthSpeed 0 the field is full size at once and its scale is never set (see
            // the last step). With growthSpeed 1 and radius 4, the size is 2.02 after 2 time units
            // and stops growing at 4.
            double size = growthSpeed == 0 ? radius : 0.02f + growthSpeed * timeSince;
            float rate = 1;
            if (size >= radius) size = radius;
            Color color = new Color();
            if (size >= minExplodeRadius)
            {
                // Targets are searched 0.4 inside the drawn edge, so a creature has to be well
                // inside the field to trigger it.
                Creature[] cs = Creature.AllInRange(transform.position, (float)(size - 0.4f), Attackable);
                if (attacking)
                {
                    double timeLo = 0;
                    // If every creature leaves during the countdown, the stone disarms; timeLo
                    // stays 0 for the color step below.
                    if (cs.Length == 0) { attacking = false; }
                    else
                    {
                        timeLo = attackTime - Player.creature.time;
                        // The pulse speeds up as time runs out: with countDownTime 1, timeLo 0.4
                        // gives rate 2 and timeLo 0.1 gives rate 5.
                        if (timeLo > 0)
                            rate = (float)(rate * countDownTime / (timeLo + 0.1f));
                        else
                        {
                            AttackCreatures(cs, null, dropper && dropper.IsPlayer() ? Player.creature : dropper, 1);
                            if (oneShot)
                            {
                                UseUp();
                                // Returning skips the material update, since the stone has just
                                // been used up.
                                return;
                            }
                            else
                            {
                                // A reusable stone restarts the countdown while creatures remain
                                // in range.
                                attackTime = (float)(Player.creature.time + countDownTime);
                                if (loseChargeEveryAttack)
                                {
                                    enchantment--;
                                    // Once charges run out, the next Update takes the else branch
                                    // and StopField removes the field.
                                    if (enchantment < 0)
                                    {
                                        if (type.identified && Player.CanSee(this))
                                        {
                                            WI.DoQuickMessage(LabelThe() + " glows briefly, then fades.");
                                            enchantmentKnown = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The color goes from colorBase at the start of the countdown (timeLo equal to
                    // countDownTime) to colorPulse as timeLo reaches 0. Lerp clamps, so a negative
                    // timeLo holds colorPulse.
                    if (pulseOnceBeforeAttack)
                        color = Color.Lerp(colorPulse, colorBase, (float)(timeLo / countDownTime));
                    else
                    {
                        // The fractional part of pulse is a sawtooth from 0 to 1, so colorPulse
                        // fades from full to nothing on each cycle, 1.6 cycles per time unit at
                        // rate 1.
                        pulse += Time.deltaTime * rate * 1.6f;
                        color = colorBase + colorPulse * (1 - (pulse - Mathf.Floor(pulse)));
                    }
                }
                else if (cs.Length > 0)
                {
                    // The first creature seen starts the countdown; no damage happens on this
                    // frame.
                    attackTime = (float)(Player.creature.time + countDownTime);
                    attacking = true;
                    color = colorBase;
                }
                else color = colorUnarmed;
            }
            else color = colorUnarmed;

            // emissionProportion splits the color between the base color and the emission: 0.25
            // gives 75% base and 25% emission.
            fieldMaterial.color = color * (1 - emissionProportion);
            if (emissionProportion > 0) fieldMaterial.SetColor("_Emission", color * emissionProportion);
            if (growthSpeed != 0) field.transform.localScale = Vector3.one * (float)size;
        }
        else StopField();
    }

    public virtual void AttackCreatures(Creature[] cs, Creature exclude, Creature activator, float power)
    {
        foreach (Creature c in cs)
        {
            if (c != exclude)
            {
                Vector3 kickBack = c.HotSpot() - transform.position;
                kickBack = kickBack.normalized * (killForce / Mathf.Max(kickBack.magnitude, 0.5f));
                // Damage falls with distance: with the defaults it is 30 at the centre, 25 at half
                // the radius and 20 at the edge, scaled by power and rounded up. The shared
                // attack's damageDice is rewritten for each creature before BeAttacked is called.
                attack.damageDice = Mathf.CeilToInt(power * Mathf.Lerp(hitHpMax, hitHpMin, c.DistanceTo(transform.position) / radius)).ToString();
                c.BeAttacked(attack, activator, this);
            }
        }
        // One explosion effect is spawned per call, whatever the number of creatures hit.
        if (explosion) Instantiate(explosion, transform.position, Quaternion.identity);
    }

    /// <summary>
    /// An immediate blast at half the radius. It needs a charge above 0, spends one only if a
    /// creature is found, and treats exclude as both the spared creature and the one credited with
    /// the attack. With no charge it only reveals the enchantment.
    /// </summary>
    public virtual void DoAttack(Creature exclude)
    {
        if (enchantment > 0)
        {
            Creature[] cs = Creature.AllInRange(transform.position, radius * 0.5f, Attackable);
            if (cs.Length > 0)
            {
                enchantment--;
                AttackCreatures(cs, exclude, exclude, 1);
                if (oneShot) UseUp();
            }
        }
        else enchantmentKnown = true;
    }
}
