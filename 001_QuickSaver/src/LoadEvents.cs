/*
 * Restores event subscriber lists from save data by rebinding each saved method name to its loaded
 * target instance. For each record it reads a parent reference id, a member id and a subscriber
 * count. Then, for each subscriber, it reads a method name and an instance id, builds a delegate
 * of the backing field's type and combines it into the field. A count of -1 skips the record after
 * one yield, while other records yield once per subscriber.
 */
using System.Collections;
using System.Reflection;

namespace QuickSaver
{
	class LoadEvents
    {
        public IEnumerator Load(LoadReferences loadReferences, SaveReader saveReader, TypeRecords typeRecords, LoadInfo loadInfo)
        {
	        var callbackCount = saveReader.ReadIntValue();
	        for (int k = 0; k < callbackCount; k++)
	        {
		        var referenceId = saveReader.ReadIntValue();
		        var parent = loadReferences.GetReference(referenceId);
		        var memberId = saveReader.ReadIntValue();
		        var subscriberCount = saveReader.ReadIntValue();
		        if (subscriberCount == -1)
		        {
		        	yield return null;
					continue;
		        }
		        var tr = typeRecords.GetTypeRecord(parent.GetType());
		        var mr = tr.GetMemberRecord(memberId);
		        if (mr == null)
			        throw new System.InvalidOperationException();

		        var eventFieldMemberName = mr.memberName;

		        System.Delegate act = null;
		        for (int j = 0; j < subscriberCount; j++)
		        {
			        var methodName = saveReader.ReadStringValue();
			        var instanceId = saveReader.ReadIntValue();
			        var instance = loadReferences.GetReference(instanceId);
			        var field = GetEventBackingField(parent, eventFieldMemberName);
			        var act2 = System.Delegate.CreateDelegate(field.FieldType, instance, methodName);
			        if (j == 0)
				        act = act2;
			        else
				        act = System.Delegate.Combine(act, act2);
			        // The field is written after every subscriber, so between yields it holds the
			        // chain built so far.
			        field.SetValue(parent, act);
			        yield return null;
		        }

		        act = null;
	        }
        }

		
		private static FieldInfo GetEventBackingField(object parent, string eventFieldName)
		{
			var t = parent.GetType();

			// The search starts at the runtime type and moves up, so the most-derived field with
			// that name wins.
			do
			{
				var field = t.GetField(eventFieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (field != null)
					return field;
				
				t = t.BaseType;

			} while (t != null);

			throw new System.InvalidOperationException();
		}
    }
}
