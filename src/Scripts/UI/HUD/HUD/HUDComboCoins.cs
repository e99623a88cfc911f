/*
 * Shows a running "+N" of coins gained, updated from the currency change event, until
 * ResetCashText clears it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDComboCoins : MonoBehaviour {
    [SerializeField]
    private Animator m_animator;
    [SerializeField]
    private Text m_text;

    private int m_coins;
    private int m_coinsBuildupAmount;

    void Awake()
    {
        if (m_text == null)
        {
            throw new UnityException("Could not find UI Text attached to GameObject '" + gameObject.name + "'");
        }
        
        // A value of -1 means there is no baseline yet, so the first callback in Awake only
        // records the current total.
        m_coins = -1;
        m_coinsBuildupAmount = 0;

        // Removing the handler before adding it keeps it from being subscribed twice.
        Inventory.Currencies.AmountChangedEvent -= InventoryChangeCallback;
        Inventory.Currencies.AmountChangedEvent += InventoryChangeCallback;

        InventoryChangeCallback(Inventory.CurrencyTypes.Coins, Inventory.Currencies.Get(Inventory.CurrencyTypes.Coins));
    }
    void OnDestroy()
    {
        Inventory.Currencies.AmountChangedEvent -= InventoryChangeCallback;
    }

    private void InventoryChangeCallback(Inventory.CurrencyTypes type, int newAmount)
    {
        if (type == Inventory.CurrencyTypes.Coins)
        {
            if (m_coins >= 0)
            {
                // From 10 coins, a new total of 15 shows "+5", and a later 18 shows "+8", until
                // the next reset.
                m_coinsBuildupAmount += (newAmount - m_coins);
                m_text.text = "+" + m_coinsBuildupAmount;
                m_animator.SetTrigger("Add");
            }
            m_coins = newAmount;
        }
    }

    public void ResetCashText()
    {
        m_coinsBuildupAmount = 0;
        m_text.text = "+0";
    }
}
