/*
 * Holds per-type save metadata: the Type, its savable name, an id and the callback methods marked
 * with saver attributes, gathered from the type and its Saveable base types. Build must run before
 * Save, Load or the lookup methods, because those delegate to the MemberRecords it creates. Save
 * and Load run OnSaving or OnLoading before the members are processed. Save then runs OnSaved
 * after them, while Load hands OnLoaded callbacks to DelayedCallbacks with their priority instead
 * of invoking them. Each callback gets either no arguments or the TypeRecords version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QuickSaver
{
	internal class TypeRecord
	{
		public readonly Type type;

		public readonly string typeName;
		public readonly List<string> previousMemberNames;

		/// <summary>
		/// Stays -1 until an id is assigned.
		/// </summary>
		public int id = -1;


		/// <summary>
		/// Each list stays null when no type in the chain declares that callback, and it holds at
		/// most one method per type level, derived level first.
		/// </summary>
		List<MethodInfo> _onSavingCallbacks;
		List<MethodInfo> _onSavedCallbacks;
		List<MethodInfo> _onLoadingCallbacks;
		List<(MethodInfo method, int priority)> _onLoadedCallbacks;

		MemberRecords _memberRecords;
		TypeRecords _typeRecords;



		public TypeRecord(Type type, List<string> previousMemberNames)
		{
			this.type = type;
			this.previousMemberNames = previousMemberNames;

			typeName = MakeSavableTypeName(type);

			GetAllCallbacks(type);
		}



		void GetAllCallbacks(Type baseType)
		{
			// Walks from the type up through its base types while each one carries Saveable. For
			// class B : A, with both declaring OnSaving, the list becomes [B's method, A's
			// method].
			Type nextType = baseType;
			do
			{
				GetTypeCallbacks(nextType,
					out MethodInfo onSavingCallback,
					out MethodInfo onSavedCallback,
					out MethodInfo onLoadingCallback,
					out MethodInfo onLoadedCallback,
					out int onLoadedPriority);

				if (onSavingCallback != null)
				{
					if(_onSavingCallbacks == null)
						_onSavingCallbacks = new List<MethodInfo>();

					_onSavingCallbacks.Add(onSavingCallback);
				}

				if (onSavedCallback != null)
				{
					if (_onSavedCallbacks == null)
						_onSavedCallbacks = new List<MethodInfo>();

					_onSavedCallbacks.Add(onSavedCallback);
				}

				if (onLoadingCallback != null)
				{
					if (_onLoadingCallbacks == null)
						_onLoadingCallbacks = new List<MethodInfo>();

					_onLoadingCallbacks.Add(onLoadingCallback);
				}

				if (onLoadedCallback != null)
				{
					if (_onLoadedCallbacks == null)
						_onLoadedCallbacks = new List<(MethodInfo method, int priority)>();

					_onLoadedCallbacks.Add((onLoadedCallback, onLoadedPriority));
				}

				nextType = nextType.BaseType;
			}
			while (nextType.GetCustomAttribute<Saveable>() != null && nextType != null);
		}

		void GetTypeCallbacks(Type currentType, out MethodInfo onSavingCallback, out MethodInfo onSavedCallback, out MethodInfo onLoadingCallback, out MethodInfo onLoadedCallback, out int onLoadedPriority)
		{
			onSavingCallback = null;
			onSavedCallback = null;
			onLoadingCallback = null;

			onLoadedCallback = null;
			onLoadedPriority = 0;

			foreach (var member in currentType.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			{
				// Skips inherited methods, so each level contributes only the methods it declares
				// and a base callback is not collected again at every derived level.
				if (member.DeclaringType != currentType)
					continue;

				var attributes = member.GetCustomAttributes<SaverAttribute>();
				if (attributes.Any() == false)
					continue;

				// Callbacks must return void and take either no parameters or one plain int, which
				// receives the TypeRecords version when invoked.
				if(member.ReturnType != typeof(void))
				{
					throw new SaverCallbackMethodCannotHaveReturnTypeException(currentType, member);
				}

				var parameters = member.GetParameters();
				if(parameters.Length > 1)
				{
					throw new SaverCallbackMethodInvalidParametersException(currentType, member);
				}
				else if(parameters.Length == 1)
				{
					if (parameters[0].ParameterType != typeof(int) || parameters[0].IsOut || parameters[0].HasDefaultValue)
						throw new SaverCallbackMethodInvalidParametersException(currentType, member);
				}

				// One method may carry several different attributes and fill several slots. The
				// same attribute on two methods of one type throws.
				foreach (var attribute in attributes)
				{
					switch (attribute)
					{
						case OnSaving _:
						{
							if(onSavingCallback != null)
								throw new SaverSameCallbackCannotBePlacedOnMultipleMethodsException(currentType, attribute);

							onSavingCallback = member;
							break;
						}
						case OnSaved _:
						{
							if (onSavedCallback != null)
								throw new SaverSameCallbackCannotBePlacedOnMultipleMethodsException(currentType, attribute);

							onSavedCallback = member;
							break;
						}
						case OnLoading _:
						{
							if (onLoadingCallback != null)
								throw new SaverSameCallbackCannotBePlacedOnMultipleMethodsException(currentType, attribute);

							onLoadingCallback = member;
							break;
						}
						case OnLoaded loaded:
						{
							if (onLoadedCallback != null)
							{
								throw new SaverSameCallbackCannotBePlacedOnMultipleMethodsException(currentType, attribute);
							}

							onLoadedCallback = member;
							onLoadedPriority = loaded.priority;

							break;
						}
					}
				}
			}
		}



		/// <summary>
		/// MemberRecords needs the whole TypeRecords collection, so it is built here rather than in
		/// the constructor.
		/// </summary>
		public void Build(TypeRecords typeRecords)
		{
			_typeRecords = typeRecords;
			_memberRecords = new MemberRecords(type, typeRecords);
		}

		public System.Collections.IEnumerator Save(object instance, SaveReferences saveReferences, SaveEvents saveEvents, SaveWriter saveWriter, SaveInfo saveInfo)
		{
			if(_onSavingCallbacks != null)
				foreach (var callback in _onSavingCallbacks.AsEnumerable().Reverse())
					callback.Invoke(instance, callback.GetParameters().Length == 0 ? new object[0] : new object[] { _typeRecords.version });

			var enumerator = _memberRecords.Save(instance, saveReferences, saveEvents, saveWriter, saveInfo);
			while (enumerator.MoveNext())
				yield return null;

			// Counted only after every member of this instance has been written.
			saveInfo.UserClassesSaved++;

			if (_onSavedCallbacks != null)
				foreach (var callback in _onSavedCallbacks.AsEnumerable().Reverse())
					callback.Invoke(instance, callback.GetParameters().Length == 0 ? new object[0] : new object[] { _typeRecords.version });
		}

		public void GenerateMemberIDs()
		{
			_memberRecords.GenerateIDs();
		}

		public System.Collections.IEnumerator SaveMemberLookup(SaveWriter saveWriter)
		{
			return _memberRecords.SaveLookup(saveWriter);
		}

		public object Create()
		{
			// Passing true allows a non-public parameterless constructor to be used.
			return Activator.CreateInstance(type, true);
		}

		public System.Collections.IEnumerator Load(object instance, LoadReferences loadReferences, SaveReader saveReader,
			ExternalReferences externalReferences, DelayedCallbacks callbacks)
		{
			if(_onLoadingCallbacks != null)
				foreach (var callback in _onLoadingCallbacks.AsEnumerable().Reverse())
					callback.Invoke(instance, callback.GetParameters().Length == 0 ? new object[0] : new object[] { _typeRecords.version });

			var enumerator = _memberRecords.Load(instance, loadReferences, saveReader, externalReferences, callbacks);
			while (enumerator.MoveNext())
				yield return null;

			if (_onLoadedCallbacks != null)
				foreach (var callback in _onLoadedCallbacks.AsEnumerable().Reverse())
					callbacks.AddOnLoaded(callback.method, instance, callback.priority);
		}

		public System.Collections.IEnumerator LoadMemberLookup(SaveReader saveReader)
		{
			return _memberRecords.LoadLookup(saveReader);
		}

		public static string MakeSavableTypeName(Type type)
		{
			string name = type.Name;

			// Nested generics recurse. List<List<int>> becomes "List<List<Int32>>", and a
			// non-generic type keeps its plain Name.
			int k = name.IndexOf('`');
			if (k != -1)
			{
				name = name.Substring(0, k);
				name += $@"<{MakeSavableTypeName(type.GenericTypeArguments[0])}>";
			}

			return name;
		}

		/// <summary>
		/// Resolves a saved member id through the MemberRecords that Build created.
		/// </summary>
		public MemberRecord GetMemberRecord(int memberId)
		{
			return _memberRecords.GetRecord(memberId);
		}
	}
}
