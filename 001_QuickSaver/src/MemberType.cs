using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QuickSaver
{
    /// <summary>
    /// The base class for the types used us LayoutRecords. One MemberType is used in a SingleLayoutRecord, which is
    /// how fields/properties are saved. Other layout records such as list layout records will also use member types
    /// to record the data at the elements.
    /// </summary>
    internal abstract class MemberType
    {
        /// <summary>
        /// This runs in the loading thread.
        /// </summary>
        public abstract IEnumerable<object> ReadValue(
            SaveReader saveReader, LoadReferences loadReferences,
            ExternalReferences externalReferences, DelayedCallbacks callbacks);

        /// <summary>
        /// This runs in the saving thread.
        /// </summary>
        public abstract IEnumerator WriteValue(
            SaveWriter saveWriter, object value, SaveReferences saveReferences,
            SaveEvents saveEvents, SaveInfo saveInfo);

        public static MemberType Create(Type memberType, TypeRecords typeRecords, 
            bool savedAsExternal, MemberInfo memberInfoForException)
        {
            // Enums are checked before IsPrimitive, because enums are value types that are not
            // primitive.
            if (memberType.IsValueType)
            {
                if (memberType.IsEnum) return new EnumMemberType(memberType);

                if (!memberType.IsPrimitive)
                {
                    // An external member may only store a simple value such as a primitive or
                    // string. A struct is rejected here.
                    if (savedAsExternal)
                    {
                        throw new ExternallySavableMemberMustBeSimplePrimitive(
                            memberInfoForException.DeclaringType, memberInfoForException, memberType);
                    }

                    // It's a struct. Check to make sure it has the Savable tag, that it has the same scope.
                    Saveable saveable = memberType.GetCustomAttributes(typeof(Saveable), false).Cast<Saveable>().FirstOrDefault();
                    if (saveable == null)
                        throw new SavableMemberMustHaveSavableTypeException(
                            memberInfoForException.DeclaringType, memberInfoForException, memberType);
                    // Nested saveable types must share the scope of the containing records.
                    if (saveable.scope != typeRecords.scope)
                        throw new SavableMemberMustHaveSameScopeSavableTypeException(
                            memberInfoForException.DeclaringType, memberInfoForException, memberType);
                    return new StructMemberType(typeRecords);
                }

                if (memberType == typeof(int)) return new IntMemberType();
                if (memberType == typeof(long)) return new LongMemberType();
                if (memberType == typeof(byte)) return new ByteMemberType();
                if (memberType == typeof(float)) return new FloatMemberType();
                if (memberType == typeof(double)) return new DoubleMemberType();
                if (memberType == typeof(bool)) return new BoolMemberType();

                // Primitives not listed, such as short, char or uint, are rejected here.
                throw new SaverUnsupportedMemberValueTypeException(
                    memberInfoForException.DeclaringType, memberInfoForException, memberType);
            }

            // Strings are reference types but are saved by value, and they are allowed for
            // external members.
            if (memberType == typeof(string)) return new StringMemberType();

            if (savedAsExternal)
            {
                throw new ExternallySavableMemberMustBeSimplePrimitive(
                    memberInfoForException.DeclaringType, memberInfoForException, memberType);
            }

            Saveable saveableClass = memberType.GetCustomAttributes(typeof(Saveable), false).Cast<Saveable>().FirstOrDefault();
            if (saveableClass == null)
                throw new SavableMemberMustHaveSavableTypeException(
                    memberInfoForException.DeclaringType, memberInfoForException, memberType);
            if (saveableClass.scope != typeRecords.scope)
                throw new SavableMemberMustHaveSameScopeSavableTypeException(
                    memberInfoForException.DeclaringType, memberInfoForException, memberType);
            return new ClassMemberType(typeRecords);
        }
    }
}
