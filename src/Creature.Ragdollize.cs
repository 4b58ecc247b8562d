/*
 * Turns a dying creature into its death form as a coroutine whose hand-written enumerator runs in
 * steps. It first waits while any visual effects are active, then stops all particle emission and
 * picks exactly one death path: frozen remains, a replacement prefab, falling into pieces, a
 * single-body death animation, or a jointed physics ragdoll. The ragdoll path relies on
 * `ragdollInfo` entries prepared elsewhere, adds components to each part, then joins each part to
 * the nearest rigidbody above it. The kill force, optionally boosted by the creature's propulsion,
 * becomes the starting velocity of whatever physics bodies result.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using UnityEngine;

using Random = UnityEngine.Random;

public partial class Creature : MonoBehaviour, SimpleIndexable
{
    /// <summary>
    /// Each call builds a fresh generator and enumerator, so every coroutine run starts from the
    /// top with its own copy of the kill force.
    /// </summary>
    public IEnumerator Ragdollize(Vector3 killforce) { return new RagdollizeGenerator(killforce, this).GetEnumerator(); }

    internal sealed partial class RagdollizeGenerator : Boo.Lang.GenericGenerator<object>
    {
        internal Vector3 killforce; internal Creature creature;
        public RagdollizeGenerator(Vector3 killforce, Creature creature) { this.killforce = killforce; this.creature = creature; }
        public override System.Collections.Generic.IEnumerator<object> GetEnumerator() { return new Enumerator(killforce, creature); }

        internal sealed partial class Enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, IEnumerator
        {
            /// <summary>
            /// The enumerator's own `killforce` copy is changed by the propulsion boost, so the
            /// boost affects only this run and never the generator's value.
            /// </summary>
            internal Vector3 killforce; internal Creature creature;
            public Enumerator(Vector3 killforce, Creature creature) { this.killforce = killforce; this.creature = creature; }

            public override bool MoveNext()
            {
                // State 1 is set only by the final yield of the ragdoll path, so the second step
                // of that path just ends the coroutine.
                if (_state == 1)
                {
                    return false;
                }

                // Yielding with state 2 lets the next step re-enter at the top and check again, so
                // the death is held back until the active effect count reaches zero.
                if (WI.activeVisualEffects != 0)
                {
                    return YieldDefault(2);
                }

                foreach (ParticleEmitter emitter in creature.GetComponentsInChildren<ParticleEmitter>())
                {
                    emitter.emit = false;
                }
                foreach (ParticleSystem system in creature.GetComponentsInChildren<ParticleSystem>())
                {
                    system.enableEmission = false;
                }

                // Adds five times the propulsion along the move direction; for example, `propel` 2
                // with `moveDirection` (0,0,1) adds (0,0,10) to the kill force.
                if (creature.propel != 0)
                {
                    killforce += creature.moveDirection * creature.propel * 5f;
                }

                if (creature.frozen.On())
                {
                    Transform remains = ((GameObject)UnityEngine.Object.Instantiate(Dungeon.instance.genericFrozenDeathPrefab, creature.transform.position, creature.transform.rotation)).transform;
                    // The remains are scaled from the monster's sizes, taken in z, y, x order for
                    // the x, y, z axes.
                    remains.localScale = new Vector3(creature.monsterType.zSize, creature.monsterType.ySize, creature.monsterType.xSize);
                    creature.DropAllUnworn();
                    creature.DestroyGameObject();
                }
                else if (creature.deathReplacement)
                {
                    // Everything is dropped before the creature is destroyed, and every rigidbody
                    // in the new prefab starts at the kill force velocity.
                    creature.DropAll();
                    Transform replacement = ((GameObject)UnityEngine.Object.Instantiate(creature.deathReplacement, creature.transform.position, creature.transform.rotation)).transform;
                    foreach (Rigidbody body in replacement.GetComponentsInChildren<Rigidbody>())
                    {
                        body.velocity = killforce;
                    }

                    if (creature.deathReplacementKeepChildren)
                    {
                        // Children are copied into a list first, so the loop over
                        // `creature.transform` does not walk a child set that shrinks as each
                        // child is reparented.
                        System.Collections.Generic.List<Transform> children = new System.Collections.Generic.List<Transform>();
                        foreach (object child in creature.transform)
                        {
                            children.Add(child as Transform);
                        }
                        foreach (Transform child in children)
                        {
                            child.parent = replacement;
                        }
                    }

                    DeathReplacement replacementInfo = replacement.GetComponent<DeathReplacement>();
                    // Hands creature state to the replacement only when it carries a
                    // `DeathReplacement` component; otherwise the prefab stands alone.
                    if (replacementInfo)
                    {
                        replacementInfo.SetFromCreature(creature);
                    }
                    creature.DestroyGameObject();
                }
                else if (creature.ragdollJointType == RagdollJointType.Pieces || creature.ragdollJointType == RagdollJointType.PiecesFallAway)
                {
                    creature.DropAll();
                    // Falling apart runs as a separate coroutine, and this one ends right away
                    // through the final `return false`.
                    creature.StartCoroutine_Auto(creature.FallToPieces(killforce, creature.ragdollJointType == RagdollJointType.PiecesFallAway));
                }
                else
                {
                    creature.ragdolledTime = Time.time;
                    if (creature._animation)
                    {
                        creature._animation.Stop();
                        // With a death animation, the animated object becomes one falling box
                        // whose collider is raised half a unit and whose centre of mass is lowered
                        // half a unit. The old `ragdollInfo` is replaced by this one entry.
                        // Returning here skips removing the controller and building any joints.
                        if (!string.IsNullOrEmpty(creature.dieAnim))
                        {
                            GameObject animated = creature._animation.gameObject;
                            Rigidbody body = (Rigidbody)animated.AddComponent(typeof(Rigidbody));
                            BoxCollider box = (BoxCollider)animated.AddComponent(typeof(BoxCollider));
                            Vector3 center = box.center;
                            center.y = 0.5f;
                            box.center = center;
                            body.centerOfMass = new Vector3(0f, -0.5f, 0f);
                            creature.ragdollInfo = new RagdollInfo[1];
                            creature.ragdollInfo[0] = new RagdollInfo();
                            creature.ragdollInfo[0].gameObject = body.gameObject;
                            creature.ragdollInfo[0].rigidbody = body;
                            animated.layer = 13;
                            creature._animation[creature.dieAnim].speed = creature.dieAnimationSpeed;
                            creature._animation.Play(creature.dieAnim);
                            return false;
                        }
                    }

                    // The controller and the creature's own box collider are removed and the field
                    // cleared, so the physics parts take over movement and collision.
                    if (creature.controller)
                    {
                        UnityEngine.Object.Destroy(creature.controller);
                    }
                    BoxCollider boxCollider = creature.GetComponent<BoxCollider>();
                    if (boxCollider)
                    {
                        UnityEngine.Object.Destroy(boxCollider);
                    }
                    creature.controller = null;

                    Component[] colliders = creature.GetComponentsInChildren(typeof(Collider));
                    for (int i = 0; i < colliders.Length; i++)
                    {
                        // Only colliders on layer 14 are removed; colliders on other layers stay
                        // on the parts.
                        if (colliders[i].gameObject.layer == 14)
                        {
                            UnityEngine.Object.Destroy(colliders[i]);
                        }
                    }

                    // `DontRequireReceiver` lets scripts on any child react to the ragdoll without
                    // an error when none handles the message.
                    creature.BroadcastMessage("OnRagdollize", creature, SendMessageOptions.DontRequireReceiver);

                    // Without `ragdollInfo` no physics parts are built, but the coroutine still
                    // yields once through state 1 before ending.
                    if (creature.ragdollInfo != null)
                    {
                        if (creature.IsPlayer())
                        {
                            foreach (Cloth cloth in creature.GetComponentsInChildren<Cloth>(false))
                            {
                                // Only the player's cloth whose object name contains "Hair" is
                                // loosened: collision sphere distance is set to 0.3 and max
                                // distance doubled, for example 0.1 to 0.2. The edited array is
                                // then set back on the cloth.
                                if (cloth.gameObject.name.IndexOf("Hair") >= 0)
                                {
                                    ClothSkinningCoefficient[] coefficients = cloth.coefficients;
                                    for (int j = 0; j < coefficients.Length; j++)
                                    {
                                        coefficients[j].collisionSphereDistance = 0.3f;
                                        coefficients[j].maxDistance = coefficients[j].maxDistance * 2;
                                    }
                                    cloth.coefficients = coefficients;
                                }
                            }
                        }

                        Vector3 velocity = killforce;
                        for (int i = 0; i < creature.ragdollInfo.Length; i++)
                        {
                            RagdollInfo info = creature.ragdollInfo[i];
                            if (info != null)
                            {
                                // Components are added to every part before any joint is made, so
                                // the parent rigidbody lookups in the next loop can find bodies
                                // added here. Each part gets its own random vector with parts in
                                // the range 0 to just under 1.
                                info.AddComponents(info.gameObject, 1f * new Vector3((float)creature.rnd.NextDouble(), (float)creature.rnd.NextDouble(), (float)creature.rnd.NextDouble()));
                            }
                        }

                        for (int i = 0; i < creature.ragdollInfo.Length; i++)
                        {
                            if (creature.ragdollInfo[i] == null)
                            {
                                continue;
                            }

                            GameObject part = creature.ragdollInfo[i].gameObject;
                            // The direct parent is tried first. Only parts after index 0 also
                            // search further up the hierarchy, so the first part gets a joint only
                            // if its direct parent has a rigidbody.
                            Rigidbody parentBody = part.transform.parent.GetComponent<Rigidbody>();
                            if (i != 0 && !parentBody)
                            {
                                parentBody = Util.GetComponentInParent(part.transform.parent, typeof(Rigidbody)) as Rigidbody;
                            }

                            if (parentBody)
                            {
                                // For skeletal types the swing limit drives all four angles; for
                                // example, a limit of 40 gives swing1 40, swing2 20 and twist from
                                // -60 to 60, with a fixed spring of 10 on both limit springs.
                                if (creature.ragdollJointType == RagdollJointType.Skeletal || creature.ragdollJointType == RagdollJointType.SkeletalFallAway)
                                {
                                    CharacterJoint joint = (CharacterJoint)part.AddComponent(typeof(CharacterJoint));
                                    joint.connectedBody = parentBody;

                                    SoftJointLimit limit = joint.swing1Limit;
                                    limit.limit = creature.ragdollSwingLimit;
                                    joint.swing1Limit = limit;

                                    limit = joint.swing2Limit;
                                    limit.limit = creature.ragdollSwingLimit / 2;
                                    joint.swing2Limit = limit;

                                    limit = joint.lowTwistLimit;
                                    limit.limit = -creature.ragdollSwingLimit * 1.5f;
                                    joint.lowTwistLimit = limit;

                                    limit = joint.highTwistLimit;
                                    limit.limit = creature.ragdollSwingLimit * 1.5f;
                                    joint.highTwistLimit = limit;

                                    SoftJointLimitSpring spring = joint.swingLimitSpring;
                                    spring.spring = 10f;
                                    spring.damper = creature.ragdollDamper;
                                    joint.swingLimitSpring = spring;

                                    spring = joint.twistLimitSpring;
                                    spring.spring = 10f;
                                    spring.damper = creature.ragdollDamper;
                                    joint.twistLimitSpring = spring;

                                    joint.axis = creature.ragdollAxis;
                                }
                                else
                                {
                                    // Every other type gets a configurable joint where both linear
                                    // and angular motion are limited, so parts can drift up to
                                    // `ragdollMaxDistance` from their parent and spring back.
                                    ConfigurableJoint joint = (ConfigurableJoint)part.AddComponent(typeof(ConfigurableJoint));
                                    joint.connectedBody = parentBody;
                                    joint.axis = creature.ragdollAxis;
                                    joint.xMotion = ConfigurableJointMotion.Limited;
                                    joint.yMotion = ConfigurableJointMotion.Limited;
                                    joint.zMotion = ConfigurableJointMotion.Limited;
                                    joint.angularXMotion = ConfigurableJointMotion.Limited;
                                    joint.angularYMotion = ConfigurableJointMotion.Limited;
                                    joint.angularZMotion = ConfigurableJointMotion.Limited;

                                    SoftJointLimit linear = joint.linearLimit;
                                    linear.limit = creature.ragdollMaxDistance;
                                    joint.linearLimit = linear;

                                    SoftJointLimitSpring spring = joint.linearLimitSpring;
                                    spring.spring = creature.ragdollSpringForce;
                                    spring.damper = creature.ragdollDamper;
                                    joint.linearLimitSpring = spring;

                                    // The linear limit is read again so the bounciness is set on
                                    // top of the distance already stored.
                                    linear = joint.linearLimit;
                                    linear.bounciness = 0.8f;
                                    joint.linearLimit = linear;

                                    SoftJointLimit angular = joint.lowAngularXLimit;
                                    angular.limit = -creature.ragdollSwingLimit;
                                    joint.lowAngularXLimit = angular;

                                    angular = joint.highAngularXLimit;
                                    angular.limit = creature.ragdollSwingLimit;
                                    joint.highAngularXLimit = angular;

                                    angular = joint.angularYLimit;
                                    angular.limit = creature.ragdollSwingLimit;
                                    joint.angularYLimit = angular;

                                    angular = joint.angularZLimit;
                                    angular.limit = creature.ragdollSwingLimit;
                                    joint.angularZLimit = angular;
                                }

                                // Parts left on the default layer move to layer 15, while parts
                                // already given a layer keep it.
                                if (part.layer == 0)
                                {
                                    part.layer = 15;
                                }
                                // Each joined part gets the kill force scaled by its own random
                                // factor from 1 to 2; a kill force of (0,5,0) gives an upward
                                // speed between 5 and 10.
                                part.GetComponent<Rigidbody>().velocity = velocity * Random.Range(1f, 2f);
                            }
                            else if (creature.ragdollJointType == RagdollJointType.SkeletalFallAway)
                            {
                                part.layer = 15;
                                part.GetComponent<Rigidbody>().AddForce(new Vector3(0f, 0f, -20f), ForceMode.VelocityChange);
                            }
                            else
                            {
                                part.layer = 13;
                            }
                        }
                    }
                    // Yields once so the coroutine finishes on the next step through the state 1
                    // check at the top.
                    return YieldDefault(1);
                }
                // Reached after the frozen, replacement and pieces paths, which all finish without
                // yielding.
                return false;
            }
        }
    }

}
