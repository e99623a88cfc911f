/*
 * Plays a named animation on contact, on an Animator in this object's art or in a target object.
 */
using UnityEngine;

public class OnTrackTriggerAnimation : OnTrack {
    [Header("Animation")]
	[SerializeField]
    private bool TriggerOnTarget;
    [SerializeField]
    private GameObject TargetGameobject;
	public string AnimationName;
    private Animator OnTrackAnimator;

    protected override void ChildPrefabCreated() {
		AnimRelayCommon.LinkChildAnimRelays(gameObject);
        if (!this.TriggerOnTarget) {
            // The search includes inactive children and takes the first Animator. It runs after
            // the art child exists, so that child's animators are searched.
            this.OnTrackAnimator = this.GetComponentsInChildren<Animator>(true)[0];
        }
    }

    public override Player.CollideReactions PlayerCollided(Player player) {
        if(this.TriggerOnTarget) {
            // With TriggerOnTarget, the Animator is looked up on the target at collision time
            // rather than once up front.
            this.OnTrackAnimator = this.TargetGameobject.GetComponentsInChildren<Animator>(true)[0];
        }
        this.OnTrackAnimator.enabled = true;
		// Layer 0 at normalised time 0 restarts the state from its beginning on each contact.
		this.OnTrackAnimator.Play(this.AnimationName, 0, 0.0f);
		return Player.CollideReactions.None;
	}
}
