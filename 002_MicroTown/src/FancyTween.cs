/*
 * Abstract MonoBehaviour base with no members; FancySway derives from it.
 */
using UnityEngine;

public abstract class FancyTween : MonoBehaviour {
  
}
