/*
 * Weekly expense report. Show lists crew salaries and ship, base and caravan maintenance as
 * negative numbers, along with their total and the gold that would remain, and pauses the game
 * once the open animation finishes. Close animates the panel away, and only in that close callback
 * are the costs deducted, timeScale restored and the caller's callback invoked. OnDisable also
 * sets timeScale back to 1.
 */
using UnityEngine;
using TMPro;
using Rewired;

public class NewWeekDisplay : MonoBehaviour
{
    public GamepadMultiRowMenu menu;
    private bool actionTaken;
    public delegate void OnActionTaken();
    OnActionTaken onCloseCallback;
    public TextMeshProUGUI crewSalaries;
    public TextMeshProUGUI maintenanceFees;
    public TextMeshProUGUI baseMaintenanceFees;
    public TextMeshProUGUI caravanMaintenanceFees;
    public TextMeshProUGUI totalExpenses;
    public TextMeshProUGUI remainingBalance;

    int totalCost = 0;
    public void Show(OnActionTaken _onCloseCallback, int crewSalariesValue, int shipMaintenance, int baseMaintenance, int caravanMaintenance)
    {
        gameObject.SetActive(true);
        actionTaken = true;
        // The sum is kept for Close, which charges it through ConsumeCosts after the close
        // animation.
        totalCost = crewSalariesValue + shipMaintenance + baseMaintenance+caravanMaintenance;
        menu.selectionIndicator.transform.localScale = Vector3.zero;
        MenuManager.OpenWithOverlay(
            gameObject,
            menu.gameObject,
            menu,
            new Vector2(0f, -1500f),
            new MenuManager.OnActionCallback(() =>
            {
                menu.selectionIndicator.transform.localScale = Vector3.one;
                menu.RefreshIndicator();
                actionTaken = false;
                // Pausing happens only once the panel is fully open.
                Time.timeScale=0f;
            })
        );
        onCloseCallback = _onCloseCallback;
        int currentMoney = Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
        crewSalaries.text = (-crewSalariesValue).ToString();
        maintenanceFees.text = (-shipMaintenance).ToString();
        baseMaintenanceFees.text = (-baseMaintenance).ToString();
        caravanMaintenanceFees.text = (-caravanMaintenance).ToString();
        totalExpenses.text = (-(crewSalariesValue + shipMaintenance + baseMaintenance+caravanMaintenance)).ToString();
        // The balance is only a preview; for example, 500 gold with 120 in costs shows 380. Gold
        // is not changed until Close runs.
        remainingBalance.text = (currentMoney - crewSalariesValue - shipMaintenance - baseMaintenance-caravanMaintenance).ToString();
    }
    public void Close()
    {
        menu.interactable = false;
        actionTaken = true;
        menu.selectionIndicator.transform.localScale = Vector3.zero;
        MenuManager.CloseWithOverlay(
            gameObject,
            menu.gameObject,
            menu,
            new Vector2(0f, -1500f),
            new MenuManager.OnActionCallback(() =>
            {
                ConsumeCosts(totalCost);
                actionTaken = false;
                Time.timeScale=1f;
                if(onCloseCallback != null)
                    onCloseCallback();
            }),
            0.33f,
            true,
            true
        );
    }
    public static void ConsumeCosts(int maintenanceTotal)
    {
        // Besides charging gold, this resets the session's caravan fuel consumption to zero.
        Profile.getInstance().activeSession.caravanFuelConsumed = 0f;
        Profile.getInstance().activeSession.resources.ChangeMoneyBy(-maintenanceTotal);
    }
    private void OnDisable()
    {
        Time.timeScale=1f;
    }
}
