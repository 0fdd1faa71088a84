/*
 * A UI Graphic that clears its mesh, so it draws no geometry.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmptyGraphic : Graphic {
    protected override void OnPopulateMesh(VertexHelper vh) {
        vh.Clear();
    }
}
