/*
 * A single tip text tagged with a purpose, and Gameplay is the only purpose other than None.
 */
using OdinExtraAttributes;
using UnityEngine;

namespace MicroTown
{
    [CreateAssetMenu(menuName = "Own/TipDefinition")]
    public class TipDefinition : EntityDefinition
    {
        public enum Purpose
        {
            None = 0,
            Gameplay = 1,
        }

        [ValidateNotDefault]
        public Purpose purpose;
        
        [TextArea]
        [ValidateNotEmpty]
        public string text;
    }
}
