/*
 * Groups registered QuickSizers by how deep their transforms sit in the hierarchy, and on each
 * LateUpdate calls Resize on them, deepest group first. Deeper sizers therefore finish before
 * shallower ones, so a sizer that measures its children reads their new sizes in the same frame.
 * Awake sets the static Instance, which sizers use to register from Start and to leave from
 * OnDestroy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace QuickSizing
{
    public class QuickSizeManager : MonoBehaviour
    {
        // Statics
        public static QuickSizeManager Instance { get; private set; }
        
        // Core
        SortedDictionary<int, List<QuickSizer>> _sizers;
        /// <summary>
        /// Set on application quit so that sizers destroyed during shutdown skip the list search in
        /// Unregister.
        /// </summary>
        bool _quitting;
        
        // Loops
        void Awake()
        {
            Instance = this;
            _sizers = new SortedDictionary<int, List<QuickSizer>>();
        }
        
        void LateUpdate()
        {
            Resize();
        }

        void OnApplicationQuit()
        {
            _quitting = true;
        }
        
        void Resize()
        {
            // Reverse walks the sorted keys from the largest depth to the smallest. Within one
            // depth, sizers run in registration order, and any sizer whose object is inactive in
            // the hierarchy is skipped.
            foreach (KeyValuePair<int,List<QuickSizer>> depthEntry in _sizers.Reverse())
            {
                foreach (QuickSizer sizer in depthEntry.Value)
                {
                    if (sizer.gameObject.activeInHierarchy)
                    {
                        sizer.Resize();
                    }
                }
            }
        }
        
        // Registration
        public void Register(QuickSizer sizer)
        {
            // Depth is read at registration; if the object is reparented later, the sizer
            // stays listed under the old depth until it is unregistered.
            int depth = GetDepth(sizer);
            if (_sizers.ContainsKey(depth))
            {
                _sizers[depth].Add(sizer);
            }
            else
            {
                _sizers.Add(depth, new List<QuickSizer>() {sizer});
            }
        }
        
        public void Unregister(QuickSizer sizer)
        {
            if (_quitting) return;
            
            foreach (List<QuickSizer> list in _sizers.Values)
            {
                // Stops at the first list from which the sizer is removed, and removes only one
                // entry there.
                if (list.Remove(sizer)) break;
            }
        }
        
        // Utils
        int GetDepth(QuickSizer sizer)
        {
            // Counts ancestors: a root object has depth 0, and in Canvas/Panel/Label the Label has
            // depth 2.
            int depth = 0;
            Transform transform = sizer.transform;
            if (transform.parent == null) return depth;
            while (transform.parent != null)
            {
                depth++;
                transform = transform.parent;
            }
            return depth;
        }
    }
}
