/*
 * Lists the two save methods a member record can use, Direct and Event.
 */
namespace QuickSaver {
	enum MemberRecordSaveMethod
	{
		Direct,
		Event
	}
}
