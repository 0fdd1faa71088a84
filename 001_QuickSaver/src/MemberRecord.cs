/*
 * Wraps one field, property or event of a saved type, holding its layout record, its name and any
 * names it was saved under before. Create reads the SavedBeforeAs attributes and then builds the
 * matching subclass, which supplies GetValue and SetValue.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace QuickSaver
{
    /// <summary>
    /// The base class for a type of record that represents an "instance" of a member in a class/struct.
    /// </summary>
    internal abstract class MemberRecord
    {
        public readonly LayoutRecord layoutRecord;
        public readonly string memberName;
        /// <summary>
        /// Null, not empty, when the member has no SavedBeforeAs attributes.
        /// </summary>
        public readonly List<string> previousMemberNames;
        /// <summary>
        /// Not set in this class, so it starts at 0.
        /// </summary>
        public int id;

        public abstract MemberRecordSaveMethod SaveMethod { get; }

        protected MemberRecord(LayoutRecord layoutRecord, string memberName, List<string> previousMemberNames)
        {
            this.layoutRecord = layoutRecord;
            this.memberName = memberName;
            this.previousMemberNames = previousMemberNames;
        }

        public static MemberRecord Create(MemberInfo member, TypeRecords typeRecords, SaveExternal saveExternal)
        {
            // Check to see if the member name was changed in the past.
            List<string> previousMemberNames = null;
            // Each SavedBeforeAs attribute adds its old name, so one member can list several past
            // names.
            foreach (SavedBeforeAs savedBeforeAs in member.GetCustomAttributes<SavedBeforeAs>())
            {
                if (previousMemberNames == null) previousMemberNames = new List<string>();
                previousMemberNames.Add(savedBeforeAs.oldName);
            }

            switch (member)
            {
                // Fields and properties get a layout record built from their declared type,
                // passing on the external marker; events get none.
                case FieldInfo fieldInfo:
                    return new FieldMemberRecord(fieldInfo, LayoutRecord.Create(
                            fieldInfo.FieldType, typeRecords, saveExternal, member), previousMemberNames);
                case PropertyInfo propertyInfo:
                    return new PropertyMemberRecord(propertyInfo, LayoutRecord.Create(
                            propertyInfo.PropertyType, typeRecords, saveExternal, member), previousMemberNames);
                case EventInfo eventInfo:
                    return new EventMemberRecord(eventInfo, previousMemberNames);
            }

            // Any other kind of member, such as a method, is rejected.
            throw new NotSupportedException();
        }

        public abstract object GetValue(object instance);
        public abstract void SetValue(object instance, object value);
    }
}
