/*
 * Runs a cover enemy along the child transforms of ChildPath, point by point, before it starts its
 * cover behaviour. PostAwake detaches the path so it keeps its world place while the enemy moves.
 * Each running update adjusts speed, turns toward the current point, lets the base class move,
 * steps the height and advances when the point is close enough. At the end of the path the enemy
 * idles, takes a cover shooting state or loops back to the first point. Being hurt while still on
 * the path sends it back to running.
 */
using UnityEngine;

public class OnTrackEnemyCover : OnTrackEnemy
{
    [SerializeField] [Header("Cover Specific")] private CoverDifficulties Difficulty = CoverDifficulties.Medium;
    [SerializeField]                            private bool DuckBetweenShots = true;

    [Header("Running Along Path"), SerializeField] private Transform ChildPath;
    [SerializeField]                               private EndOfPathBehaviours EndOfPathBehaviour;
    /// <summary>
    /// Compared in squared form, so the default 0.5 becomes 0.25.
    /// </summary>
    [SerializeField]                               private float TargetDistanceThreshold = 0.5f;
    [SerializeField]                               private float HeightChangeSpeed = 1;
    /// <summary>
    /// Change in RunSpeed per second. A path point's override replaces it for the rest of the run.
    /// </summary>
    [SerializeField]                               private float SpeedChangeMult = 4;
    private Vector3 CurrentTargetPos;
    private int TargetChildIndex;
    private float TargetDistanceThresholdSqr;
    /// <summary>
    /// -1 means no speed change is pending.
    /// </summary>
    private float TargetSpeed;
    private bool ReachedEndOfPath;

    private enum EndOfPathBehaviours
    {
        Idle,
        Spit,
        Shoot,
        LoopPath,
    }

    // use reaction rect instead of collider boxes
    protected override ActionArea GetReactToPlayerArea() { return OnTrack.EmptyActionAreaRect; }

    protected override bool CoverDuckBetweenShots { get { return DuckBetweenShots; } }
    protected override CoverDifficulties CoverDifficulty { get { return Difficulty; } }
    protected override bool MeleeWhenNearPlayer { get { return false; } }
    protected override bool HealthBarVisible { get { return true; } }

    protected override void ChildPrefabCreated() {
        base.ChildPrefabCreated();
    }

    protected override void PostAwake() {
        base.PostAwake();
        // Keeps the path's world position, so the points stay fixed while the enemy moves.
        ChildPath.SetParent(MyTrans.parent, true);
        TargetDistanceThresholdSqr = TargetDistanceThreshold * TargetDistanceThreshold;
    }

    protected override void Start()
    {
        base.Start();
        ReachedEndOfPath = false;
        // Starts at -1 because TargetNextPoint increments before reading, so the first target is
        // child 0.
        TargetChildIndex = -1;
        TargetNextPoint();
    }

    public override void Notify(SignalTypes notification)
    {
        if (notification == SignalTypes.WakeUp) {
            WakeUp();
        }
    }

    /// <summary>
    /// Advances to the next child point and takes its position. An EnemyRunSpeedOverride on that
    /// point sets a target speed; without one, TargetSpeed is -1 and the current speed is kept.
    /// Past the last child, EndOfPathBehaviour decides what happens.
    /// </summary>
    private void TargetNextPoint()
    {
        TargetChildIndex++;
        if (TargetChildIndex < ChildPath.childCount) {
            var nextPathTrans = ChildPath.GetChild(TargetChildIndex);
            CurrentTargetPos = nextPathTrans.position;
            var speedOverride = nextPathTrans.GetComponent<EnemyRunSpeedOverride>();
            if (speedOverride != null) {
                TargetSpeed = speedOverride.TargetSpeed;
                if (speedOverride.SpeedChangeMultOverride > 0) {
                    SpeedChangeMult = speedOverride.SpeedChangeMultOverride;
                }
            }
            else {
                TargetSpeed = -1;
            }
        } else {
            switch (EndOfPathBehaviour) {
                case EndOfPathBehaviours.Idle:
                // Spit is handled exactly like Idle.
                case EndOfPathBehaviours.Spit:
                    ReachedEndOfPath = true;
                    SetState(States.Idle);
                    CharacterAnimator.SetFloat("RunSpeed", 0);
                    break;
                case EndOfPathBehaviours.Shoot:
                    ReachedEndOfPath = true;
                    if (CoverDuckBetweenShots) {
                        CharacterAnimator.SetFloat("IdleType", 2); // ducking
                        SetState(States.CoverDucking);
                    }
                    else {
                        // Frame parity picks idle type 0 or 1.
                        CharacterAnimator.SetFloat("IdleType", Time.frameCount & 1);
                        SetState(States.CoverStanding);
                    }
                    break;
                case EndOfPathBehaviours.LoopPath:
                    // Resetting to -1 makes the recursive call target child 0 again.
                    TargetChildIndex = -1;
                    TargetNextPoint();
                    break;
                default:
                    throw new UnityException("Unhandled EndOfPathBehaviour " + EndOfPathBehaviour);
            }
        }
    }

    protected override void CoverHurtFinished()
    {
        // Still on the path, so running resumes instead of the base cover recovery.
        if (!ReachedEndOfPath) {
            CharacterAnimator.SetTrigger("Run");
            SetState(States.Running);
        } else {
            base.CoverHurtFinished();
        }
    }

    protected override void UpdateRunning()
    {
        if (ReachedEndOfPath) {
            base.UpdateRunning();
        }
        else {
            // Order per update: speed, facing, base movement, height, then a check for arrival at
            // the point.
            UpdateSpeedChange();
            
            // rotate towards target
            RotateTowards(CurrentTargetPos);

            // normal run stuff
            base.UpdateRunning();

            // run along path
            if (CurrentTargetPos.y > MyTrans.position.y + 0.01f) {
                // Height changes at HeightChangeSpeed only while the target is more than 0.01
                // above or below the enemy.
                MyTrans.position += Vector3.up * HeightChangeSpeed * Time.deltaTime;
            }
            else if (CurrentTargetPos.y < MyTrans.position.y - 0.01f) {
                MyTrans.position -= Vector3.up * HeightChangeSpeed * Time.deltaTime;
            }

            // target next point?
            if ((CurrentTargetPos - MyTrans.position).sqrMagnitude < TargetDistanceThresholdSqr) {
                TargetNextPoint();
            }
        }
    }

    /// <summary>
    /// Moves RunSpeed toward TargetSpeed and clamps it on arrival, then marks the change done.
    /// Example: RunSpeed 2, target 5, rate 4, delta 0.5 gives 4, then 6 clamped to 5, and
    /// TargetSpeed becomes -1. Equal speeds take the decreasing branch and finish at once. The
    /// animator always receives the current speed.
    /// </summary>
    private void UpdateSpeedChange()
    {
        if (TargetSpeed >= 0) {
            if (RunSpeed < TargetSpeed) {
                RunSpeed += SpeedChangeMult * Time.deltaTime;
                if (RunSpeed > TargetSpeed) {
                    RunSpeed = TargetSpeed;
                    TargetSpeed = -1; // done changing speed
                }
            }
            else {
                RunSpeed -= SpeedChangeMult * Time.deltaTime;
                if (RunSpeed < TargetSpeed) {
                    RunSpeed = TargetSpeed;
                    TargetSpeed = -1; // done changing speed
                }
            }
        }
        CharacterAnimator.SetFloat("RunSpeed", RunSpeed);
    }
}
