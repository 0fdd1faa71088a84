/*
 * Reads and writes an event's value through an instance field that has the event's own name.
 */
using System.Collections.Generic;
using System.Reflection;

namespace QuickSaver
{
    /// <summary>
    /// An "instance" of an EventInfo.
    /// </summary>
    internal class EventMemberRecord : MemberRecord
    {
        /// <summary>
        /// Looked up by the event's name on the declaring type, public or not; GetValue and
        /// SetValue go straight through it.
        /// </summary>
        private readonly FieldInfo _backingField;
        public override MemberRecordSaveMethod SaveMethod
        {
            get { return MemberRecordSaveMethod.Event; }
        }

        public EventInfo EventInfo { get; }

        /// <summary>
        /// Events get no layout record, so layoutRecord stays null for them.
        /// </summary>
        public EventMemberRecord(EventInfo eventInfo, List<string> previousMemberNames)
            : base(null, eventInfo.Name, previousMemberNames)
        {
            EventInfo = eventInfo;

            _backingField = eventInfo.DeclaringType.GetField(eventInfo.Name,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        }

        public override object GetValue(object instance)
        {
            return _backingField.GetValue(instance);
        }

        public override void SetValue(object instance, object value)
        {
            _backingField.SetValue(instance, value);
        }
    }
}
