/*
 * Integer ids for each input action, matched to Rewired by value, with the ActionIdFieldInfo
 * attribute recording each action's category and display name. Constants are grouped by category,
 * so ids do not run in numeric order.
 */
using Rewired.Dev;

namespace RewiredConsts
{
	/// <summary>
	/// Actions are told apart only by these int values, so each must stay unique; right now 0
	/// through 15 are each used exactly once.
	/// </summary>
	public static class Actions
	{
		[ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "Do Primary Action")]
		public const int DoPrimaryAction = 0;
		[ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "Do Secondary Action")]
		public const int DoSecondaryAction = 1;
		[ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "Pan Right")]
		public const int PanRight = 8;
		[ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "Pan Left")]
		public const int PanLeft = 9;
		[ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "Pan Up")]
		public const int PanUp = 10;
		[ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "Pan Down")]
		public const int PanDown = 11;
		[ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "Alternate Mode")]
		public const int AlternateMode = 14;
		[ActionIdFieldInfo(categoryName = "Gameplay", friendlyName = "Speed Up")]
		public const int SpeedUp = 15;
		[ActionIdFieldInfo(categoryName = "UI", friendlyName = "Tech Menu")]
		public const int TechMenu = 13;
		/// <summary>
		/// Menu navigation takes ids 2 through 5, apart from the gameplay pan ids 8 through 11.
		/// </summary>
		[ActionIdFieldInfo(categoryName = "System - Menu", friendlyName = "UI Right")]
		public const int UIRight = 2;
		[ActionIdFieldInfo(categoryName = "System - Menu", friendlyName = "UI Left")]
		public const int UILeft = 3;
		[ActionIdFieldInfo(categoryName = "System - Menu", friendlyName = "UI Up")]
		public const int UIUp = 4;
		[ActionIdFieldInfo(categoryName = "System - Menu", friendlyName = "UI Down")]
		public const int UIDown = 5;
		[ActionIdFieldInfo(categoryName = "System - Menu", friendlyName = "UI Clear")]
		public const int UIClear = 12;
		/// <summary>
		/// Submit and cancel sit in the global category, with ids 6 and 7.
		/// </summary>
		[ActionIdFieldInfo(categoryName = "System - Global", friendlyName = "UISubmit")]
		public const int UISubmit = 6;
		[ActionIdFieldInfo(categoryName = "System - Global", friendlyName = "UICancel")]
		public const int UICancel = 7;
	}
}
