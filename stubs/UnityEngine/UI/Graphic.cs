// Stand-in for Unity UI (UnityEngine.UI.Graphic), written from this game's calls: holds its colour and builds no mesh.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        /// <summary>
        /// A UI object is placed by a RectTransform; a plain Transform is replaced by one when first asked.
        /// </summary>
        public RectTransform rectTransform => transform as RectTransform ?? gameObject.AddComponent<RectTransform>();

        /// <summary>
        /// Nothing is drawn, so nothing calls this; a subclass may still override it.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}
