using UnityEngine;

/// <summary>
/// Moves a character along chains of SplineNetworkNode segments. Progress is the fraction of the
/// way from CurrentNode to CurrentNode.next, 0 at the node and 1 at next.
/// </summary>
public class FollowSpline : MonoBehaviour {
	public enum SplineChangeTypes {
		Left,
		Right,
	}

	public enum FollowResults {
		SameNode,
		NodeChanged,
		SplineChanged,
		NoNode,
	};


	#region Public Properties

	[HideInInspector]
	public Vector3 FacingLookAheadTarget;

	[HideInInspector]
	public Vector3 FacingLookAheadTargetDirection;

	#endregion



	#region Serialized

	public float MaxLaneChangeDistance = 1.65f;

	[SerializeField]
	private float FacingLookAheadDistance = 1.0f;

	[SerializeField]
	private float MaxLaneChangeHeightDifference = 0.025f;

    [SerializeField]
    private float TiltLookAheadExtraDistance = 8.0f;

	#endregion

	public void SnapFacingAngle(Vector3 position) {
		// Putting the previous position 0.01 behind along forward makes the direction from
		// PreviousPosition to position equal the current facing.
		PreviousPosition = position - transform.forward * 0.01f;
	}

	#region Getters/Setters

	public SplineNetworkNode CurrentNode { get; private set; }

	public float Progress { get; private set; }

	public Vector3 PreviousPosition { get; private set; }

	#endregion

	#region Public Methods

	/// <summary>
	/// Progress is stored unclamped, so pass a value in 0..1 for a point on the segment.
	/// </summary>
	public void SnapToNode(SplineNetworkNode node, float progress=0f) {
		this.CurrentNode = node;
		this.Progress = progress;
	}

	/// <summary>
	/// Calculates the end-position of the character over the spline after a certain amount
	/// of travel over a certain amount of time. Progress from the current node to the next one
	/// based on a character movement speed, and go to the next node once the distance to travel
	/// is above the spline distance to the next node.
	/// </summary>
	/// <param name="newPosition">New position.</param>
	/// <param name="speed">Travel Speed</param>
	/// <returns>The type of follow result being performed</returns>
	public FollowResults UpdateFollowing (out Vector3 newPosition, float speed) {
		// CurrentNode must be set. At a lane end this tries to switch lanes but still returns
		// NoNode with the node position this frame.
		if (CurrentNode.next == null) {
			SwitchToFreeLane();
			newPosition = CurrentNode.transform.position;
			return FollowResults.NoNode;
		}

		FollowResults result = FollowResults.SameNode;

		// calculate distance to travel
		float distance = speed * Time.deltaTime;

		// Distance is consumed one segment at a time. For example, with a segment length of 4,
		// Progress 0.5 and distance 3, we have 2 + 3 > 4, so the character moves to the next node
		// with 1 left to travel.
		while (true) {
			// get the current spline position
			Vector3 currentPosition, nextPosition;
			currentPosition = CurrentNode.transform.position;
			nextPosition = CurrentNode.next.transform.position;

			// get the length of the curve between the current node and the next one
			float SplineDistance = Vector3.Magnitude(nextPosition - currentPosition);

			// calculate remaining distance to travel on the current spline
			float distanceToTravelOnCurrentSpline = Progress * SplineDistance;

			// check if there is enough to travel on the spline using progress or if we must change spline
			if (distanceToTravelOnCurrentSpline + distance <= SplineDistance) {
				// we have enough space on the current spline, progress forward
				Progress = (distanceToTravelOnCurrentSpline + distance) / SplineDistance;
				newPosition = Vector3.Lerp(currentPosition, nextPosition, Progress);
				return result;

			} else {
				// no, there is not enough space, progress to the next node
				CurrentNode = CurrentNode.next;
				Progress = 0.0f;
				// Leftover distance carries into the next segment, so a large step can cross
				// several nodes in one call.
				distance -= SplineDistance - distanceToTravelOnCurrentSpline;
				result = FollowResults.NodeChanged;
				
				// we have changed node, check that we are not at the end of the spline network
				if (CurrentNode.next == null) {
					newPosition = CurrentNode.transform.position;
					return FollowResults.NoNode;
				}
			}
		}
	}

	/// <summary>
	/// Walks left through side[0] until it runs out, then right from the original node through
	/// side[1]. The first node with three nodes ahead of it wins. If none qualifies, it steps back
	/// to prev.
	/// </summary>
	public void SwitchToFreeLane() {
		// look for the first lane that continues forward
		SplineNetworkNode nodeLeft = CurrentNode;
		SplineNetworkNode nodeRight = nodeLeft;

		while (true) {
			if (nodeLeft != null) {
				nodeLeft = nodeLeft.side[0];
				if (DoesLaneContinueForward(nodeLeft)) {
					this.CurrentNode = nodeLeft;
					return;
				}
			} else if (nodeRight != null) {
				nodeRight = nodeRight.side[1];
				if (DoesLaneContinueForward(nodeRight)) {
					this.CurrentNode = nodeRight;
					return;
				}
			} else {
				// woops, no valid nodes in this row
				// just go back and let the follow code sort it out
				this.CurrentNode = this.CurrentNode.prev;
				return;
			}
		}
	}

