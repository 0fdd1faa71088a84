/*
 * Keeps the list of unlocked techs for one World. The constructor unlocks every definition flagged
 * unlockedFromStart, in definition order. Later unlocks go through UnlockTech, which appends to
 * the list and raises TechValuesChanged and then TechDisplayChanged. IsTechUnlockable and
 * IsTechUnlocked answer queries against that list.
 */
using System;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using QuickSaver;

namespace MicroTown
{
	[Saveable]
	public class TechManager
	{
		/// <summary>
		/// Wraps a definition so the list entry can be saved, with the definition itself marked
		/// SaveExternal.
		/// </summary>
		[Saveable]
		private class UnlockedTech
		{
			[SaveExternal]
			public TechDefinition definition;

			public UnlockedTech(TechDefinition definition)
			{
				this.definition = definition;
			}
			
			[LoadConstructor]
			private UnlockedTech()
			{
			}
		}
		
		[Save]
		private World _owner;

		[Save]
		private List<UnlockedTech> _unlockedTechs;
		
		public event Action TechDisplayChanged;

		[Save]
		public event Action TechValuesChanged;

		public TechManager(World owner)
		{
			_owner = owner;
			_unlockedTechs = new List<UnlockedTech>();
			foreach (var def in DefinitionManager.Instance.techDefinitions.definitions)
			{
				if (def.unlockedFromStart)
				{
					// No handler can be attached before the constructor returns, so these unlocks
					// raise their events with no subscribers.
					UnlockTech(def);
				}
			}
		}
		
		[LoadConstructor]
		private TechManager()
		{
		}

		/// <summary>
		/// Does not check for duplicates, so unlocking the same tech twice adds two entries and
		/// raises both events twice. IsTechUnlocked still returns true either way.
		/// </summary>
		public void UnlockTech([NotNull] TechDefinition definition)
		{
			_unlockedTechs.Add(new UnlockedTech(definition));

			TechValuesChanged?.Invoke();
			TechDisplayChanged?.Invoke();
		}

		/// <summary>
		/// True when every prerequisite is unlocked, and also true for an empty prerequisite list.
		/// It does not check whether the tech itself is already unlocked.
		/// </summary>
		public bool IsTechUnlockable([NotNull] TechDefinition definition)
		{
			return definition.prerequisiteTechs.All(IsTechUnlocked);
		}

		/// <summary>
		/// Does a linear scan comparing definitions with ==, and returns false if the list is
		/// empty.
		/// </summary>
		public bool IsTechUnlocked(TechDefinition definition)
		{
			for (int i = 0; i < _unlockedTechs.Count; i++)
			{
				if (_unlockedTechs[i].definition == definition)
				{
					return true;
				}
			}
			
			return false;
		}
	}
}
