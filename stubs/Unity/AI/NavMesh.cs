// Stand-in for the engine's navigation: a plain agent that moves straight toward its destination at its speed each frame; the whole world is walkable.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }
    public enum ObstacleAvoidanceType { NoObstacleAvoidance, LowQualityObstacleAvoidance, MedQualityObstacleAvoidance, GoodQualityObstacleAvoidance, HighQualityObstacleAvoidance }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
        public int GetCornersNonAlloc(Vector3[] results) { int n = Math.Min(results.Length, corners.Length); Array.Copy(corners, results, n); return n; }
        public void ClearCorners() { corners = new Vector3[0]; status = NavMeshPathStatus.PathInvalid; }
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // Succeeds for any point and ignores maxDistance and areaMask, unlike Unity, which
            // returns false when no navmesh point lies within maxDistance.
            hit = new NavMeshHit { position = sourcePosition, hit = true, mask = 1 };
            return true;
        }

        public static bool CalculatePath(Vector3 source, Vector3 target, int areaMask, NavMeshPath path)
        {
            // Always a complete two-corner straight line here, whereas Unity follows the baked
            // mesh and can report a partial or invalid path.
            path.corners = new[] { source, target };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }

        public static bool Raycast(Vector3 source, Vector3 target, out NavMeshHit hit, int areaMask)
        {
            // Never reports a blocked ray, unlike Unity, which returns true when the ray meets a
            // mesh boundary before the target.
            hit = new NavMeshHit { position = target, distance = Vector3.Distance(source, target) };
            return false;
        }

        public static bool FindClosestEdge(Vector3 source, out NavMeshHit hit, int areaMask) { hit = new NavMeshHit { position = source }; return true; }
        public static void RemoveAllNavMeshData() { }
    }

    public class NavMeshAgent : Behaviour
    {
        private Vector3 dest;
        private bool pathSet;
        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float baseOffset { get; set; }
        public bool autoBraking { get; set; } = true;
        public bool autoRepath { get; set; } = true;
        public bool autoTraverseOffMeshLink { get; set; } = true;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        public int areaMask { get; set; } = -1;
        public int agentTypeID { get; set; }
        public int avoidancePriority { get; set; } = 50;
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 desiredVelocity => pathSet && !isStopped ? (dest - transform.position).normalized * speed : Vector3.zero;
        public Vector3 nextPosition { get => transform.position; set => transform.position = value; }
        /// <summary>
        /// True for any enabled, active agent here; Unity also needs the agent to be placed on a
        /// baked mesh.
        /// </summary>
        public bool isOnNavMesh => enabled && gameObject.activeInHierarchy;
        public bool isOnOffMeshLink => false;
        /// <summary>
        /// Unity plans paths asynchronously, so pathPending can stay true for a while after
        /// SetDestination; here the path is ready at once.
        /// </summary>
        public bool pathPending => false;
        public bool hasPath => pathSet;
        public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;
        public NavMeshPath path { get { var p = new NavMeshPath(); if (pathSet) NavMesh.CalculatePath(transform.position, dest, areaMask, p); return p; } set { if (value?.corners.Length > 0) SetDestination(value.corners.Last()); } }
        public Vector3 pathEndPosition => dest;
        public Vector3 steeringTarget => dest;
        public float remainingDistance => pathSet ? Vector3.Distance(transform.position, dest) : 0f;

        public Vector3 destination { get => dest; set => SetDestination(value); }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh) return false;
            dest = target;
            pathSet = true;
            return true;
        }

        public bool CalculatePath(Vector3 target, NavMeshPath path) => NavMesh.CalculatePath(transform.position, target, areaMask, path);
        public bool SetPath(NavMeshPath p) { path = p; return true; }
        public void ResetPath() { pathSet = false; velocity = Vector3.zero; }
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; pathSet = false; return true; }
        public void Move(Vector3 offset) => transform.position += offset;
        public void CompleteOffMeshLink() { }
        public bool SamplePathPosition(int areaMask, float maxDistance, out NavMeshHit hit) { hit = new NavMeshHit { position = transform.position }; return false; }
        public bool Raycast(Vector3 target, out NavMeshHit hit) => NavMesh.Raycast(transform.position, target, out hit, areaMask);

        /// <summary>One frame of movement; the frame clock runs it for every active agent.</summary>
        internal void Tick()
        {
            if (!pathSet || isStopped || !updatePosition) { velocity = Vector3.zero; return; }
            var pos = transform.position;
            var to = dest - pos;
            float dist = to.magnitude;
            if (dist <= Math.Max(stoppingDistance, 0.01f)) { velocity = Vector3.zero; return; }
            // Moves at full speed from the first frame, and acceleration, angularSpeed and
            // avoidance are not used, unlike Unity's agent.
            float step = Math.Min(dist, speed * Time.deltaTime);
            velocity = to / dist * speed;
            transform.position = pos + to / dist * step;
            if (updateRotation && (to.x != 0 || to.z != 0)) transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0, to.z));
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public bool carving { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 1f;
    }

    public class OffMeshLink : Behaviour
    {
        public Transform startTransform { get; set; }
        public Transform endTransform { get; set; }
        public bool activated { get; set; } = true;
        public bool biDirectional { get; set; } = true;
        public float costOverride { get; set; } = -1f;
        public int area { get; set; }
        public void UpdatePositions() { }
    }

    public class NavMeshData : Object { }
}

namespace Unity.AI.Navigation
{
    using UnityEngine;

    public enum CollectObjects { All, Volume, Children, MarkedWithModifier }

    public class NavMeshSurface : Behaviour
    {
        public int agentTypeID { get; set; }
        public CollectObjects collectObjects { get; set; }
        public LayerMask layerMask { get; set; } = -1;
        public UnityEngine.AI.NavMeshData navMeshData { get; set; }
        public int buildCount { get; private set; }
        public void BuildNavMesh() { buildCount++; navMeshData = new UnityEngine.AI.NavMeshData { name = name }; }
        public void RemoveData() => navMeshData = null;
        public void AddData() { }
        public void UpdateNavMesh(UnityEngine.AI.NavMeshData data) { }
    }

    public class NavMeshModifier : Behaviour
    {
        public bool overrideArea { get; set; }
        public int area { get; set; }
        public bool ignoreFromBuild { get; set; }
    }

    public class NavMeshLink : Behaviour
    {
        public Vector3 startPoint { get; set; }
        public Vector3 endPoint { get; set; }
        public void UpdateLink() { }
    }
}
