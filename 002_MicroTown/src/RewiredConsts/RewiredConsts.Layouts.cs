/*
 * Layout ids for each controller type; every type has just one default layout, numbered zero.
 */
namespace RewiredConsts
{
	public static class Layouts
	{
		public static class CustomController
		{
			public const int Default = 0;
		}

		public static class Joystick
		{
			public const int Default = 0;
		}

		public static class Keyboard
		{
			public const int Default = 0;
		}

		public static class Mouse
		{
			public const int Default = 0;
		}
	}
}