	/// <summary>
	/// Requires the node itself plus next, next.next and next.next.next.
	/// </summary>
	bool DoesLaneContinueForward(SplineNetworkNode node) {
		return (node != null && node.next != null && node.next.next != null && node.next.next != null && node.next.next.next != null);
	}

	/// <summary>
	/// Build an orientation close to the spline direction but with vertical flavoring
	/// </summary>
	public void UpdateFacing (bool isChangingLanes, float verticalOffset) {
		bool success;

		// On failure the transform is left unrotated this frame.
		success = GetRelativePosition(FacingLookAheadDistance, out FacingLookAheadTarget, out FacingLookAheadTargetDirection);

		if (success) {
			// while changing lanes, adjust height target to prevent turning off facing the spline
			if (isChangingLanes) {
				Vector3 heightTarget, splineDirection, node2Node;

				// The precise Y position along the spline
				heightTarget = Vector3.Lerp(
					CurrentNode.transform.position, 
					CurrentNode.next.transform.position, this.Progress);

				Vector3 start = this.transform.position;
				start.y = heightTarget.y;

				// Y height difference
				float YHeightDifference = Vector3.Magnitude(heightTarget - start);
				// The vector from start to heightTarget is horizontal only, because start takes
				// the spline point's height. This is the sideways offset from the spline, not a
				// height.
				if (YHeightDifference >= 0.001f) {
					// calculate the straight line direction of the spline we are following
					node2Node = this.CurrentNode.next.transform.position - this.CurrentNode.transform.position;
					splineDirection = Vector3.Normalize(new Vector3(
						node2Node.x, 0.0f, node2Node.z));

					// calculate the vector that points towards the spline
					Vector3 characterToHeightTarget = start - heightTarget;
					Vector3 heightDirection = Vector3.Normalize(new Vector3(
						characterToHeightTarget.x, 0.0f, characterToHeightTarget.z));

					// calculate direction that we need to face to keep following the spline
					Vector3 newDirection = new Vector3(-splineDirection.z, 0.0f, splineDirection.x);
					float cross = Vector3.Cross(splineDirection, heightDirection).y;
					newDirection *= cross >= 0 ? -1.0f : 1.0f;
					FacingLookAheadTarget += YHeightDifference * newDirection;
				}
			}

            // A height change beyond 0.1 is scaled by the slope tilt factors, and anything within
            // 0.1 is kept as is. For example, currentY 0, lookY 2 and SlopeTiltUpward 0.5 give a
            // look height of 1.
            Vector3 lookAheadDirectionWithTilt = FacingLookAheadTarget +
                            transform.forward * TiltLookAheadExtraDistance;
            float lookY = lookAheadDirectionWithTilt.y;
            float currentY = transform.position.y;
            if (lookY > currentY + 0.1f) {
                lookAheadDirectionWithTilt.y = currentY + (lookY - currentY) *
                    Player.Instance.SlopeTiltUpward;
            }
            if (lookY < currentY - 0.1f) {
                lookAheadDirectionWithTilt.y = currentY + (lookY - currentY) *
                    Player.Instance.SlopeTiltDownward;
            }
            transform.LookAt(lookAheadDirectionWithTilt);
		}
	}

	public bool ChangeSplines(SplineChangeTypes changeType) {
		// Left uses side[0] and Right uses side[1], matching SwitchToFreeLane.
		int side = changeType == SplineChangeTypes.Left ? 0 : 1;
		if (this.CurrentNode.side[side] != null && this.CurrentNode.side[side].next != null) {
			// Get the 2 points that define the current spline
			Vector3 thisNode = CurrentNode.transform.position;
			Vector3 sideToNode = CurrentNode.side[side].transform.position;
			Vector3 thisNodeNext = CurrentNode.next.transform.position;
			Vector3 sideToNodeNext = CurrentNode.side[side].next.transform.position;

			// calculate the spline direction
			Vector3 orientDirection = Vector3.Normalize(thisNodeNext - thisNode);
			// This is the horizontal perpendicular of the current segment. The line through p
			// along it is intersected with the side lane's segment.
			Vector3 directionOrient = Vector3.Normalize(new Vector3(-orientDirection.z, 0.0f, orientDirection.x));

			Vector3 p = Vector3.Lerp(
				CurrentNode.transform.position, 
				CurrentNode.next.transform.position, 
				this.Progress);
			
			Vector3 pointAcross, pointOnSideLane;
			if (MathUtil.LineLineIntersection(p, p + directionOrient, sideToNode, sideToNodeNext, out pointAcross, out pointOnSideLane)) {
				// The switch needs both a horizontal reach within MaxLaneChangeDistance and a
				// height gap within MaxLaneChangeHeightDifference. Otherwise nothing changes and
				// false is returned.
				if (Vector3.Magnitude(pointOnSideLane - p) <= this.MaxLaneChangeDistance && Mathf.Abs(pointOnSideLane[1] - p[1]) <= this.MaxLaneChangeHeightDifference) {
					CurrentNode = CurrentNode.side[side];
					// Progress on the new lane is the distance from the side node to the crossing
					// point over that segment's length, so it is never negative.
					this.Progress = Vector3.Magnitude(pointOnSideLane - sideToNode) /
						Vector3.Magnitude(sideToNodeNext - sideToNode);
					return true;
				}
			}
		}
		return false;
	}

