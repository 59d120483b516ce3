using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The sky octopus fight of the event scene, in turns: the player strikes (the attack button or
/// the confirm action), then the octopus strikes back with one of its three attacks. The first to
/// lose all health loses, and exactly one of the two callbacks given to Show runs.
/// </summary>
public class OctoBattle : MonoBehaviour
{
    private const int MAX_HEALTH = 100;
    private const float ATTACK_TIME = 1.2f;
    private const float HEALTH_BAR_TIME = 0.3f;

    // Damage per strike, out of 100 health each, drawn between min and max.
    public int playerMinDamage = 15, playerMaxDamage = 25;
    public int octopusMinDamage = 10, octopusMaxDamage = 20;
    public Octopus octopus;
    public GameObject battlePanel;
    public Image playerHealthFill;
    public Image octopusHealthFill;
    public Button attackButton;

    private Player inputHandler;
    private Util.VoidCallback onPlayerWin, onOctopusWin;
    private int playerHealth, octopusHealth;
    private bool playerTurn, octopusAttacking;

    public void Show(Util.VoidCallback _onPlayerWin, Util.VoidCallback _onOctopusWin)
    {
        inputHandler = ReInput.players.GetPlayer(0);
        onPlayerWin = _onPlayerWin;
        onOctopusWin = _onOctopusWin;
        playerHealth = MAX_HEALTH;
        octopusHealth = MAX_HEALTH;
        playerHealthFill.fillAmount = 1f;
        octopusHealthFill.fillAmount = 1f;
        battlePanel.SetActive(true);
        SetPlayerTurn(true);
    }

    void Update()
    {
        if (playerTurn && inputHandler.GetButtonDown(PlayerInputAxes.GetConfirmButtonName()))
        {
            PlayerAttack();
        }
    }

    private void SetPlayerTurn(bool isPlayerTurn)
    {
        playerTurn = isPlayerTurn;
        attackButton.interactable = isPlayerTurn;
    }

    /// <summary>
    /// Wired to the attack button; ignored outside the player's turn.
    /// </summary>
    public void PlayerAttack()
    {
        if (!playerTurn)
        {
            return;
        }
        SetPlayerTurn(false);
        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.lightningThunder);
        octopusHealth = Mathf.Max(0, octopusHealth - Random.Range(playerMinDamage, playerMaxDamage + 1));
        octopusHealthFill.DOFillAmount(octopusHealth / (float)MAX_HEALTH, HEALTH_BAR_TIME);
        if (octopusHealth == 0)
        {
            Finish(onPlayerWin);
            return;
        }
        // The octopus answers once the hit has shown; its attack animation ends in OnAttackDone.
        DOTween.Sequence().AppendInterval(HEALTH_BAR_TIME + 0.2f).AppendCallback(() =>
        {
            octopusAttacking = true;
            octopus.Attack(Random.Range(0, 3), OctopusAttackDone);
            DOTween.Sequence().AppendInterval(ATTACK_TIME).AppendCallback(octopus.OnAttackDone);
        });
    }

    /// <summary>
    /// Acts once per attack, also if the attack animation reports its end as well.
    /// </summary>
    private void OctopusAttackDone()
    {
        if (!octopusAttacking)
        {
            return;
        }
        octopusAttacking = false;
        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.failSound);
        playerHealth = Mathf.Max(0, playerHealth - Random.Range(octopusMinDamage, octopusMaxDamage + 1));
        playerHealthFill.DOFillAmount(playerHealth / (float)MAX_HEALTH, HEALTH_BAR_TIME);
        if (playerHealth == 0)
        {
            Finish(onOctopusWin);
            return;
        }
        SetPlayerTurn(true);
    }

    private void Finish(Util.VoidCallback result)
    {
        SetPlayerTurn(false);
        battlePanel.SetActive(false);
        result();
    }
}
