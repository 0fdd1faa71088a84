using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace MicroTown
{
	/// <summary>
	/// Manages a pool of UI Elements.
	/// All elements have the same prefab.
	/// The Pool manages creation and destruction of any element.
	///
	/// This pool assumes that all children are of the same type, therefore all game objects are equal and can always
	/// be reused. (slight difference to normal pools)
	/// </summary>
	/// <typeparam name="T">Has to be a MonoBehaviour that implements IPooledElement</typeparam>
	public class ElementPool<T> : IEnumerable<T> where T : class, IPooledElement
	{
		private readonly MonoBehaviour _prefabBehaviour;
		private readonly Transform _parent;
		private readonly string _name;
		private readonly List<T> _activeList;
		private readonly List<T> _pooledList;
		private readonly bool _callUpdate;


		public ElementPool(T prefab, int prepoolCount, Transform parent = null, bool callUpdate = true)
		{
			// T is expected to be a MonoBehaviour; other types leave this null and the constructor
			// throws.
			this._prefabBehaviour = prefab as MonoBehaviour;
			this._parent = parent ?? this._prefabBehaviour!.transform.parent;
			this._callUpdate = callUpdate;
			this._pooledList = new List<T>();
			this._activeList = new List<T>();
			this._name = this._prefabBehaviour!.name;

			// The prefab is hidden only when it shares the pool's parent, so it does not show up
			// among the pooled elements.
			if (this._prefabBehaviour.transform.parent == this._parent)
			{
				// Hide the prefab of the pool.
				this._prefabBehaviour!.gameObject.SetActive(false);
			}
			for (int i = 0; i < prepoolCount; i++)
			{
				this.CreateObject();
			}
		}

		public int Count => this._activeList.Count;

		[NotNull]
		public T this[int i] => this._activeList[i];

		/// <summary>
		/// Gets an unused(pooled) object from the pool and puts it into the active list.
		/// </summary>
		[NotNull]
		public T GetObject()
		{
			// The pool only grows; when nothing is free, one element is created so that
			// ActivateObject cannot return null.
			if (this._pooledList.Count == 0)
			{
				this.CreateObject();
			}
			// ReSharper disable once AssignNullToNotNullAttribute
			return this.ActivateObject();
		}

		/// <summary>
		/// Same as GetObject() but simplified while calling it n times.
		/// </summary>
		[NotNull, ItemNotNull]
		public List<T> GetObjects(int count)
		{
			var objects = new List<T>(count);
			for (int i = 0; i < count; i++)
			{
				objects.Add(this.GetObject());
			}
			return objects;
		}

		/// <summary>
		/// Deactivates and puts the element back into the pooled
		/// </summary>
		public void RecycleObjects([NotNull] List<T> elements)
		{
			foreach (T element in elements)
			{
				this.RecycleObject(element);
			}
		}
		
		/// <summary>
		/// Deactivates and puts the element back into the pooled
		/// </summary>
		public void RecycleObject([NotNull] T element)
		{
			// Remove is a no-op for elements not in the active list, but such an element is still
			// added to the pooled list, so recycling twice would hand it out twice.
			this._activeList.Remove(element);
			((element as MonoBehaviour)!).gameObject.SetActive(false);
			element.Recycled();
			this._pooledList.Add(element);
		}

		/// <summary>
		/// Deactivates all active elements.
		/// </summary>
		public void Clear()
		{
			while (this._activeList.Count > 0)
			{
				// Recycling from the end avoids shifting the rest of the list on each removal.
				this.RecycleObject(this._activeList[this._activeList.Count-1]);
			}
		}

		/// <summary>
		/// This method calls ManagedUpdate(float deltaTime) on all active elements if this pool is instructed to manage the update cycle.
		/// In case the method returns true, the element is recycled.
		/// </summary>
		/// <param name="deltaTime"></param>
		public void ManagedUpdate(float deltaTime)
		{
			if(!this._callUpdate) return;
			for (int i = 0; i < this._activeList.Count; i++)
			{
				if (this._activeList[i].ManagedUpdate(deltaTime))
				{
					this.RecycleObject(this._activeList[i]);
					// Recycling removes index i and shifts later elements down, so i is stepped
					// back to avoid skipping one.
					i--;
				}
			}
		}

		/// <summary>
		/// Set the first Object found in the pool to active
		/// Then return this game object.
		/// </summary>
		/// <returns>first free element, else null</returns>
		[CanBeNull]
		private T ActivateObject()
		{
			if (this._pooledList.Count == 0) return null;
			// Takes from the end, so the most recently recycled element is reused first.
			var bestCandidate = this._pooledList[this._pooledList.Count - 1];
			this._pooledList.RemoveAt(this._pooledList.Count - 1);
			(bestCandidate as MonoBehaviour)!.gameObject.SetActive(true);
			this._activeList.Add(bestCandidate);
			bestCandidate.Activated();
			return bestCandidate;
		}

		/// <summary>
		/// Creates a new game object based on prefab and sets the correct parent.
		/// You should not use this method yourself (It is called within the constructor and if the pool has to extend)
		/// </summary>
		[NotNull]
		private T CreateObject()
		{
			var copy = UnityEngine.Object.Instantiate(this._prefabBehaviour);
			// worldPositionStays is false so the copy keeps the prefab's local layout under the
			// new parent.
			copy.transform.SetParent(this._parent, false);
			// New copies start inactive in the pooled list; Activated is called only when one is
			// handed out.
			copy!.gameObject.SetActive(false);
			var comp = copy as T;
			this._pooledList.Add(comp);
			comp.Created();
			return comp;
		}

		/// <summary>
		/// Access all active elements in the pool.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			// ReSharper disable once NotDisposedResourceIsReturned
			return this._activeList.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		[CanBeNull]
		public T FindObject([NotNull] Predicate<T> predicate)
		{
			foreach (T element in this._activeList)
			{
				if (predicate.Invoke(element))
				{
					return element;
				}
			}
			return default;
		}
	}
}
