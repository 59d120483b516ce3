/*
 * Holds string keys for character portraits and display names as constants, so callers refer to
 * them by name rather than by literal.
 */
using UnityEngine;

public class CharacterPortraitStrings : MonoBehaviour
{
	public const string CARROT_CHAR = "carrot";
	public const string CARROT_CHAR_SAD = "sad_carrot";
	public const string UNCLE_CHAR = "uncle";
	public const string ASH_CHAR = "ash";
	public const string WISEMAN_CHAR = "wiseman";
	public const string YVO_CHAR = "yvo";
	public const string ORA_CHAR = "ora";
	public const string IAN_CHAR = "ian";
	public const string NEA_CHAR = "nea";
	public const string IRA_CHAR = "ira";
	public const string IRA_CHAR_GRUMPY = "ira_grumpy";
	public const string SAM_CHAR = "sam";
	public const string OCTO_CHAR_NORMAL = "octo_normal";
	public const string OCTO_CHAR_DEFEATED = "octo_defeated";
	/// <summary>
	/// The name keys are separate from the portrait keys, and UNCLE_NAME uses uncle_name_new rather
	/// than the plain pattern.
	/// </summary>
	public const string ASH_NAME = "ash_name";
	public const string UNCLE_NAME = "uncle_name_new";
	public const string WISEMAN_NAME = "wiseman_name";
	public const string YVO_NAME = "yvo_name";
	public const string ORA_NAME = "ora_name";
	public const string IAN_NAME = "ian_name";
	public const string NEA_NAME = "nea_name";
	public const string IRA_NAME = "ira_name";
	/// <summary>
	/// Sam has two name keys, this one and SAM_NAME, and this value does not follow the name
	/// pattern.
	/// </summary>
	public const string SAM_NAME_HIDDEN = "ixnenex_hugefish";
	public const string SAM_NAME = "sam_name";
}
