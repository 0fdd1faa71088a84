using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QuickSaver
{
    /// <summary>
    /// The saved members of one type, its saveable base classes included. Ids are generated for a
    /// save or read from the lookup of a loaded file, and data is matched to members by name.
    /// </summary>
    internal class MemberRecords
    {
        private readonly Type _type;
        private readonly List<MemberRecord> _records = new List<MemberRecord>();
        private Dictionary<int, MemberRecord> _recordsById = new Dictionary<int, MemberRecord>();
        /// <summary>
        /// The members in the order the loaded file holds their data.
        /// </summary>
        private List<MemberRecord> _loadedRecords = new List<MemberRecord>();

        /// <summary>
        /// Walks the type and its bases while they are saveable (an unmarked class in between
        /// inherits Saveable), taking the members each declares with [Save] or [SaveExternal].
        /// </summary>
        public MemberRecords(Type type, TypeRecords typeRecords)
        {
            _type = type;

            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic |
                BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

            // The type that saves each member name: a base type may not save that name again.
            var savedBy = new Dictionary<string, Type>();

            for (var currentType = type; currentType != null && currentType.GetCustomAttribute<Saveable>() != null; currentType = currentType.BaseType)
            {
                var members = currentType.GetFields(flags).Cast<MemberInfo>()
                    .Concat(currentType.GetProperties(flags))
                    .Concat(currentType.GetEvents(flags));

                foreach (var member in members)
                {
                    var attributes = member.GetCustomAttributes(typeof(SaverAttribute), false).Cast<SaverAttribute>().ToArray();
                    if (attributes.Length == 0) continue;

                    // SavedBeforeAs goes along with the one attribute that says how the member is
                    // saved.
                    var saveAttributes = attributes.Where(a => !(a is SavedBeforeAs)).ToArray();
                    if (saveAttributes.Length > 1)
                        throw new SaveableMemberMustNotHaveMultipleSaveAttributesException(member, currentType);

                    var saveExternal = saveAttributes.OfType<SaveExternal>().FirstOrDefault();
                    if (saveExternal == null && !saveAttributes.OfType<Save>().Any())
                    {
                        if (saveAttributes.Length != attributes.Length)
                            throw new NonSaveableMemberMustNotHaveOtherSaveAttributesException(member, currentType);
                        continue;
                    }

                    switch (member)
                    {
                        case FieldInfo field:
                            if (field.IsLiteral) throw new SaverCannotSaveConstFieldException(currentType, field);
                            if (field.IsStatic) throw new SaverCannotSaveStaticFieldException(currentType, field);
                            if (field.IsInitOnly) throw new SaverCannotSaveReadonlyFieldException(currentType, field);
                            break;
                        case PropertyInfo property:
                            var getter = property.GetGetMethod(true);
                            var setter = property.GetSetMethod(true);
                            if ((getter ?? setter).IsStatic) throw new SaverCannotSaveStaticPropertyException(currentType, property);
                            if (getter == null) throw new SaverCannotSaveUnreadablePropertyException(currentType, property);
                            if (setter == null) throw new SaverCannotSaveUnwritablePropertyException(currentType, property);
                            break;
                        case EventInfo eventInfo:
                            if (currentType.GetField(eventInfo.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) == null)
                                throw new SaverEventIsMissingBackingFieldException(currentType, eventInfo);
                            break;
                    }

                    if (savedBy.TryGetValue(member.Name, out var derivedType))
                        throw new SaverCannotSaveMemberAlreadyDeclaredInBaseException(derivedType, member, currentType);
                    savedBy.Add(member.Name, currentType);

                    _records.Add(MemberRecord.Create(member, typeRecords, saveExternal));
                }
            }
        }

        /// <summary>
        /// Ids are list positions, as for the type records.
        /// </summary>
        public void GenerateIDs()
        {
            _recordsById = new Dictionary<int, MemberRecord>(_records.Count);

            for (int i = 0; i < _records.Count; ++i)
            {
                _records[i].id = i;
                _recordsById.Add(i, _records[i]);
            }
        }

        /// <summary>
        /// Writes the count, then each member's name and id. LoadLookup reads them in the same
        /// order.
        /// </summary>
        public IEnumerator SaveLookup(SaveWriter saveWriter)
        {
            saveWriter.WriteIntValue(_records.Count);
            yield return null;

            foreach (var record in _records)
            {
                saveWriter.WriteStringValue(record.memberName);
                saveWriter.WriteIntValue(record.id);
                yield return null;
            }
        }

        /// <summary>
        /// Matches each saved name to a member by its current or a previous name. A saved member
        /// that is gone throws, so its data is not dropped silently.
        /// </summary>
        public IEnumerator LoadLookup(SaveReader saveReader)
        {
            foreach (var record in _records)
            {
                record.id = -1;
            }

            var count = saveReader.ReadIntValue();

            _recordsById = new Dictionary<int, MemberRecord>(count);
            _loadedRecords = new List<MemberRecord>(count);

            yield return null;

            for (var i = 0; i < count; i++)
            {
                var memberName = saveReader.ReadStringValue();
                var memberId = saveReader.ReadIntValue();

                var record = _records.FirstOrDefault(r => r.memberName == memberName) ??
                    _records.FirstOrDefault(r => r.previousMemberNames != null && r.previousMemberNames.Contains(memberName));
                if (record == null)
                    throw new SaverCannotFindPreviouslySavedMemberException(_type, memberName);

                record.id = memberId;
                _recordsById.Add(memberId, record);
                _loadedRecords.Add(record);

                yield return null;
            }
        }

        public MemberRecord GetRecord(int id)
        {
            if (_recordsById.TryGetValue(id, out var record))
            {
                return record;
            }

            return null;
        }

        /// <summary>
        /// Writes the direct members in id order. Events only have their subscribers collected,
        /// to be written once every saved object has an index.
        /// </summary>
        public IEnumerator Save(object instance, SaveReferences saveReferences, SaveEvents saveEvents, SaveWriter saveWriter, SaveInfo saveInfo)
        {
            foreach (var record in _records)
            {
                if (record.SaveMethod == MemberRecordSaveMethod.Event)
                {
                    saveEvents.AddCallback(instance, (EventMemberRecord)record, record.GetValue(instance));
                }
                else
                {
                    var enumerator = record.layoutRecord.Save(record.GetValue(instance), saveReferences, saveEvents, saveWriter, saveInfo);
                    while (enumerator.MoveNext()) yield return null;
                }

                saveInfo.MembersSaved++;
                yield return null;
            }
        }

        /// <summary>
        /// Reads the direct members in the order of the loaded file. Event subscribers are
        /// restored later by LoadEvents.
        /// </summary>
        public IEnumerator Load(object instance, LoadReferences loadReferences, SaveReader saveReader, ExternalReferences externalReferences, DelayedCallbacks callbacks)
        {
            foreach (var record in _loadedRecords)
            {
                if (record.SaveMethod == MemberRecordSaveMethod.Event) continue;

                // Only the last item yielded is the loaded value.
                object value = null;
                foreach (var result in record.layoutRecord.Load(loadReferences, saveReader, externalReferences, callbacks))
                {
                    value = result;
                    yield return null;
                }

                record.SetValue(instance, value);
            }
        }
    }
}
