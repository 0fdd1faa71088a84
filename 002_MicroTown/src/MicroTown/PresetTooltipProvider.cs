/*
 * Tooltip whose caption and description are set in the inspector; the caption is returned as
 * stored, while the description is run through CodexManager formatting on every read.
 */
using OdinExtraAttributes;
using UnityEngine;
using UnityEngine.Serialization;

namespace MicroTown
{
    public class PresetTooltipProvider : TooltipProvider
    {
        [ValidateNotEmpty] public string caption;

        /// <summary>
        /// Lets values serialized under the old field name text load into this field.
        /// </summary>
        [FormerlySerializedAs("text")]
        [ValidateNotEmpty, TextArea(3, 10), ValidateCodexText] public string description;

        public override string Caption => caption;
        public override string Description => CodexManager.Instance.GetFormattedText(description);
    }
}
