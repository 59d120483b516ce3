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
    private const int PLAYER_MIN_DAMAGE = 15, PLAYER_MAX_DAMAGE = 25;
    private const int OCTOPUS_MIN_DAMAGE = 10, OCTOPUS_MAX_DAMAGE = 20;
    private const float ATTACK_TIME = 1.2f;
    private const float HEALTH_BAR_TIME = 0.3f;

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
        octopusHealth = Mathf.Max(0, octopusHealth - Random.Range(PLAYER_MIN_DAMAGE, PLAYER_MAX_DAMAGE + 1));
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
        playerHealth = Mathf.Max(0, playerHealth - Random.Range(OCTOPUS_MIN_DAMAGE, OCTOPUS_MAX_DAMAGE + 1));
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
