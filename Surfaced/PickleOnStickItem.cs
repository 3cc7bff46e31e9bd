/*
 * Marks a grabbable prop as its own item type and exposes a scene transform for its pickle part;
 * it adds no behaviour.
 */
using System;
using UnityEngine;
using GameNetcodeStuff;
using static UnityEngine.Object;

namespace Surfaced
{
    public class PickleOnStickItem : GrabbableObject
    {
        public Transform pickleTransform;

        /// <summary>
        /// Passes variable setup straight to the base item, since this class adds no networked
        /// state.
        /// </summary>
        protected override void __initializeVariables()
        {
            base.__initializeVariables();
        }

        /// <summary>
        /// Returns the class name as a fixed string for the networking layer's type lookup.
        /// </summary>
        protected internal override string __getTypeName()
        {
            return "PickleOnStickItem";
        }
    }
}
