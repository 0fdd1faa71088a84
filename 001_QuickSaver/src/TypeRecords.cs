/*
 * Scans the main type's assembly for types carrying a Saveable attribute of the given scope,
 * validates each one, and keeps one TypeRecord per concrete savable type. Single-parameter generic
 * classes are expanded into one closed type for each concrete match of their constraint. Ids come
 * either from GenerateIDs before saving or from LoadLookup, which maps the ids stored in a file
 * onto current records by name or by earlier name. Saving writes the table with SaveLookup, then
 * writes each instance as its type id followed by its record's data. Loading reads the table, then
 * Create consumes an id and Load fills the instance. The IEnumerator methods yield between steps
 * so that work can be spread over several calls.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

namespace QuickSaver
{
	class TypeRecords
	{
		public readonly string scope;
		// Handed to OnSaving, OnSaved and OnLoading: the saver's version when saving, the file's when loading.
		public int version;

		/// <summary>
		/// Records are kept in discovery order; after GenerateIDs, each record's id equals its
		/// index in this list.
		/// </summary>
		readonly List<TypeRecord> _typeRecords;
		/// <summary>
		/// Null until GenerateIDs or LoadLookup fills it, so Create cannot resolve ids before one
		/// of them has run.
		/// </summary>
		Dictionary<int, TypeRecord> _typeRecordsCachedById;

		public int Count { get { return _typeRecords.Count; } }

		/// <summary>
		/// Rules are checked as types are met, so the first broken rule throws and no collection is
		/// produced.
		/// </summary>
		public TypeRecords(Type baseType, string scope, StructureInfo structureInfo)
		{
			this.scope = scope;

			// Only attributes declared directly on a type count, because inherit is false here and
			// in every scan below.
			var baseTypeAttributes = baseType.GetCustomAttributes(typeof(SaverAttribute), false).Cast<SaverAttribute>().ToArray();

			if (baseTypeAttributes.Length == 0) throw new SaverMainTypeMustBeSavableException(baseType);
			if (baseTypeAttributes.OfType<Saveable>().FirstOrDefault().scope != scope) throw new SaverMainTypeMustHaveSaverScopeException(baseType);

			_typeRecords = new List<TypeRecord>();

			var allTypes = baseType.Assembly.GetTypes();

			foreach (var type in allTypes)
			{
				var classAttributes = type.GetCustomAttributes(typeof(SaverAttribute), false).Cast<SaverAttribute>().ToArray();

				// Types with no saver attribute are ignored; any saver attribute without Saveable
				// throws, while a Saveable of another scope is skipped.
				if (classAttributes.Length == 0) continue;

				var saveable = classAttributes.OfType<Saveable>().FirstOrDefault();

				if (saveable == null) throw new NonSaveableTypeMustNotHaveOtherSaveAttributesException(type);

				if (saveable.scope != scope) continue;

				if (!ValidClassAttributes(classAttributes)) throw new SaveableTypeMustNotHaveOtherSaveAttributesException(type);

				if (type.IsClass)
				{
					// Reflection reports a static class as both abstract and sealed.
					if (type.IsAbstract && type.IsSealed) throw new SaveableTypeCannotBeStaticException(type);

					bool allowed = false;

					var constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

					foreach (var constructor in constructors)
					{
						// A parameterless constructor of any visibility makes the type loadable.
						// When it is not the only constructor, it must carry LoadConstructor, and
						// no constructor with parameters may carry it.
						if(constructor.GetParameters().Length == 0)
						{
							allowed = true;

							var attribute = constructor.GetCustomAttribute(typeof(LoadConstructor), false);

							if (constructors.Length > 1 && attribute == null) throw new DefaultConstructorMustHaveLoadConstructorAttributeException(type);
						}
						else
						{
							if (constructor.GetCustomAttribute(typeof(LoadConstructor), false) != null) throw new NonDefaultConstructorMustNotHaveLoadConstructorAttributeException(type);
						}
					}

					if (!allowed) throw new SaveableTypeMustHaveEmptyConstructorException(type);
				
					// Abstract classes are validated but never recorded, and the subclass check
					// below is skipped for them.
					if (type.IsAbstract) continue;

					if (type.ContainsGenericParameters)
					{
						var genericArguments = type.GetTypeInfo().GenericTypeParameters;

						// Example: Holder<T> where T : Item, with concrete Sword and Shield in the
						// assembly, gives records for Holder<Sword> and Holder<Shield>.
						if (genericArguments.Length > 1) throw new SaverUnsupportedNumberOfGenericArgumentsException(type);

						var genericArgument = genericArguments[0];
						var constraints = genericArgument.GetGenericParameterConstraints();

						if (constraints.Length == 0) throw new SaverUnsupportedUnconstrainedGenericArgumentException(type, genericArgument);

						// Only the first constraint is examined; it must be a savable class of
						// this scope without generic arguments of its own.
						var constrainerType = constraints[0];

                        if (!constrainerType.IsClass || constrainerType == typeof(ValueType)) throw new SaverGenericArgumentMustBeClassException(type, genericArgument, constrainerType);
						if (constrainerType.GenericTypeArguments.Length != 0) throw new SaverUnsupportedGenericArgumentTypeWithParametersException(type, genericArgument, constrainerType);

						var constrainerTypeAttributes = constrainerType.GetCustomAttributes(typeof(SaverAttribute), false).Cast<SaverAttribute>().ToArray();

						if (constrainerTypeAttributes.Length == 0) throw new SaverGenericArgumentTypeMustBeSavableException(type, genericArgument, constrainerType);

						var constrainerTypeSaveable = constrainerTypeAttributes.OfType<Saveable>().FirstOrDefault();

						if(constrainerTypeSaveable == null) throw new NonSaveableTypeMustNotHaveOtherSaveAttributesException(type);
						if(constrainerTypeSaveable.scope != scope) throw new SaverGenericArgumentMustHaveSameScopeException(type, genericArgument, constrainerType);

						// IsAssignableFrom also matches the constraint type itself, so a concrete
						// constraint class gets its own closed type.
						foreach (var sub in allTypes.Where(t => constrainerType.IsAssignableFrom(t)))
						{
							if(sub.IsAbstract) continue;

							var typeToSave = type.MakeGenericType(sub);

							var typeName = TypeRecord.MakeSavableTypeName(typeToSave);

							// Names are compared after MakeSavableTypeName, so two types that map
							// to the same saved name are rejected.
							if (_typeRecords.Any(r => r.typeName == typeName)) throw new SavableTypeMustHaveUniqueNameException(typeToSave);

							var previousNames = GetPreviousNamesForType(typeToSave);

							_typeRecords.Add(new TypeRecord(typeToSave, previousNames));
							
							structureInfo.TypeCount++;
							structureInfo.ClassCount++;
							structureInfo.GenericTypeCount++;
						}
					}
					else
					{
						var typeName = TypeRecord.MakeSavableTypeName(type);

						if (_typeRecords.Any(r => r.typeName == typeName)) throw new SavableTypeMustHaveUniqueNameException(type);

						var previousNames = GetPreviousNamesForType(type);

						_typeRecords.Add(new TypeRecord(type, previousNames));

						structureInfo.TypeCount++;
						structureInfo.ClassCount++;
					}

					// Every subclass of a recorded class that has no record yet must be Saveable
					// in the same scope. Records are added in assembly order, so a subclass that
					// comes later in that order is still unrecorded here and gets checked.
					foreach (var sub in allTypes.Where(t => t.IsSubclassOf(type)))
					{
						if (HasRecordForType(sub)) continue;

						var subClassAttributes = sub.GetCustomAttributes(typeof(SaverAttribute), false);

						if (subClassAttributes.Length == 0) throw new SavableInheritedTypesMustBeSaveableException(sub, type);

						var subSaveable = subClassAttributes.OfType<Saveable>().FirstOrDefault();

						if (subSaveable == null) throw new NonSaveableTypeMustNotHaveOtherSaveAttributesException(sub);

						if (subSaveable.scope != scope) throw new SavableInheritedTypesMustHaveSameScopeException(sub, type);

						if (!ValidClassAttributes(classAttributes)) throw new SaveableTypeMustNotHaveOtherSaveAttributesException(type);
					}
				}
				else
				{
					var typeName = TypeRecord.MakeSavableTypeName(type);

					if (_typeRecords.Any(r => r.typeName == typeName)) throw new SavableTypeMustHaveUniqueNameException(type);

					var previousNames = GetPreviousNamesForType(type);

					_typeRecords.Add(new TypeRecord(type, previousNames));

					structureInfo.TypeCount++;
					structureInfo.StructCount++;
				}
			}

			// Build runs only after the list is complete and is given this collection, so each
			// record can reach every other one.
			foreach (var typeRecord in _typeRecords)
			{
				typeRecord.Build(this);
			}
		}

		/// <summary>
		/// Returns null, not an empty list, when the type has no SavedBeforeAs attributes.
		/// </summary>
		static List<string> GetPreviousNamesForType(Type type)
		{
			List<string> previousNames = null;
			foreach (var attribute in type.GetCustomAttributes<SavedBeforeAs>())
			{
				if (previousNames == null) previousNames = new List<string>();
				previousNames.Add(attribute.oldName);
			}
			return previousNames;
		}

		/// <summary>
		/// Accepts exactly one saver attribute, or exactly two when one of them is SavedBeforeAs;
		/// three or more are rejected.
		/// </summary>
		static bool ValidClassAttributes(SaverAttribute[] attributes)
		{
			return attributes.Length == 1 || (attributes.Length == 2 && attributes.OfType<SavedBeforeAs>().Any());
		}

		public IEnumerator Save(object instance, SaveReferences saveReferences, SaveEvents saveEvents, SaveWriter saveWriter, SaveInfo saveInfo)
		{
			// The record is found from the runtime type, so a subclass instance uses its own
			// record rather than its base's.
			var type = instance.GetType();
			var lookupRecord = GetTypeRecord(type);

			// Create reads this id back first when loading.
			saveWriter.WriteIntValue(lookupRecord.id);

			yield return null;

			var enumerator = lookupRecord.Save(instance, saveReferences, saveEvents, saveWriter, saveInfo);
			while (enumerator.MoveNext()) yield return null;
		}

		/// <summary>
		/// Ids run from 0 to Count-1 in list order. This must run before Save or SaveLookup so that
		/// the ids written match the table.
		/// </summary>
		public void GenerateIDs()
		{
			_typeRecordsCachedById = new Dictionary<int, TypeRecord>(_typeRecords.Count);

			for (int i = 0; i < _typeRecords.Count; ++i)
			{
				_typeRecords[i].id = i;
				_typeRecordsCachedById.Add(i, _typeRecords[i]);
				_typeRecords[i].GenerateMemberIDs();
			}
		}

		/// <summary>
		/// Layout: the record count, then for each record its name, id and member lookup;
		/// LoadLookup reads them in this same order.
		/// </summary>
		public IEnumerator SaveLookup(SaveWriter saveWriter)
		{
			saveWriter.WriteIntValue(_typeRecords.Count);

			yield return null;

			foreach (var typeRecord in _typeRecords)
			{
				saveWriter.WriteStringValue(typeRecord.typeName);
				saveWriter.WriteIntValue(typeRecord.id);

				yield return null;

				var enumerator = typeRecord.SaveMemberLookup(saveWriter);
				while (enumerator.MoveNext()) yield return null;
			}
		}

		public object Create(SaveReader saveReader)
		{
			// Consumes the id that Save wrote ahead of the instance data, so a later Load starts
			// directly at the member data.
			var typeIndex = saveReader.ReadIntValue();

			// The dictionary throws KeyNotFoundException when the id was not in the table last
			// loaded or generated.
			var typeRecord = GetTypeRecord(typeIndex);

			return typeRecord.Create();
		}

		public IEnumerator Load(object instance, LoadReferences loadReferences, SaveReader saveReader, ExternalReferences externalReferences, DelayedCallbacks callbacks)
		{
			var type = instance.GetType();

			var typeRecord = GetTypeRecord(type);

			yield return null;

			var enumerator = typeRecord.Load(instance, loadReferences, saveReader, externalReferences, callbacks);
			while (enumerator.MoveNext()) yield return null;
		}

		public IEnumerator LoadLookup(SaveReader saveReader)
		{
			// Reset to -1 so that records for types absent from the file keep no stale id from an
			// earlier save or load.
			foreach (var typeRecord in _typeRecords)
			{
				typeRecord.id = -1;
			}

			var count = saveReader.ReadIntValue();

			_typeRecordsCachedById = new Dictionary<int, TypeRecord>(count);

			yield return null;

			for (var i = 0; i < count; i++)
			{
				var typeName = saveReader.ReadStringValue();
				var typeId = saveReader.ReadIntValue();

				// A type renamed since the file was written is still matched through its earlier
				// names.
				var typeRecord = GetRecord(typeName);
				typeRecord.id = typeId;

				_typeRecordsCachedById.Add(typeId, typeRecord);

				var enumerator = typeRecord.LoadMemberLookup(saveReader);
				while (enumerator.MoveNext()) yield return null;
			}
		}

		/// <summary>
		/// Within each record, the current name is checked before the earlier names, in list order;
		/// the first match wins, and null is returned when nothing matches.
		/// </summary>
		TypeRecord GetRecord(string typeName)
		{
			for (var i = 0; i < _typeRecords.Count; i++)
			{
				var typeRecord = _typeRecords[i];

				if (typeRecord.typeName == typeName)
				{
					return typeRecord;
				}
				else if (typeRecord.previousMemberNames != null && typeRecord.previousMemberNames.Contains(typeName))
				{
					return typeRecord;
				}
			}

			return null;
		}

		bool HasRecordForType(Type type)
		{
			return GetTypeRecord(type) != null;
		}

		public TypeRecord GetTypeRecord(Type type)
		{
			// The saved name is recomputed for each comparison; returns null when the type has no
			// record.
			return _typeRecords.FirstOrDefault(record => record.typeName == TypeRecord.MakeSavableTypeName(type));
		}

		TypeRecord GetTypeRecord(int id)
		{
			return _typeRecordsCachedById[id];
		}
	}
}
