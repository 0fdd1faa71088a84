/*
 * Writes the subscriber lists of saved events once the object graph is written, so each
 * subscriber's target already has a reference index. AddCallback queues (owner instance, event
 * record, delegate) entries during the member save. Save then writes the entry count and, per
 * entry, the owner index and the event record id. After those it writes either -1 or the
 * subscriber count followed by each subscriber's method name and target index. It yields between
 * steps so the caller can spread the work.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuickSaver
{
	internal class SaveEvents
	{
		/// <summary>
		/// One entry per event member met during saving; the delegate may be null.
		/// </summary>
		readonly List<(object instance, EventMemberRecord record, object callback)> _callbacks;


		public SaveEvents()
		{
			_callbacks = new List<(object, EventMemberRecord, object)>();
		}


		public void AddCallback(object instance, EventMemberRecord record, object callback)
		{
			_callbacks.Add((instance, record, callback));
		}


		public System.Collections.IEnumerator Save(SaveReferences saveReferences, SaveWriter saveWriter, SaveInfo saveInfo)
		{
			saveWriter.WriteIntValue(_callbacks.Count);
			yield return null;

			foreach (var callback in _callbacks)
			{
				int id = saveReferences.GetIndex(callback.instance);
				saveWriter.WriteIntValue(id);
				saveWriter.WriteIntValue(callback.record.id);

				if (callback.callback == null)
				{
					// -1 stands in for a subscriber count, so no subscriber entries follow for
					// this event.
					saveWriter.WriteIntValue(-1);
					yield return null;
					continue;
				}

				var multicast = (System.Delegate)callback.callback;
				var subscribers = multicast.GetInvocationList();
				saveWriter.WriteIntValue(subscribers.Length);
				yield return null;

				foreach (var subscriber in subscribers)
				{
					var callbackType = subscriber.Target.GetType();
					// The subscriber's target type itself must carry Saveable; inherit is false,
					// so a Saveable base class alone does not count.
					bool savable = System.Attribute.GetCustomAttributes(callbackType, typeof(Saveable), false).Any();

					if (savable == false)
						throw new SaveableEventSubscriberMustBeSavableException(callback.instance.GetType(), callback.record.EventInfo);

					string methodName = subscriber.Method.Name;
					saveWriter.WriteStringValue(methodName);

					// -1 means the target was never added while the graph was saved, so it could
					// not be resolved on load.
					int targetId = saveReferences.GetIndex(subscriber.Target);
					if (targetId == -1)
						throw new SaveableEventSubscriberMustBeSavedException(callback.instance.GetType(), callback.record.EventInfo);

					saveWriter.WriteIntValue(targetId);
					saveInfo.EventSubscriptionsSaved++;
					yield return null;
				}
			}
		}
	}
}
