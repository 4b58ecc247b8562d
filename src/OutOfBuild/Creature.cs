// Kept out of the build (see README): the Boo generator shell of Die(string, Creature, Vector3), with no MoveNext; that Die is written in Creature.DeathAndStartRoom.cs.
using System;
using System.Collections;
using UnityEngine;

public partial class Creature : MonoBehaviour, SimpleIndexable
{
    [Serializable]
    internal sealed partial class an : Boo.Lang.GenericGenerator<YieldInstruction>
    {
        /// <summary>
        /// ace keeps the death cause given to the constructor, and GetEnumerator hands it on to
        /// every enumerator it builds.
        /// </summary>
        internal string ace;

        internal Creature acf;

        /// <summary>
        /// acg holds the kill force. Vector3 is a struct, so each enumerator gets its own copy of
        /// it. The cause string and the two creatures are passed by reference.
        /// </summary>
        internal Vector3 acg;

        /// <summary>
        /// ach is the creature that dies. It is the self_ argument, and it is passed last to the
        /// enumerator.
        /// </summary>
        internal Creature ach;

        /// <summary>
        /// This captures the death arguments. Each enumeration creates a new enumerator from them,
        /// so the generator can be iterated more than once.
        /// </summary>
        public an(string cause, Creature attacker, Vector3 killforce, Creature self_)
        {
            ace = cause;
            acf = attacker;
            acg = killforce;
            ach = self_;
        }

        /// <summary>
        /// The arguments are passed in the same order the constructor takes them: cause, attacker,
        /// kill force, self. Swapping any two would put them in the wrong enumerator fields.
        /// </summary>
        public override System.Collections.Generic.IEnumerator<YieldInstruction> GetEnumerator() => new ao(ace, acf, acg, ach);

        [Serializable]
        internal sealed partial class ao : Boo.Lang.GenericGeneratorEnumerator<YieldInstruction>, IEnumerator
        {
            internal float aci;

            internal bool acj;

            internal bool ack;

            internal int acl;

            internal float acm;

            internal bool acn;

            internal Creature aco;

            internal bool acp;

            internal string acq;

            internal Item acr;

            internal string acs;

            internal string acu;

            internal IntrinsicState acv;

            internal GameObject acw;

            internal Room acx;

            internal Creature acy;

            internal Item[] acz;

            internal Item ada;

            internal float adb;

            internal int adc;

            internal int ade;

            internal Item adf;

            internal bool adg;

            internal string adh;

            internal YieldInstruction adi;

            internal bool adj;

            internal int adk;

            internal Creature[] adl;

            internal int adm;

            internal int adn;

            internal IntrinsicState[] ado;

            internal int adp;

            internal int adq;

            internal Item[] adr;

            internal int ads;

            internal string adt;

            internal Creature adu;

            internal Vector3 adv;

            internal Creature adw;

            /// <summary>
            /// The enumerator keeps the four arguments again in adt, adu, adv and adw, apart from
            /// the outer fields. Nothing this constructor does sets the other fields, aci through
            /// ads.
            /// </summary>
            public ao(string cause, Creature attacker, Vector3 killforce, Creature self_)
            {
                adt = cause;
                adu = attacker;
                adv = killforce;
                adw = self_;
            }

        }
    }
}
