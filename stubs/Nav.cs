// Stand-in for Unity's navigation, plain: no mesh, agents walk in straight lines to their destination; at an
// activated off-mesh link on their way they cross it at their speed, or without autoTraverseOffMeshLink stop
// there until the script completes it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    public enum NavMeshBuildSourceShape { Mesh, Terrain, Box, Sphere, Capsule, ModifierBox }

    public struct NavMeshBuildSource
    {
        public NavMeshBuildSourceShape shape;
        public Object sourceObject;
        public Matrix4x4 transform;
        public int area;
        public override string ToString() => $"{shape} {sourceObject?.name} {transform}";
    }

    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        /// <summary>
        /// Any two points are reachable here, whatever the area mask: the path is always the
        /// straight segment and the call always returns true; Unity's CalculatePath follows the
        /// baked mesh and returns false when no path is found.
        /// </summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            return true;
        }
    }

    public class OffMeshLink : Behaviour
    {
        public Transform startTransform, endTransform;
        public bool activated = true;
    }

    public struct OffMeshLinkData
    {
        public Vector3 startPos, endPos;
        public OffMeshLink offMeshLink;
        public bool valid => offMeshLink != null;
        public override string ToString() => valid ? $"{startPos}->{endPos}" : "none";
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float baseOffset;
        public bool isStopped;
        public bool autoRepath = true;
        public bool autoTraverseOffMeshLink = true;
        public bool updateRotation = true;
        public Vector3 destination;
        public bool hasPath;
        public OffMeshLinkData currentOffMeshLinkData;

        public bool isOnOffMeshLink => currentOffMeshLinkData.valid;
        /// <summary>Along the ground: agents keep their height.</summary>
        public float remainingDistance => hasPath ? Vector3.Distance(Flat(transform.position), Flat(destination)) : 0f;
        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

        /// <summary>
        /// Always true, with hasPath set at once; Unity returns false for an agent off the mesh and
        /// may leave hasPath false while the path is pending.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        /// <summary>
        /// Always true; Unity's Warp returns false when no mesh lies near the position.
        /// </summary>
        public bool Warp(Vector3 position)
        {
            transform.position = position;
            currentOffMeshLinkData = default;
            return true;
        }

        public void CompleteOffMeshLink() => currentOffMeshLinkData = default;

        /// <summary>The nearest activated link whose one end lies on the straight way ahead (along the ground), its other end further on.</summary>
        public OffMeshLinkData nextOffMeshLinkData
        {
            get
            {
                Vector3 from = Flat(transform.position), way = Flat(destination) - from;
                float length = way.magnitude;
                OffMeshLinkData best = default;
                float bestAlong = float.MaxValue;
                if (!hasPath || length < 1e-4f) return best;
                foreach (var link in Object.FindObjectsOfType<OffMeshLink>())
                {
                    if (!link.activated || link.startTransform == null || link.endTransform == null) continue;
                    foreach (var (a, b) in new[] { (link.startTransform.position, link.endTransform.position), (link.endTransform.position, link.startTransform.position) })
                    {
                        float along = Vector3.Dot(Flat(a) - from, way) / length, beyond = Vector3.Dot(Flat(b) - from, way) / length;
                        Vector3 side = Flat(a) - from - way / length * along;
                        if (along < 0 || along > length || beyond <= along || side.magnitude > 0.5f || along >= bestAlong) continue;
                        bestAlong = along;
                        best = new OffMeshLinkData { startPos = a, endPos = b, offMeshLink = link };
                    }
                }
                return best;
            }
        }

        internal static void StepAll(float dt)
        {
            foreach (var agent in Object.FindObjectsOfType<NavMeshAgent>())
                if (agent.enabled) agent.Step(dt);
        }

        void Step(float dt)
        {
            if (isStopped || !hasPath || dt <= 0) return;
            float step = speed * dt;
            if (isOnOffMeshLink)
            {
                if (!autoTraverseOffMeshLink) return;
                Vector3 end = new Vector3(currentOffMeshLinkData.endPos.x, transform.position.y, currentOffMeshLinkData.endPos.z);
                transform.position = Vector3.MoveTowards(transform.position, end, step);
                if (transform.position == end) CompleteOffMeshLink();
                return;
            }
            var link = nextOffMeshLinkData;
            if (link.valid && Vector3.Distance(Flat(transform.position), Flat(link.startPos)) <= step)
            {
                transform.position = new Vector3(link.startPos.x, transform.position.y, link.startPos.z);
                currentOffMeshLinkData = link;
                return;
            }
            Vector3 here = transform.position;
            Vector3 next = Vector3.MoveTowards(here, new Vector3(destination.x, here.y, destination.z), step);
            Vector3 heading = new Vector3(next.x - transform.position.x, 0, next.z - transform.position.z);
            if (updateRotation && heading.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(heading);
            transform.position = next;
        }
    }
}
