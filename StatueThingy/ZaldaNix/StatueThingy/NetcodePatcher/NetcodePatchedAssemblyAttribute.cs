/*
 * Marker attribute with no members and no arguments, allowed only on modules.
 */
using System;
using System.Runtime.CompilerServices;

using UnityEngine;

namespace ZaldaNix.StatueThingy.NetcodePatcher {
	[AttributeUsage(AttributeTargets.Module)]
	class NetcodePatchedAssemblyAttribute : Attribute {
		public NetcodePatchedAssemblyAttribute() { }
	}
}
