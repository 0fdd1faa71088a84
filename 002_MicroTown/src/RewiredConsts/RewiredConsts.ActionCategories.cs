/*
 * Integer ids naming the input action categories, numbered from zero.
 */
namespace RewiredConsts
{
	public static class ActionCategories
	{
		public const int Default = 0;
		public const int Gameplay = 1;
		public const int SystemMenu = 2;
		public const int SystemGlobal = 3;
	}
}
