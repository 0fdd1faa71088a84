/*
 * Holds a color and two UI Outline references; runs in edit mode as well.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteAlways]
public class QuickOutline : MonoBehaviour {
    public Color     color   = Color.black;
    public Outline   outline1;
    public Outline   outline2;

    private void Update() {
    }
}
