/*
 * Pauses the game through PauseNotifier when StartCountdown runs, then unpauses and deactivates
 * itself once DurationBeforeUnpause has passed.
 */
using UnityEngine;
using UnityEngine.UI;

//Get ready to play in gameplay, feel some anticipation 
public class HUDGetReady : MonoBehaviour
{
    [SerializeField]
    private float DurationBeforeUnpause = 1.5f;

    private float TimeToUnpause;
    private PauseNotifier PauseNotifier;

    private void Awake()
    {
        PauseNotifier = GetComponent<PauseNotifier>();
        if (PauseNotifier == null)
        {
            throw new UnityException("PauseNotifier component not found on '" + gameObject.name + "'");
        }
    }

    public void StartCountdown()
    {
        PauseNotifier.Pause();
        // Update only runs while the object is active; if the object is enabled without
        // StartCountdown, the deadline is 0 and it unpauses at once.
        TimeToUnpause = Time.fixedTime + DurationBeforeUnpause;
    }

    private void Update()
    {
        if (Time.fixedTime > TimeToUnpause)
        {
            PauseNotifier.Unpause();
            gameObject.SetActive(false);
        }
    }
}
