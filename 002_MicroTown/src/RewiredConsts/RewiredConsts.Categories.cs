/*
 * Category ids; only one exists, the default category with id zero.
 */
namespace RewiredConsts
{
	public static class Categories
	{
		public const int Default = 0;
	}
}
