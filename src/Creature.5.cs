using Boo.Lang.Runtime;
using System;
using System.Collections;
using UnityEngine;

using Random = UnityEngine.Random;

public partial class Creature : MonoBehaviour, SimpleIndexable
{
    public IEnumerator Ragdollize(Vector3 killforce) { return new al(killforce, this).GetEnumerator(); }

    internal sealed partial class al : Boo.Lang.GenericGenerator<object>
    {
        internal Vector3 acc; internal Creature acd;
        public al(Vector3 killforce, Creature self_) { acc = killforce; acd = self_; }
        public override System.Collections.Generic.IEnumerator<object> GetEnumerator() { return new am(acc, acd); }

        internal sealed partial class am : Boo.Lang.GenericGeneratorEnumerator<object>, IEnumerator
        {
            internal Vector3 acc; internal Creature acd;
            public am(Vector3 killforce, Creature self_) { acc = killforce; acd = self_; }

            /// <summary>
            /// Generator step for the death visuals. State 1 means a previous pass already
            /// ragdolled the body, so the next resume ends the coroutine.
            /// </summary>
            public override bool MoveNext()
            {
                if (_state == 1)
                {
                    return false;
                }

                // While any visual effect is active, the step yields and re-enters from the top on
                // the next resume. Nothing below runs until the count reaches zero.
                if (WI.activeVisualEffects != 0)
                {
                    return YieldDefault(2);
                }

                // Emission is switched off on both particle APIs, legacy emitters and particle
                // systems, so the corpse stops spawning particles whichever kind it carries.
                // Particles already emitted are left to finish.
                foreach (ParticleEmitter emitter in acd.GetComponentsInChildren<ParticleEmitter>())
                {
                    emitter.emit = false;
                }
                foreach (ParticleSystem system in acd.GetComponentsInChildren<ParticleSystem>())
                {
                    system.enableEmission = false;
                }

                // The creature's own propulsion is added to the death velocity. For example, a
                // moveDirection of (0,0,1) with propel 2 adds (0,0,10).
                if (acd.propel != 0)
                {
                    acc += acd.moveDirection * acd.propel * 5f;
                }

                if (acd.frozen.On())
                {
                    // Frozen remains take precedence over every other death style. The generic
                    // prefab is sized from the monster type's dimensions.
                    Transform remains = ((GameObject)UnityEngine.Object.Instantiate(Dungeon.instance.genericFrozenDeathPrefab, acd.transform.position, acd.transform.rotation)).transform;
                    // The axes are filled crosswise: x takes zSize and z takes xSize. Keep this
                    // order if the frozen prefab's orientation is unchanged.
                    remains.localScale = new Vector3(acd.monsterType.zSize, acd.monsterType.ySize, acd.monsterType.xSize);
                    // Only unworn items are dropped here, unlike the other branches, which drop
                    // everything.
                    acd.DropAllUnworn();
                    acd.DestroyGameObject();
                }
                else if (acd.deathReplacement)
                {
                    // Items are dropped before the replacement model exists, so they do not become
                    // children of it.
                    acd.DropAll();
                    Transform replacement = ((GameObject)UnityEngine.Object.Instantiate(acd.deathReplacement, acd.transform.position, acd.transform.rotation)).transform;
                    // Every rigidbody in the replacement inherits the death velocity, so the new
                    // model keeps the body's momentum.
                    foreach (Rigidbody body in replacement.GetComponentsInChildren<Rigidbody>())
                    {
                        body.velocity = acc;
                    }

                    if (acd.deathReplacementKeepChildren)
                    {
                        // The children are copied into a list first because reparenting while
                        // enumerating the transform would change the collection being walked.
                        System.Collections.Generic.List<Transform> children = new System.Collections.Generic.List<Transform>();
                        foreach (object child in acd.transform)
                        {
                            children.Add(child as Transform);
                        }
                        foreach (Transform child in children)
                        {
                            child.parent = replacement;
                        }
                    }

                    // Replacement models may carry a DeathReplacement component. It is optional
                    // and is only filled in when present.
                    DeathReplacement replacementInfo = replacement.GetComponent<DeathReplacement>();
                    if (replacementInfo)
                    {
                        replacementInfo.SetFromCreature(acd);
                    }
                    // The original object is destroyed only after its children have been moved off
                    // it.
                    acd.DestroyGameObject();
                }
                else if (acd.ragdollJointType == RagdollJointType.Pieces || acd.ragdollJointType == RagdollJointType.PiecesFallAway)
                {
                    acd.DropAll();
                    // Pieces mode hands over to its own coroutine. This generator then ends
                    // through the final return false.
                    acd.StartCoroutine_Auto(acd.FallToPieces(acc, acd.ragdollJointType == RagdollJointType.PiecesFallAway));
                }
                else
                {
                    // ragdolledTime is stamped before either the animated path or the physics path
                    // is taken.
                    acd.ragdolledTime = Time.time;
                    if (acd._animation)
                    {
                        acd._animation.Stop();
                        if (!string.IsNullOrEmpty(acd.dieAnim))
                        {
                            GameObject animated = acd._animation.gameObject;
                            // For a death animation, a single rigidbody with a box collider is
                            // added to the animated object. Its centre of mass sits below the box
                            // centre, so the body tends to settle upright.
                            Rigidbody body = (Rigidbody)animated.AddComponent(typeof(Rigidbody));
                            BoxCollider box = (BoxCollider)animated.AddComponent(typeof(BoxCollider));
                            Vector3 center = box.center;
                            center.y = 0.5f;
                            box.center = center;
                            body.centerOfMass = new Vector3(0f, -0.5f, 0f);
                            // ragdollInfo is replaced by a one-entry array holding just this body,
                            // so later code sees one ragdoll part.
                            acd.ragdollInfo = new RagdollInfo[1];
                            acd.ragdollInfo[0] = new RagdollInfo();
                            acd.ragdollInfo[0].gameObject = body.gameObject;
                            acd.ragdollInfo[0].rigidbody = body;
                            animated.layer = 13;
                            acd._animation[acd.dieAnim].speed = acd.dieAnimationSpeed;
                            acd._animation.Play(acd.dieAnim);
                            // The animated path ends the generator here, without reaching the
                            // joint setup or the state-1 yield.
                            return false;
                        }
                    }

                    if (acd.controller)
                    {
                        // The controller and the root box collider are removed so they do not
                        // fight the ragdoll physics. Layer-14 colliders in children are destroyed
                        // as well.
                        UnityEngine.Object.Destroy(acd.controller);
                    }
                    BoxCollider boxCollider = acd.GetComponent<BoxCollider>();
                    if (boxCollider)
                    {
                        UnityEngine.Object.Destroy(boxCollider);
                    }
                    acd.controller = null;

                    Component[] colliders = acd.GetComponentsInChildren(typeof(Collider));
                    for (int i = 0; i < colliders.Length; i++)
                    {
                        if (colliders[i].gameObject.layer == 14)
                        {
                            UnityEngine.Object.Destroy(colliders[i]);
                        }
                    }

                    // Listeners receive the creature before joints are built. Having no receiver
                    // is allowed.
                    acd.BroadcastMessage("OnRagdollize", acd, SendMessageOptions.DontRequireReceiver);

                    if (acd.ragdollInfo != null)
                    {
                        // Only for the player, hair cloth gets a collision sphere distance of 0.3
                        // and twice its max distance. For example, 0.1 becomes 0.2, which loosens
                        // the hair once the body goes limp.
                        if (acd.IsPlayer())
                        {
                            foreach (Cloth cloth in acd.GetComponentsInChildren<Cloth>(false))
                            {
                                if (cloth.gameObject.name.IndexOf("Hair") >= 0)
                                {
                                    ClothSkinningCoefficient[] coefficients = cloth.coefficients;
                                    for (int j = 0; j < coefficients.Length; j++)
                                    {
                                        coefficients[j].collisionSphereDistance = 0.3f;
                                        coefficients[j].maxDistance = coefficients[j].maxDistance * 2;
                                    }
                                    // Coefficients are a copied array, so the edited array must be
                                    // assigned back to take effect.
                                    cloth.coefficients = coefficients;
                                }
                            }
                        }

                        Vector3 velocity = acc;
                        // All parts get their physics components in a first pass, so the second
                        // pass can find parent rigidbodies when it connects joints.
                        for (int i = 0; i < acd.ragdollInfo.Length; i++)
                        {
                            RagdollInfo info = acd.ragdollInfo[i];
                            if (info != null)
                            {
                                // Each part's random vector has components in the range 0 to 1,
                                // drawn from the creature's rnd.
                                info.AddComponents(info.gameObject, 1f * new Vector3((float)acd.rnd.NextDouble(), (float)acd.rnd.NextDouble(), (float)acd.rnd.NextDouble()));
                            }
                        }

                        for (int i = 0; i < acd.ragdollInfo.Length; i++)
                        {
                            if (acd.ragdollInfo[i] == null)
                            {
                                continue;
                            }

                            GameObject part = acd.ragdollInfo[i].gameObject;
                            // This needs a parent transform on every part. Beyond the root entry,
                            // the search climbs further ancestors for a rigidbody.
                            Rigidbody parentBody = part.transform.parent.GetComponent<Rigidbody>();
                            if (i != 0 && !parentBody)
                            {
                                parentBody = Util.GetComponentInParent(part.transform.parent, typeof(Rigidbody)) as Rigidbody;
                            }

                            if (parentBody)
                            {
                                if (acd.ragdollJointType == RagdollJointType.Skeletal || acd.ragdollJointType == RagdollJointType.SkeletalFallAway)
                                {
                                    CharacterJoint joint = (CharacterJoint)part.AddComponent(typeof(CharacterJoint));
                                    joint.connectedBody = parentBody;

                                    // Skeletal joints: swing2 is half the swing limit and twist is
                                    // ±1.5 times it. With a swing limit of 40, that gives swing1
                                    // 40, swing2 20 and twist -60 to 60.
                                    SoftJointLimit limit = joint.swing1Limit;
                                    limit.limit = acd.ragdollSwingLimit;
                                    joint.swing1Limit = limit;

                                    limit = joint.swing2Limit;
                                    limit.limit = acd.ragdollSwingLimit / 2;
                                    joint.swing2Limit = limit;

                                    limit = joint.lowTwistLimit;
                                    limit.limit = -acd.ragdollSwingLimit * 1.5f;
                                    joint.lowTwistLimit = limit;

                                    limit = joint.highTwistLimit;
                                    limit.limit = acd.ragdollSwingLimit * 1.5f;
                                    joint.highTwistLimit = limit;

                                    SoftJointLimitSpring spring = joint.swingLimitSpring;
                                    spring.spring = 10f;
                                    spring.damper = acd.ragdollDamper;
                                    joint.swingLimitSpring = spring;

                                    spring = joint.twistLimitSpring;
                                    spring.spring = 10f;
                                    spring.damper = acd.ragdollDamper;
                                    joint.twistLimitSpring = spring;

                                    joint.axis = acd.ragdollAxis;
                                }
                                else
                                {
                                    ConfigurableJoint joint = (ConfigurableJoint)part.AddComponent(typeof(ConfigurableJoint));
                                    joint.connectedBody = parentBody;
                                    joint.axis = acd.ragdollAxis;
                                    joint.xMotion = ConfigurableJointMotion.Limited;
                                    joint.yMotion = ConfigurableJointMotion.Limited;
                                    joint.zMotion = ConfigurableJointMotion.Limited;
                                    joint.angularXMotion = ConfigurableJointMotion.Limited;
                                    joint.angularYMotion = ConfigurableJointMotion.Limited;
                                    joint.angularZMotion = ConfigurableJointMotion.Limited;

                                    SoftJointLimit linear = joint.linearLimit;
                                    linear.limit = acd.ragdollMaxDistance;
                                    joint.linearLimit = linear;

                                    SoftJointLimitSpring spring = joint.linearLimitSpring;
                                    spring.spring = acd.ragdollSpringForce;
                                    spring.damper = acd.ragdollDamper;
                                    joint.linearLimitSpring = spring;

                                    // linearLimit is read again here so bounciness is set on the
                                    // current value, not on a stale copy.
                                    linear = joint.linearLimit;
                                    linear.bounciness = 0.8f;
                                    joint.linearLimit = linear;

                                    SoftJointLimit angular = joint.lowAngularXLimit;
                                    angular.limit = -acd.ragdollSwingLimit;
                                    joint.lowAngularXLimit = angular;

                                    angular = joint.highAngularXLimit;
                                    angular.limit = acd.ragdollSwingLimit;
                                    joint.highAngularXLimit = angular;

                                    angular = joint.angularYLimit;
                                    angular.limit = acd.ragdollSwingLimit;
                                    joint.angularYLimit = angular;

                                    angular = joint.angularZLimit;
                                    angular.limit = acd.ragdollSwingLimit;
                                    joint.angularZLimit = angular;
                                }

                                // Parts on the default layer are moved to layer 15. Parts on any
                                // other layer keep it.
                                if (part.layer == 0)
                                {
                                    part.layer = 15;
                                }
                                // Each jointed part gets 1 to 2 times the death velocity, so the
                                // limbs scatter unevenly.
                                part.GetComponent<Rigidbody>().velocity = velocity * Random.Range(1f, 2f);
                            }
                            else if (acd.ragdollJointType == RagdollJointType.SkeletalFallAway)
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
                    // The step yields once with state 1. The next resume then returns false at the
                    // top.
                    return YieldDefault(1);
                }
                return false;
            }
        }
    }

}