    /// <summary>
    /// On failure the node and progress stay as they were and only a warning is logged.
    /// </summary>
    public void SnapToClosestSplinePosition(Vector3 position)
    {
        SplineNetworkNode newNode;
        float newProgress;
        if (CurrentNode.kit.GetClosestSplinePosition_Fast(position, CurrentNode,
                            out newNode, out newProgress))
        {
            SnapToNode(newNode, newProgress);
        }
        else
        {
            Debug.LogWarning("Could not find closest spline position to " +
                             position + "on kit '" + CurrentNode.kit.name + "'");
        }
    }

	/// <summary>
	/// Finds the point distance along the spline from the character without changing CurrentNode or
	/// Progress: positive looks ahead, negative looks behind. With no segment it returns false with
	/// the character position and Vector3.right. Running off either end returns false with the end
	/// node's position.
	/// </summary>
	public bool GetRelativePosition(float distance, out Vector3 result, out Vector3 direction) {
		// Check if the character is assisgned a spline or not. If not, return the character world position
		result = transform.position;
		direction = Vector3.right;
		if (CurrentNode == null || CurrentNode.next == null) {
			return false;
		}

		// We are going to progress against the spline by consuming the progress on the current spline
		SplineNetworkNode node = CurrentNode;
		float progress = this.Progress;

		if (distance >= 0.0f) {
			// target is the character forward on the spline
			while (true) {
				// get the current spline position
				Vector3 currentPosition = node.transform.position;
				Vector3 nextPosition = node.next.transform.position;
				
				// get the length of the curve between the current node and the next one
				float SplineDistance = Vector3.Magnitude(nextPosition - currentPosition);
				
				// calculate remaining distance to travel on the current spline
				float distanceToTravelOnCurrentSpline = progress * SplineDistance;

				// check if there is enough to travel on the spline using progress or if we must change spline
				if (distanceToTravelOnCurrentSpline + distance <= SplineDistance) {
					// we have enough progress to find the point and exit
					progress = (distanceToTravelOnCurrentSpline + distance ) / SplineDistance;
					result = Vector3.Lerp(currentPosition, nextPosition, progress);
					direction = Vector3.Normalize(nextPosition - currentPosition);
					return true;

				} else {
					// no, there is not enough space, progress to the next node
					distance -= SplineDistance - distanceToTravelOnCurrentSpline;
					node = node.next;
					progress = 0.0f;

					// we have changed node, check that we are not at the end of the spline network
					if (node.next == null) {
						result = node.transform.position;
						direction = Vector3.Normalize(node.transform.position - node.prev.transform.position);
						return false;
					}
				}
			}
		} else {
			// target is the character backward on the spline
			distance = -distance;

			// revert node direction and inverse progress
			node = node.next;
			progress = 1f - progress;
			
			// progress against the spline using the exact same algorythm
			while (true) {
				// get the current spline position
				Vector3 currentPosition = node.prev.transform.position;
				Vector3 nextPosition = node.transform.position;
				
				// get the length of the curve between the current node and the next one
				float SplineDistance = Vector3.Magnitude(nextPosition - currentPosition);
				
				// calculate remaining distance to travel on the current spline
				float distanceToTravelOnCurrentSpline = progress * SplineDistance;
				
				// check if there is enough to travel on the spline using progress or if we must change spline
				if (distanceToTravelOnCurrentSpline + distance <= SplineDistance) {
					// we have enough progress to find the point and exit
					progress = (distanceToTravelOnCurrentSpline + distance ) / SplineDistance;
					result = Vector3.Lerp(nextPosition, currentPosition, progress);
					// Direction still points forward along the spline while walking backward.
					direction = Vector3.Normalize(nextPosition - currentPosition);
					return true;
					
				} else {
					// no, there is not enough space, progress to the next node
					distance -= SplineDistance - distanceToTravelOnCurrentSpline;
					node = node.prev;
					progress = 0.0f;
					
					// we have changed node, check that we are not at the end of the spline network
					if (node.prev == null) {
						result = node.transform.position;
						direction = Vector3.Normalize(node.transform.position - node.next.transform.position);
						return false;
					}
				}
			}
		}
	}

	#endregion

	/// <summary>
	/// Draws only while a segment exists to follow.
	/// </summary>
	public void OnDrawGizmos() {
		if (this.CurrentNode == null || this.CurrentNode.next == null) {
			return;
		}
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(transform.position, FacingLookAheadTarget);
	}
}
