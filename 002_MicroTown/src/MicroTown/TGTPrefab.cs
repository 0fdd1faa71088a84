/*
 * Gives this object and its first child private copies of the assigned material, so TerrainColor
 * and ClimateColor tint one instance without changing the shared asset. Awake must run before
 * either setter, which otherwise writes to a null material. OnDestroy frees both copies with
 * DestroyImmediate, which also works in edit mode, where ExecuteInEditMode runs these callbacks.
 */
using UnityEngine;

namespace MicroTown
{
    [ExecuteInEditMode]
    public class TGTPrefab : MonoBehaviour
    {
        public Material material;

        private Material _terrainMaterial;
        private Material _climateMaterial;

        public Color TerrainColor
        {
            set => _terrainMaterial.color = value;
        }

        public Color ClimateColor
        {
            set => _climateMaterial.color = value;
        }

        private void Awake()
        {
            _terrainMaterial = new Material(material);
            GetComponent<MeshRenderer>().sharedMaterial = _terrainMaterial;

            _climateMaterial = new Material(material);
            transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial = _climateMaterial;
        }

        private void OnDestroy()
        {
            DestroyImmediate(_terrainMaterial);
            _terrainMaterial = null;

            DestroyImmediate(_climateMaterial);
            _climateMaterial = null;
        }
    }
}
