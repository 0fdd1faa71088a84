/*
 * Gets and sets a field's value by reflection, and marks the field to be saved directly through
 * the layout record built for its type.
 */
using System.Collections.Generic;
using System.Reflection;

namespace QuickSaver
{
    /// <summary>
    /// An "instance" of a FieldInfo.
    /// </summary>
    internal class FieldMemberRecord : MemberRecord
    {
        private readonly FieldInfo _fieldInfo;
        public override MemberRecordSaveMethod SaveMethod
        {
            get { return MemberRecordSaveMethod.Direct; }
        }

        /// <summary>
        /// MemberRecord.Create builds the layout record from the field's declared type before
        /// calling this.
        /// </summary>
        public FieldMemberRecord(FieldInfo fieldInfo, LayoutRecord layoutRecord, List<string> previousMemberNames)
            : base(layoutRecord, fieldInfo.Name, previousMemberNames)
        {
            _fieldInfo = fieldInfo;
        }

        public override object GetValue(object instance)
        {
            return _fieldInfo.GetValue(instance);
        }

        public override void SetValue(object instance, object value)
        {
            _fieldInfo.SetValue(instance, value);
        }
    }
}
