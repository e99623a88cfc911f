/*
 * Drives a deadly trap whose child moves into an attack position and back in a timed cycle:
 * Returned, PreMove shaking, Attacking, InAttackPosition, Returning. PostAwake picks the direction
 * of the offset the child holds while returned, or disables the component for Static.
 * ResetToStartState restarts the cycle after InitialDelay. Update times each state against
 * Time.fixedTime, and SetPosition scales the offset by a progress value, 1 for returned and 0 for
 * attack.
 */
using UnityEngine;

public class OnTrackMovingTrap : OnTrackInstantDeath {
  public enum MovementTypes {
    StompDown,
    SlideLeft,
    SlideRight,
    SlideUp,
    Static
  }

  enum States {
    Returned,
    PreMove,
    Attacking,
    InAttackPosition,
    Returning
  }

  [Header("Moving Trap")]
  [SerializeField] float MoveDistance = 2f;
  [SerializeField] MovementTypes MovementType;
  [SerializeField] float InitialDelay;

  [Header("Repeating Movement")]
  [SerializeField] float ReturnedDuration = 0.5f;
  [SerializeField] float PreMoveDuration = 0.5f;
  [SerializeField] float AttackingDuration = 0.15f;
  [SerializeField] float InAttackPosDuration = 1f;
  [SerializeField] float ReturningDuration = 2f;

  States State;
  float StateStartTime;
  Vector3 ReturnedPositionOffset;

  protected override void PostAwake() {
    base.PostAwake();
    switch (MovementType) {
      case MovementTypes.StompDown:
        // The child waits MoveDistance above its attack spot and moves down onto it.
        ReturnedPositionOffset = Vector3.up * MoveDistance;
        break;
      case MovementTypes.SlideLeft:
        ReturnedPositionOffset = Vector3.left * MoveDistance;
        break;
      case MovementTypes.SlideRight:
        ReturnedPositionOffset = Vector3.right * MoveDistance;
        break;
      case MovementTypes.SlideUp:
        ReturnedPositionOffset = Vector3.up * MoveDistance;
        break;
      case MovementTypes.Static:
        enabled = false;
        break;
      default:
        throw new UnityException("Unhandled Movement Type " + MovementType);
    }
  }

  public override Player.CollideReactions PlayerCollided(Player player) {
    return Player.CollideReactions.InstantDeath;
  }

  public override void ResetToStartState() {
    base.ResetToStartState();
    SetState(States.Returned);
    // Moving the start time forward keeps the trap in Returned for InitialDelay plus
    // ReturnedDuration.
    StateStartTime += InitialDelay;
  }

  void SetState(States state) {
    State = state;
    StateStartTime = Time.fixedTime;
  }

  void Update() {
    switch (State) {
      case States.Returned:
        if (Time.fixedTime > StateStartTime + ReturnedDuration)
          SetState(States.PreMove);
        break;
      case States.PreMove:
        // Until the wait ends, progress jitters between 0.95 and 1.05, so the child shakes around
        // its returned offset.
        if (Time.fixedTime > StateStartTime + PreMoveDuration)
          SetState(States.Attacking);
        else
          SetPosition(Random.Range(0.95f, 1.05f));
        break;
      case States.Attacking:
        // Progress falls from 1 to 0 at a steady rate over AttackingDuration. For example, 0.075 s
        // into the default 0.15 s gives 0.5. When the time runs out, progress is snapped to
        // exactly 0.
        if (Time.fixedTime > StateStartTime + AttackingDuration) {
          SetPosition(0f);
          SetState(States.InAttackPosition);
        } else
          SetPosition(1f - (Time.fixedTime - StateStartTime) / AttackingDuration);
        break;
      case States.InAttackPosition:
        if (Time.fixedTime > StateStartTime + InAttackPosDuration)
          SetState(States.Returning);
        break;
      case States.Returning:
        // Progress climbs back from 0 to 1 over the longer ReturningDuration, then snaps to
        // exactly 1.
        if (Time.fixedTime > StateStartTime + ReturningDuration) {
          SetPosition(1f);
          SetState(States.Returned);
        } else
          SetPosition((Time.fixedTime - StateStartTime) / ReturningDuration);
        break;
      default:
        throw new UnityException("Unhandled State " + State);
    }
  }

  void SetPosition(float progress) {
    // With a StompDown MoveDistance of 2, a progress of 0.5 puts the child 1 unit up.
    ChildPrefab.transform.localPosition = ReturnedPositionOffset * progress;
  }
}
