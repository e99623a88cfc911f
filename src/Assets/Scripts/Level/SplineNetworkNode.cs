/*
 * One node of a spline, chained to prev and next nodes, with up to two side links indexed by
 * SideTypes. Each node belongs to a kit. The walk methods follow the chain to its ends, and the
 * start and end tests also treat a change of kit as a boundary.
 */
using System;
using UnityEngine;

[Serializable]
[SelectionBase]
public class SplineNetworkNode : MonoBehaviour {
    public enum SideTypes { Left = 0, Right = 1 }

    public Kit kit;

    public SplineNetwork network;
    public SplineNetworkNode prev;
    public SplineNetworkNode next;
    public SplineNetworkNode[] side = new SplineNetworkNode[2];

    public SplineNetworkNode() {
        
    }

    public SplineNetworkNode RootNode() {
        SplineNetworkNode root = this;
        while (root.prev != null) {
            root = root.prev;
        }
        return root;
    }

    public SplineNetworkNode LastNode() {
        SplineNetworkNode end = this;
        while (end.next != null) {
            end = end.next;
        }
        return end;
    }

    public bool IsStartNode() {
        // A node is a start node either at the head of the chain or where the previous node
        // belongs to a different kit.
        return prev == null || kit != prev.kit;
    }

    public bool IsEndNode() {
        return next == null || kit != next.kit;
    }
}
