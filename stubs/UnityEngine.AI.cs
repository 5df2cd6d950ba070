// Stand-in for Unity's navigation (UnityEngine.AI) on an open, flat arena: every path is the straight line to
// the target and nothing blocks a ray; the surface has nothing to bake.
using System;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
        public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
        public void ClearCorners() { corners = new Vector3[0]; status = NavMeshPathStatus.PathInvalid; }
    }

    public struct NavMeshHit
    {
    }

    public static class NavMesh
    {
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit();
            return false;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public bool updatePosition = true;
        public bool isStopped;
        public Vector3 nextPosition;
        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        public void ResetPath() { }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.corners = new Vector3[] { transform.position, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    public class NavMeshData : Object { }

    public class NavMeshSurface : Behaviour
    {
        public NavMeshData navMeshData;
        public void BuildNavMesh() { }
        public void UpdateNavMesh(NavMeshData data) { }
    }
}
