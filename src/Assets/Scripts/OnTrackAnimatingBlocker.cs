/*
 * Sets up an obstacle that hurts the player on contact and starts its animation when the player
 * enters a reaction area. GetReactToPlayerArea builds that area once and caches it, as a rectangle
 * or a radius, using the short, medium or long range from the game settings chosen by
 * ReactAreaType. PostAwake links the child animation relays and keeps the first Animator in the
 * hierarchy. PlayerEnteredReactArea then enables that Animator and fires its trigger.
 */
using UnityEngine;

public class OnTrackAnimatingBlocker : OnTrack {
  enum ReactAreaTypes {
    AnimatingBlockerRangeShortRect,
    AnimatingBlockerRangeMediumRect,
    AnimatingBlockerRangeLongRect,
    AnimatingBlockerRangeShortRadius,
    AnimatingBlockerRangeMediumRadius,
    AnimatingBlockerRangeLongRadius
  }

  [SerializeField, Header("Reaction Behaviour")]
    ReactAreaTypes ReactAreaType;

  Animator OnTrackAnimator;
  ActionArea ReactToPlayerActionArea;

  protected override ActionArea GetReactToPlayerArea(GameSettings gameSettingsScript) {
    // The area is built only on the first call, so later calls return the cached area even if they
    // pass a different settings object.
    if (ReactToPlayerActionArea == null) {
      // Both size arguments of the rectangle are 1.5 times the default spline spacing; a spacing
      // of 2 gives 3 for each.
      float sizeMulti = SplineNetwork.defaultDistanceBetweenSplines * 1.5f;
      switch (ReactAreaType) {
        case ReactAreaTypes.AnimatingBlockerRangeShortRect:
          ReactToPlayerActionArea = new ActionAreaRect(0f, gameSettingsScript.AnimatingBlockerRangeShort, sizeMulti, sizeMulti, false);
          break;
        case ReactAreaTypes.AnimatingBlockerRangeMediumRect:
          ReactToPlayerActionArea = new ActionAreaRect(0f, gameSettingsScript.AnimatingBlockerRangeMedium, sizeMulti, sizeMulti, false);
          break;
        case ReactAreaTypes.AnimatingBlockerRangeLongRect:
          ReactToPlayerActionArea = new ActionAreaRect(0f, gameSettingsScript.AnimatingBlockerRangeLong, sizeMulti, sizeMulti, false);
          break;
        case ReactAreaTypes.AnimatingBlockerRangeShortRadius:
          ReactToPlayerActionArea = new ActionAreaRadius(0f, gameSettingsScript.AnimatingBlockerRangeShort);
          break;
        case ReactAreaTypes.AnimatingBlockerRangeMediumRadius:
          ReactToPlayerActionArea = new ActionAreaRadius(0f, gameSettingsScript.AnimatingBlockerRangeMedium);
          break;
        case ReactAreaTypes.AnimatingBlockerRangeLongRadius:
          ReactToPlayerActionArea = new ActionAreaRadius(0f, gameSettingsScript.AnimatingBlockerRangeLong);
          break;
        default:
          // Throws for an enum value that has no case here, so a new area type added to
          // ReactAreaTypes fails loudly until it is handled.
          throw new UnityException("Unhandled ReactAreaType " + ReactAreaType);
      }
    }
    return ReactToPlayerActionArea;
  }

  protected override void PostAwake() {
    base.PostAwake();
    AnimRelayCommon.LinkChildAnimRelays(gameObject);
    Animator[] animators = GetComponentsInChildren<Animator>(true); //true includes inactive objects
    // When no Animator is found, OnTrackAnimator stays null after the warning and
    // PlayerEnteredReactArea does nothing.
    if (animators == null || animators.Length == 0) {
      Debug.LogWarning("No Animator was found in object hierarchy '" + gameObject.name + "'");
      return;
    }
    OnTrackAnimator = animators[0];
  }

  public override Player.CollideReactions PlayerCollided(Player player) {
    return Player.CollideReactions.HurtByScenery;
  }

  protected override void PlayerEnteredReactArea() {
    // The Animator is enabled before the trigger is set, so the animation also plays if the
    // Animator started out disabled.
    if (OnTrackAnimator) {
      OnTrackAnimator.enabled = true;
      OnTrackAnimator.SetTrigger("Trigger");
    }
  }
}
