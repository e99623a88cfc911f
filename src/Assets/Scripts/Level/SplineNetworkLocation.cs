/*
 * Describes a point a fraction t of the way from a node to its next node. The point snaps to an
 * existing node when it lies within 1 unit of one. For each side (0 left, 1 right), the class
 * records whether a merge, duplicate or split is possible there.
 */
using UnityEngine;

public class SplineNetworkLocation {
    public SplineNetworkNode node;
    public bool useExistingNode;

    public Vector3 worldLocation;
    public float paramLocation;

    public bool canMergeLeft;
    public bool canMergeRight;
    public bool[] canDuplicate = new bool[2];
    public bool[] canSplit = new bool[2];

    public SplineNetworkLocation(SplineNetworkNode priorNode, float t) {
        node = priorNode;
        if(node.next != null) {
            worldLocation = Vector3.Lerp(node.transform.position, node.next.transform.position, t);
            paramLocation = t;
            useExistingNode = false;

            canMergeLeft = node.side[0] != null;
            canMergeRight = node.side[1] != null;

            if(Vector3.Magnitude(worldLocation - node.transform.position) <= 1f) {
                useExistingNode = true;
            }
            // This check runs after the one above, so the next node wins when both are within 1
            // unit. For nodes 1.5 units apart at t = 0.5, the point is 0.75 from each and snaps to
            // the next node.
            if(Vector3.Magnitude(worldLocation - node.next.transform.position) <= 1f) {
                node = node.next;
                useExistingNode = true;
            }

            for(int i = 0; i < 2; ++i) {
                if(useExistingNode) {
                    canDuplicate[i] = node.side[i] == null;
                    canSplit[i] = node.side[i] != null;
                } else {
                    // Duplicating is refused only when both ends already have side nodes linked to
                    // each other on that side.
                    if(node.side[i] != null && node.next.side[i] != null && node.side[i].next == node.next.side[i]) {
                        canDuplicate[i] = false;
                    } else {
                        canDuplicate[i] = true;
                    }
                    canSplit[i] = node.next.side[i] != null;
                }
            }
        }
        else {
            // A node with no next gives a location on the node itself, and every merge, duplicate
            // and split flag stays false.
            worldLocation = node.transform.position;
            paramLocation = 0f;
            useExistingNode = true;
        }
    }
}
