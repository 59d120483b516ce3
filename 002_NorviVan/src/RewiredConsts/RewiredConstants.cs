/*
 * Integer ids for Rewired players, actions, action categories and controller layouts. Each player
 * and action constant carries a Rewired attribute with its friendly name, and actions also carry a
 * category name, so code can refer to input by constant rather than by string.
 */
using System;
namespace RewiredConsts
{
	public static class Player {
		/// <summary>
		/// System uses a large id well apart from the regular player ids, which start at 0.
		/// </summary>
		[Rewired.Dev.PlayerIdFieldInfo(friendlyName = "System")] public const int System = 9999999;
		[Rewired.Dev.PlayerIdFieldInfo(friendlyName = "Player0")]public const int Player0 = 0;
	}
	
	/// <summary>
	/// Action ids are not contiguous: 0 to 6 and 9 to 16 are used and 7 and 8 are not, so these
	/// values cannot serve as indexes into a dense array.
	/// </summary>
	public static class Action {
		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Horizontal Movement Axis")] public const int Move_Horizontal = 0;
		[Rewired.Dev.ActionIdFieldInfo(categoryName = "UI", friendlyName = "UIHorizontal")] public const int UIHorizontal = 1;
		[Rewired.Dev.ActionIdFieldInfo(categoryName = "UI", friendlyName = "UIVertical")] public const int UIVertical = 2;
		[Rewired.Dev.ActionIdFieldInfo(categoryName = "UI", friendlyName = "UISubmit")] public const int UISubmit = 3;
		[Rewired.Dev.ActionIdFieldInfo(categoryName = "UI", friendlyName = "UICancel")] public const int UICancel = 4;
		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Interact")] public const int Interact = 5;
		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Vertical Movement Axis")] public const int Move_Vertical = 6;
		[Rewired.Dev.ActionIdFieldInfo(categoryName = "UI", friendlyName = "Pause")] public const int Pause = 9;
		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Inventory")] public const int Inventory = 10;
		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Build")] public const int Build = 11;
		[Rewired.Dev.ActionIdFieldInfo(categoryName = "UI", friendlyName = "Next Page")] public const int NextPage = 12;
		[Rewired.Dev.ActionIdFieldInfo(categoryName = "UI", friendlyName = "Previous page")] public const int PrevPage = 13;
		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Destroy Building")] public const int DestroyBuilding = 14;
		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Build multiple")] public const int BuildMultiple = 15;
		[Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Quest")] public const int Quest = 16;
	}

	
	/// <summary>
	/// Category ids skip values as well: Default is 0 and UI is 3.
	/// </summary>
	public static class Category {
		public const int Default = 0;
		public const int UI = 3;
	}
	/// <summary>
	/// Each controller type (mouse, joystick, keyboard and custom controller) defines a single
	/// Default layout, and every one of them has id 0.
	/// </summary>
	public static class Layout {

		public static class Mouse {
			public const int Default = 0;
		}
		public static class Joystick {
			public const int Default = 0;
		}
		public static class Keyboard {
			public const int Default = 0;
		}


		public static class CustomController {
			public const int Default = 0;
		}
	}
}
