/*
 * Copies a quest's name, description, reward and ticket count into four text fields, turning the
 * numbers into text.
 */
using TMPro;
using UnityEngine;

public class QuestDataDisplay : MonoBehaviour
{
	public TextMeshProUGUI questName;

	public TextMeshProUGUI description;

	public TextMeshProUGUI reward;

	public TextMeshProUGUI ticketReward;

	public void Init(string _name, string _desc, int _reward, int _tickets)
	{
		questName.text = _name;
		description.text = _desc;
		reward.text = _reward.ToString();
		ticketReward.text = _tickets.ToString();
	}
}
