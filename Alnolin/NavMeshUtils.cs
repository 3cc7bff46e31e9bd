/*
 * Holds a color property name constant and an Update method with an empty body.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Alnolin
{
    internal static class NavMeshUtils
    {
        private const string ColorProperty = "_Color";

        public static void Update(int index, NavMeshPath navMeshPath)
        {
        }
    }
}
