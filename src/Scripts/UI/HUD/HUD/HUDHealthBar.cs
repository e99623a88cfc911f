/*
 * Sets a fill-image health bar directly or animates it, and shows or hides its shield.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


//Health bar in the gameplay, damage, getting an extended health bar 
public class HUDHealthBar : MonoBehaviour
{
    [SerializeField]
    private Image bar;
    [SerializeField]
    private Animator healthBarAnimator;
    [SerializeField]
    private GameObject shieldHierarchy;

    public IEnumerator Animate(float target)
    {

        healthBarAnimator.Play("Add", 0, 0);
        float start = bar.fillAmount;
        // Steps the fill over ten fixed updates in tenths. From 1.0 to 0.5 it goes 0.95, 0.9, and
        // so on, ending exactly at 0.5.
        for (int i = 0; i < 10; ++i)
        {
            SetValue(Mathf.Lerp(start, target, (i + 1) * 0.1f));
            yield return new WaitForFixedUpdate();
        }
    }
    public void SetValue(float amount)
    {
        bar.fillAmount = amount;
    }
    public void ShowShield(bool visible)
    {
        shieldHierarchy.SetActive(visible);
    }
}
