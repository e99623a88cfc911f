/*
 * Saves all progress, fades out four audio categories over 0.5 s, resets the time scale
 * immediately and reloads the active scene by its build index. ReloadScene is an instance method
 * that calls ReloadNow.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ReloadCurrentScene : MonoBehaviour
{
    public static void ReloadNow()
    {
        MetaSystem.Save();

        AudioController.StopCategory("MUSIC", 0.5f);
        AudioController.StopCategory("SFX", 0.5f);
        AudioController.StopCategory("PLAYER", 0.5f);
        AudioController.StopCategory("FX", 0.5f);
        TimeScaleController.Instance.ResetTimeScaleImmediately();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void ReloadScene()
    {
        ReloadNow();
    }
}
