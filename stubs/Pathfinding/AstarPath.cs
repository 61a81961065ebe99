// Stand-in for the A* Pathfinding Project: scanning only announces itself (no graphs are built).
using System;
using UnityEngine;

/// <summary>The pathfinding core; <see cref="active"/> is always there in the stand-in.</summary>
public class AstarPath
{
    public static readonly AstarPath active = new AstarPath();

    /// <summary>Raised after every scan.</summary>
    public static event Action<AstarPath> OnPostScan;

    /// <summary>Rebuilds the graphs (nothing to build here) and raises <see cref="OnPostScan"/>.</summary>
    public void Scan()
    {
        OnPostScan?.Invoke(this);
    }
}

namespace Pathfinding
{
    /// <summary>Describes a change to the graphs inside some bounds.</summary>
    public class GraphUpdateObject
    {
        public int setTag;
        public bool modifyTag;

        public GraphUpdateObject(Bounds bounds)
        {
        }
    }
}
