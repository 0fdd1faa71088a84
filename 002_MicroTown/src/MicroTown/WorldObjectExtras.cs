/*
 * Keeps at most one pooled extra object parented under a container. Show swaps the current extra
 * for a new one from the PoolManager, or just removes it for Designation.None; Recycle and Clear
 * both return it to the pool.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace MicroTown
{
    public class WorldObjectExtras
    {
        [NotNull]
        private readonly Transform _container;

        [CanBeNull]
        private ExtraWorldObject _extra;

        public WorldObjectExtras([NotNull]Transform container)
        {
            _container = container;
        }

        public void Recycle()
        {
            Remove();
        }

        public void Show(ExtraWorldObject.Designation extra)
        {
            if(extra == ExtraWorldObject.Designation.None)
            {
                Remove();
                return;
            }

            if (_extra != null)
            {
                Remove();
            }

            Add(extra);
        }

        public void Clear()
        {
            Remove();
        }

        private void Add(ExtraWorldObject.Designation extra)
        {
            _extra = PoolManager.Instance.GetExtraWorldObject(extra);
            // Parented without keeping its world position, then zeroed, so it sits exactly at the
            // container's origin.
            _extra.transform.SetParent(_container, false);
            _extra.transform.localPosition = new Vector3(0f, 0f, 0f);
        }

        private void Remove()
        {
            if (_extra != null)
            {
                PoolManager.Instance.ReturnExtraWorldObject(_extra);
                _extra = null;
            }
        }
    }
}
