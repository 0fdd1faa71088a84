using System.Collections.Generic;
using System.Reflection;

namespace QuickSaver
{
    /// <summary>
    /// An "instance" of a PropertyInfo.
    /// </summary>
    internal class PropertyMemberRecord : MemberRecord
    {
        private readonly MethodInfo _getter;
        private readonly MethodInfo _setter;
        public override MemberRecordSaveMethod SaveMethod
        {
            get { return MemberRecordSaveMethod.Direct; }
        }

        /// <summary>
        /// The accessors are taken from the declaring type, where private ones are visible too,
        /// so a private setter of a base class property is still found.
        /// </summary>
        public PropertyMemberRecord(PropertyInfo propertyInfo, LayoutRecord layoutRecord, List<string> previousMemberNames)
            : base(layoutRecord, propertyInfo.Name, previousMemberNames)
        {
            var declaredProperty = propertyInfo.DeclaringType.GetProperty(propertyInfo.Name,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            _getter = declaredProperty.GetGetMethod(true);
            _setter = declaredProperty.GetSetMethod(true);
        }

        public override object GetValue(object instance)
        {
            return _getter.Invoke(instance, null);
        }

        public override void SetValue(object instance, object value)
        {
            _setter.Invoke(instance, new[] { value });
        }
    }
}
