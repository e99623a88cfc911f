/*
 * Passes a given URL string to Unity's Application.OpenURL.
 */
using UnityEngine;

public class UIOpenURL : MonoBehaviour
{
    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }

    public void OpenURLAndroidOnly(string url)
    {
        Application.OpenURL(url);
    }

    public void OpenUrliOSOnly(string url)
    {
    }
}
