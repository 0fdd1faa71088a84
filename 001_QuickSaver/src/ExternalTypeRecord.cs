/*
 * Validates a type whose instances are looked up by one member's value rather than saved, then
 * resolves saved values back to instances. The constructor rejects the type if the type itself
 * carries a saver attribute, or if its own fields and properties carry anything other than exactly
 * one [ExternalSaveValue]. It then records that member and its type. GetValueFromReference reads
 * that member from an instance. GetReferenceUsingValue builds a value-to-instance dictionary from
 * an ExternalReferences set and reuses it for as long as the same set object is passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QuickSaver
{
	internal class ExternalTypeRecord
	{
		public readonly Type type;
		public readonly Type memberType;
		public readonly MemberInfo member;

		Dictionary<object, object> _valueLookup;
		ExternalReferences _valueLookupSource;
		
		public ExternalTypeRecord(Type type)
		{
			this.type = type;
			var all = type.GetCustomAttributes(typeof(SaverAttribute), false);
			var any = all.Any();
			if (any)
			{
				throw new ExternalReferenceTypeMustNotBeSavableException(type);
			}

			// Only members declared on this type itself are inspected, so an [ExternalSaveValue]
			// on a base class is not found and ends in the no-member exception.
			var allMembers = GetAllMembers(type);
			foreach (var member in allMembers)
			{
				var saveAttributesArray = member.GetCustomAttributes(typeof(SaverAttribute), false).Cast<SaverAttribute>().ToArray();
				if (saveAttributesArray.Length == 0) continue;

				if (saveAttributesArray.Length > 1)
				{
					throw new SaveableMemberMustNotHaveMultipleSaveAttributesException(member, type);
				}

				if (saveAttributesArray.OfType<ExternalSaveValue>().FirstOrDefault() == null)
				{
					throw new ExternalReferenceTypeMustNotHaveSavableMembersException(type, member);
				}

				if (this.member != null)
				{
					throw new ExternalReferenceTypeMustHaveSingleSaveValueMemberException(type);
				}

				if (member is FieldInfo field)
				{
					memberType = field.FieldType;
				}
				else if (member is PropertyInfo prop)
				{
					var getter = prop.GetGetMethod(true);
					if (getter == null)
					{
						// A getter not reachable through this PropertyInfo is looked up again by
						// name on the declaring type; if that also yields none, the property is
						// rejected.
						var prop2 = prop.DeclaringType?.GetProperty(prop.Name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
						if (prop2 == null)
							throw new SaverCannotSaveUnreadablePropertyException(type, prop);
						getter = prop2.GetGetMethod(true);
					}

					if (getter == null)
						throw new SaverCannotSaveUnreadablePropertyException(type, prop);

					memberType = prop.PropertyType;
				}

				this.member = member;
			}

			if (this.member == null)
			{
				throw new ExternalReferenceTypeMustHaveSaveValueMemberException(type);
			}
		}

		private static List<MemberInfo> GetAllMembers(Type baseType)
		{
			var l = new List<MemberInfo>();
			var currentType = baseType;

			foreach (var member in currentType.GetFields(BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Cast<MemberInfo>()
				.Concat(
					currentType.GetProperties(BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				.Where(m => m.DeclaringType == currentType))
			{
				l.Add(member);
			}
			
			return l;
		}

		public object GetValueFromReference(object reference)
		{
			switch (member)
			{
				case FieldInfo field:
					return field.GetValue(reference);
				case PropertyInfo prop:
					return prop.GetGetMethod(true).Invoke(reference, new object[0]);
			}

			throw new InvalidOperationException();
		}

		public object GetReferenceUsingValue(object actualValue, ExternalReferences externalReferences)
		{
			// The lookup is built on first use in each load and kept for the rest of that load.
			if (_valueLookupSource != externalReferences)
			{
				_valueLookupSource = externalReferences;
				_valueLookup = new Dictionary<object, object>();
				for (int j = 0; j < externalReferences.references.Length; j++)
				{
					var extRefs = externalReferences.references[j];
					foreach (var extref in extRefs)
					{
						// The first element whose exact runtime type differs ends the scan of that
						// enumerable, derived types included; with [A1, A2, B1, A3] only A1 and A2
						// are indexed.
						if (extref.GetType() != type) break;

						var value = GetValueFromReference(extref);

						//dup checks only apply to same type

						if (_valueLookup.ContainsKey(value))
						{
							throw new ExternalReferencesMustHaveUniqueSaveValuesMemberException(type, member, value);
						}

						_valueLookup.Add(value, extref);
					}
				}
			}

			// Keys compare by boxed equality, so a stored int 5 does not match a long 5, and an
			// unmatched value gives null instead of an exception.
			if (!_valueLookup.TryGetValue(actualValue, out var reference))
			{
				return null;
			}

			return reference;
		}
	}
}
