using System;
using System.Collections;
using System.Collections.Generic;

namespace QuickSaver
{
	/// <summary>
	/// Class for saving objects.
	/// This class is generic and only works with the type given.
	/// </summary>
	/// <typeparam name="T">The type this class will be capable of saving and loading.</typeparam>
	public class Saver<T> where T : class
	{
		/// <summary>
		/// The revision number that will be used to make sure this QuickSaver version can load what it saves.
		/// </summary>
		public const int revision = 3;
		/// <summary>
		/// The version of the saver, given on creation.
		/// </summary>
		public readonly int version;

		readonly TypeRecords _typeRecords;

		/// <summary>
		/// Additional information about the structure of the saved class, given to the saver.
		/// </summary>
		public StructureInfo StructureInfo { get; }

		/// <summary>
		/// Information about how much was saved on the last save.
		/// This is null if the save process failed.
		/// </summary>
		public SaveInfo LastSaveInfo { get; private set; } = null;
		/// <summary>
		/// Information about how much was loaded on the last load.
		/// This is null if the load process failed.
		/// </summary>
		public LoadInfo LastLoadInfo { get; private set; } = null;


		/// <summary>
		/// Creates a saver capable of saving and loading the given class T.
		/// This version of the constructor is given classes using formats and
		/// versions prior to revision 2.
		/// </summary>
		/// <param name="version">The version number of this saver.</param>
		public Saver(int version) : this(null, version)
		{

		}

		/// <summary>
		/// Creates a saver capable of saving and loading the given class T.
		/// </summary>
		/// <param name="scope">The scope prefix given to all types serialized.</param>
		/// <param name="version">The version number of this saver.</param>
		public Saver(string scope = null, int version = 1)
		{
			// Null means no scope, but an empty string is rejected so a scope is either absent or
			// meaningful.
			if (scope == "")
				throw new SaverScopeValueCannotBeEmptyException();

			if (version < 1)
				throw new SaverVersionNumberMustBePositiveException();

			this.version = version;
			StructureInfo = new StructureInfo();
			_typeRecords = new TypeRecords(typeof(T), scope, StructureInfo);
		}



		/// <summary>
		/// Saves the entire structure instance contains.
		/// </summary>
		/// <param name="instance">The object to save.</param>
		/// <param name="saveWriter">The writer to use for the saving.</param>
		public void SaveAll(T instance, SaveWriter saveWriter)
		{
			if (saveWriter == null)
				throw new ArgumentNullException(nameof(saveWriter));

			// Runs the stepped save to completion; exceptions surface from MoveNext.
			var enumerator = SaveGradual(instance, saveWriter);
			do { } while (enumerator.MoveNext());
		}

		/// <summary>
		/// Saves the entire structure instance contains, but not all fully, delaying whenever necessary
		/// to prevent slowdowns.
		/// </summary>
		/// <param name="instance">The object to save.</param>
		/// <param name="saveWriter">The writer to use for the saving.</param>
		/// <returns>An enumerator that can be manually iterated to perform a stepped saving process.</returns>
		public IEnumerator SaveGradual(T instance, SaveWriter saveWriter)
		{
			// These checks run only on the first MoveNext, since this is an iterator method.
			if (instance == null)
				throw new System.ArgumentNullException();

			if (saveWriter == null)
				throw new System.ArgumentNullException();

			// Clearing LastLoadInfo means at most one of the two info objects is non-null after an
			// operation starts.
			LastSaveInfo = new SaveInfo();
			LastLoadInfo = null;

			_typeRecords.version = version;
			saveWriter.StartWriting();
			yield return null;

			// Header order is revision then version; LoadGradual reads them back in the same
			// order.
			saveWriter.WriteIntValue(Saver<T>.revision);
			saveWriter.WriteIntValue(version);
			yield return null;

			// IDs must be generated before the lookup is written, since the lookup records them.
			_typeRecords.GenerateIDs();
			var lookupEnumerator = _typeRecords.SaveLookup(saveWriter);
			while (lookupEnumerator.MoveNext())
			{
				LastSaveInfo.Iterations++;
				yield return null;
			}

			var saveReferences = new SaveReferences();
			// The root is always added first into an empty table, so its index is 0.
			int indexForT = saveReferences.AddReference(instance);
			saveWriter.WriteIntValue(indexForT);
			yield return null;

			var saveEvents = new SaveEvents();
			var recordEnumerator = _typeRecords.Save(instance, saveReferences, saveEvents, saveWriter, LastSaveInfo);
			while (recordEnumerator.MoveNext())
			{
				LastSaveInfo.Iterations++;
				yield return null;
			}

			// Events are written last so every subscriber target already has an index.
			var eventEnumerator = saveEvents.Save(saveReferences, saveWriter, LastSaveInfo);
			while (eventEnumerator.MoveNext())
			{
				LastSaveInfo.Iterations++;
				yield return null;
			}

			saveWriter.FinishWriting();
			// Two trailing yields keep the step count after FinishWriting fixed.
			yield return null;
			yield return null;
		}



		/// <summary>
		/// Loads the entire structure saved by the object on the given save reader.
		/// The save reader must be reading data saved by a Saver of the same type as the one
		/// loading, or an exception will be thrown.
		/// </summary>
		/// <param name="saveReader">The reader to use for the loading.</param>
		/// <param name="externalReferences">All external references that will be used when loading.</param>
		/// <returns>A class of type T constructed by the one who was previously saved.</returns>
		public T LoadAll(SaveReader saveReader, params IEnumerable[] externalReferences)
		{
			if (saveReader == null)
				throw new ArgumentNullException(nameof(saveReader));

			// Passes the explicit false flags so the overload with params arrays is chosen rather
			// than this one again.
			return LoadAll(saveReader, false, false, externalReferences);
		}

