/*
 * Registers with the UI manager instance for its lifetime and calls CharacterChanged each time it
 * is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class HUDCharacterBase : MonoBehaviour
{
    protected virtual void Awake()
    {
        FromDuskUIManager.Instance.RegisterCharacterBase(this);
    }
    protected void OnDestroy()
    {
        FromDuskUIManager.Instance.UnregisterCharacterBase(this);
    }
    protected virtual void OnEnable()
    {
        CharacterChanged();
    }
    public abstract void CharacterChanged();
}
