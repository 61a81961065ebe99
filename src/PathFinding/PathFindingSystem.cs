/*
 * Wraps the global A* graph: Init hooks the post-scan event and runs a first scan, and Manage runs
 * a full rescan on request. Each finished scan bumps gridVersion, so callers can compare versions
 * to detect a changed graph.
 */
using UnityEngine;
using Pathfinding;

namespace Zaltanix.IdleMarket.PathFinding
{
    class PathFindingSystem
    {

        private bool pathfindingInvalidated = false;
        private Vector3 _safePathFrom;
        private Vector3 _safePathTo;

        public int gridVersion { get; private set; }

        public void Init()
        {
            gridVersion = 0;
            // The event is static, so this instance stays referenced until Dispose unhooks it.
            AstarPath.OnPostScan += OnRebuildEnds;
            ResetPathfinding();
        }

        GraphUpdateObject guo;

        private void ResetPathfinding()
        {
            // Built once and reused. Bounds takes a centre and a full size, so this box spans -50
            // to 50 on each axis around the origin.
            if (guo == null) guo = new GraphUpdateObject(new Bounds(new Vector3(0, 0, 0), new Vector3(100.0f, 100.0f, 100.0f)));

            guo.setTag = 0;
            guo.modifyTag = true;

            AstarPath.active.Scan();
        }

        public void Dispose()
        {
            AstarPath.OnPostScan -= OnRebuildEnds;
        }

        public void InvalidatePathFinding()
        {
            pathfindingInvalidated = true;
        }
        
        public void Manage()
        {
            AstarPath.active.Scan();
            pathfindingInvalidated = false;
        }
        
        private void OnRebuildEnds(AstarPath script)
        {
            gridVersion++;
        }
    }
}
