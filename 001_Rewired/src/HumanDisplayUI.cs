/*
 * Activates the panel and writes a ship's current, optimal and maximum crew counts into three text
 * fields.
 */
using UnityEngine;
using TMPro;

public class HumanDisplayUI : MonoBehaviour
{
    public TextMeshProUGUI crewOnBoard;
    public TextMeshProUGUI crewNeeded;
    public TextMeshProUGUI crewMax;

    public void Init(ShipData activeShip)
    {
        gameObject.SetActive(true);
        crewOnBoard.text = activeShip.crew.ToString();
        crewNeeded.text = activeShip.optimalCrew.ToString();
        crewMax.text = activeShip.maxCrew.ToString();
    }
}
