/*
 * Extends the follow icon with a progress bar that grows when its value is set and shrinks after
 * BigDuration.
 */
using UnityEngine;
using UnityEngine.UI;

//health bar that appears above the enemy 
public class HUDIndicatorHealthBar : HUDIndicatorIcon
{
    [SerializeField]
    private Image ProgressBar;
    [SerializeField]
    private float BigDuration = 1f;

    private float TimeToShrink;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Clear
        TimeToShrink = 0;
    }

    protected override void Update()
    {
        base.Update();
        // A value of 0 means "not big", so this triggers Small only once per growth.
        if (TimeToShrink != 0 && Time.fixedTime > TimeToShrink)
        {
            Anim.SetTrigger("Small");
            TimeToShrink = 0;
        }
    }

    
    public void SetBarValue(float percent)
    {
        ProgressBar.fillAmount = percent;
        // The Big trigger fires only when the bar is not already big; each call pushes the shrink
        // time further into the future.
        if (TimeToShrink == 0)
        {
            Anim.SetTrigger("Big");
        }
        TimeToShrink = Time.fixedTime + BigDuration;
    }
}