		/// <summary>
		/// Loads the entire structure saved by the object on the given save reader.
		/// The save reader must be reading data saved by a Saver of the same type as the one
		/// loading, or an exception will be thrown.
		/// </summary>
		/// <param name="saveReader">The reader to use for the loading.</param>
		/// <param name="ignoreHigherRevision">If the saver revision number is lower than the one that saved the file
		/// set this to true to attempt to ignore inconsistencies.</param>
		/// <param name="ignoreHigherVersion">If the saver version number is lower than the one that saved the file
		/// set this to true to attempt to ignore inconsistencies.</param>
		/// <param name="externalReferences">All external references that will be used when loading.</param>
		/// <returns>A class of type T constructed by the one who was previously saved.</returns>
		public T LoadAll(SaveReader saveReader, bool ignoreHigherRevision = false, bool ignoreHigherVersion = false, params IEnumerable[] externalReferences)
		{
			if (saveReader == null)
				throw new ArgumentNullException(nameof(saveReader));

			var enumerator = LoadGradual(saveReader, ignoreHigherRevision, ignoreHigherVersion, externalReferences);

			// Every step yields null except the last, so the final Current is the loaded root or
			// null if loading stopped early.
			T result = null;
			while (enumerator.MoveNext())
			{
				result = enumerator.Current;
			}
			return result;
		}

		/// <summary>
		/// Loads the entire structure saved by the object on the given save reader, but not all fully,
		/// delaying whenever necessary to prevent slowdown.
		/// The save reader must be reading data saved by a Saver of the same type as the one loading,
		/// or an exception will be thrown.
		/// </summary>
		/// <param name="saveReader">The reader to use for the loading.</param>
		/// <param name="externalReferences">All external references that will be used when loading.</param>
		/// <returns>An enumerator that can be manually iterated to perform the stepped loading process.</returns>
		public IEnumerator<T> LoadGradual(SaveReader saveReader, params IEnumerable[] externalReferences)
		{
			if (saveReader == null)
				throw new ArgumentNullException(nameof(saveReader));

			return LoadGradual(saveReader, false, false, externalReferences);
		}

		/// <summary>
		/// Loads the entire structure saved by the object on the given save reader, but not all fully,
		/// delaying whenever necessary to prevent slowdown.
		/// The save reader must be reading data saved by a Saver of the same type as the one loading,
		/// or an exception will be thrown.
		/// </summary>
		/// <param name="saveReader">The reader to use for the loading.</param> 
		/// <param name="ignoreHigherRevision">If the saver revision number is lower than the one that saved the file
		/// set this to true to attempt to ignore inconsistencies.</param>
		/// <param name="ignoreHigherVersion">If the saver version number is lower than the one that saved the file
		/// set this to true to attempt to ignore inconsistencies.</param>
		/// <param name="externalReferences">All external references that will be used when loading.</param>
		/// <returns>An enumerator that can be manually iterated to perform the stepped loading process.</returns>
		public IEnumerator<T> LoadGradual(SaveReader saveReader, bool ignoreHigherRevision = false, bool ignoreHigherVersion = false, params IEnumerable[] externalReferences)
		{
			if (saveReader == null)
				throw new ArgumentNullException(nameof(saveReader));

			// These assignments happen on the first MoveNext, not when LoadGradual is called.
			LastLoadInfo = new LoadInfo();
			LastSaveInfo = null;

			saveReader.StartReading();

			T result = default;
			yield return result;

			int fileRevision = saveReader.ReadIntValue();
			// A file from a newer revision or version ends the load silently with a null result
			// instead of throwing, unless the matching ignore flag is set.
			if (ignoreHigherRevision == false && fileRevision > Saver<T>.revision)
				yield break;

			int thisVersion = saveReader.ReadIntValue();
			if (ignoreHigherVersion == false && thisVersion > version)
				yield break;
			_typeRecords.version = thisVersion;

			result = default;
			yield return result;

			var lookupEnumerator = _typeRecords.LoadLookup(saveReader);
			while (lookupEnumerator.MoveNext())
			{
				LastLoadInfo.Iterations++;
				result = default;
				yield return result;
			}

			// The root is created before member loading so references back to it resolve to this
			// same object.
			int indexForT = saveReader.ReadIntValue();
			object instance = _typeRecords.Create(saveReader);
			var loadReferences = new LoadReferences();
			loadReferences.AddReference(indexForT, instance);

			result = default;
			yield return result;

			var externalReferenceCollections = new ExternalReferences(externalReferences);
			var delayedCallbacks = new DelayedCallbacks();
			var loadEnumerator = _typeRecords.Load(instance, loadReferences, saveReader, externalReferenceCollections, delayedCallbacks);
			while (loadEnumerator.MoveNext())
			{
				LastLoadInfo.Iterations++;
				result = default;
				yield return result;
			}

			var eventLoads = new LoadEvents();
			// Subscriptions need every loaded object, so they are restored after the member pass.
			var eventEnumerator = eventLoads.Load(loadReferences, saveReader, _typeRecords, LastLoadInfo);
			while (eventEnumerator.MoveNext())
			{
				LastLoadInfo.Iterations++;

				result = default;
				yield return result;
			}

			// The reader is finished before OnLoaded callbacks run, so those callbacks see a fully
			// built graph but cannot read more data.
			saveReader.FinishReading();

			result = default;
			yield return result;


			// The file's version is passed so callbacks can convert data saved by older versions.
			var onLoadedEnumerator = delayedCallbacks.Send(thisVersion);
			while (onLoadedEnumerator.MoveNext())
			{
				LastLoadInfo.Iterations++;
				result = default;
				yield return result;
			}

			result = (T)instance;
			yield return result;
		}
	}
}
