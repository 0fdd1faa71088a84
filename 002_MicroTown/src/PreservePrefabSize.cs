/*
 * MonoBehaviour with no members, marked to run in edit mode as well.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteAlways]
public class PreservePrefabSize : MonoBehaviour {
}
