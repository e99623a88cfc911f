using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Combo : MonoBehaviour {
    public enum HitTypes {
        RegularHit,
        RegularKill,
        CriticalHit,
        CriticalKill
    }

    public static Combo instance;

    [SerializeField]
    private float m_exipreDuration;
    [SerializeField]
    private Animator m_animator;
    [SerializeField]
    private Text m_comboText;

    [SerializeField]
    private int m_playerNormalKillCoins = 5;
    [SerializeField]
    private int m_playerCriticalKillCoins = 50;

    private int m_hits;
    private WaitForSeconds m_wait;

    private void Awake() {
        instance = this;
        m_animator.gameObject.SetActive(false);
        m_wait = new WaitForSeconds(m_exipreDuration);
    }

    public void RegisterHit(HitTypes hitType) {
        m_hits++;
        
        if (m_hits > 1) {

            // Hand out currency
            if (hitType == HitTypes.RegularKill) {
                // Coin
                Inventory.Currencies.Add(Inventory.CurrencyTypes.Coins, Perks.CalcCoins(m_playerNormalKillCoins));
                GameStats.Add(GameStats.Ints.CoinsCollected, Perks.CalcCoins(m_playerNormalKillCoins));
            }
            else if (hitType == HitTypes.CriticalKill) {
                // Bonus coin
                Inventory.Currencies.Add(Inventory.CurrencyTypes.Coins, Perks.CalcCoins(m_playerCriticalKillCoins));
                GameStats.Add(GameStats.Ints.CoinsCollected, Perks.CalcCoins(m_playerCriticalKillCoins));
            }

            // Set our UI now
            m_comboText.text = m_hits.ToString();
            m_animator.gameObject.SetActive(true);
            if (hitType == HitTypes.CriticalHit || hitType == HitTypes.CriticalKill) {
                m_animator.SetTrigger("AddCritical");
            } else {
                m_animator.SetTrigger("Add");
            }
        }

        StopAllCoroutines();
        if (gameObject.activeSelf) {
            // Only do this part if we're currently enabled, otherwise, we can't
            // start the coroutine
            StartCoroutine(CheckExpiration());
        }
    }

    private IEnumerator CheckExpiration() {
        yield return m_wait;
        m_hits = 0;
		if (m_animator.gameObject.activeSelf) {
			m_animator.SetTrigger("End");
		}
    }

    public void EndCounting() {
        StopAllCoroutines();
        m_hits = 0;
		if (m_animator.gameObject.activeSelf) {
			m_animator.SetTrigger("Fail");
		}
    }

    public void HideUI() {
        // Play the idle off animation to reset our state and set ourselves off.
        // This method exists primarily to fix a bug where if the player died during a
        // critical kill combo, it would appear he completed it the next run
        m_animator.Play("Idle_Off", 0, 0f);
        m_animator.gameObject.SetActive(false);
    }
}
