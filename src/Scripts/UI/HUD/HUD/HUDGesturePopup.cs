/*
 * Wraps one gesture indicator's animator. Its public methods serve as animation-event targets that
 * open the player's gesture period, and when the disable animation ends it hands hiding back to
 * the HUD according to IndicatorType. When enabled, it fires an optional trigger and empties its
 * fill image.
 */
using UnityEngine;
using UnityEngine.UI;

//Gesture indicator
public class HUDGesturePopup : MonoBehaviour
{
    public enum IndicatorTypes
    {
        Gesture,
        Tap,
        MeleeAttack,
    };
    [Header("Required")]
    public IndicatorTypes IndicatorType;
    public Animator Anim;


    [SerializeField, Header("Optional")]
    private Image FillImage;

    [HideInInspector]
    public string AnimTriggerOnEnable;

    private void OnEnable()
    {
        if (!string.IsNullOrEmpty(AnimTriggerOnEnable))
        {
            Anim.SetTrigger(AnimTriggerOnEnable);
        }

        if (FillImage != null)
        {
            SetFillAmount(0);
        }
    }

    //Check if indicator available when player takes damage
    public bool IsAnimInitialized()
    {
        return Anim.isInitialized;

    }
    //animator callbacks
    public void StartSwipePeriod()
    {
        // Called from animation events; both this method and StartTapPeriod open the player's
        // gesture period.
        Player.Instance.StartGesturePeriod();
    }
    public void StartTapPeriod()
    {
        Player.Instance.StartGesturePeriod();
    }
    // call when enough gestures/damage has been exceeded 
    public void PlayDisableAnim()
    {
        Anim.SetTrigger("Disable");
    }
    public void DisableAnimFinished()
    {
        // A Gesture indicator sets all three swipe indicators to Idle, a Tap indicator deactivates
        // the tap popup, and MeleeAttack is left alone.
        switch (IndicatorType)
        {
            case IndicatorTypes.Gesture:
                HUD.Instance.HideGestureIndicator();
                break;
            case IndicatorTypes.Tap:
                HUD.Instance.HideTapIndicator();
                break;
            case IndicatorTypes.MeleeAttack:
                // Do Nothing
                break;
            default:
                throw new UnityException("Unhandled Indicator Type result " + IndicatorType);
        }
    }
    //Incoming Damage spawn 
    public void SetFillAmount(float progress)
    {
        // Use this only on popups that have a FillImage assigned.
        FillImage.fillAmount = progress;
    }
}
