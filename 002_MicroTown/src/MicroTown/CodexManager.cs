/*
 * Turns codex description strings written with bracketed tags into rich text with colours, inline
 * sprites and clickable links. Each public GetFormattedText overload passes one definition's
 * description, plus any building or road definition it has, to the private worker. The worker then
 * rewrites the text in a fixed order: item, building, unit, tech, road, prop, tile and shortcut
 * tags; then [V=...] values; then [C=...] concept sprites; then asterisks. GetTag finds the next
 * tag of one letter, and Embed splices its replacement into the string. The colours and sprites
 * come from the two inspector structs, and lookups go through DefinitionManager.Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using OdinExtraAttributes;
using Rewired;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace MicroTown
{
    /// <summary>
    /// A GameSystem whose only lifecycle work is publishing itself as the singleton; every other
    /// hook is empty.
    /// </summary>
    public class CodexManager : GameSystem
    {
        /// <summary>
        /// Set in Initialize, so formatting calls made before that see null here.
        /// </summary>
        public static CodexManager Instance { get; private set; }

        /// <summary>
        /// Colours read on every format call, so edits apply to the next formatted text.
        /// </summary>
        public TextFormattingOptions textFormattingOptions;

        /// <summary>
        /// Sprites whose names are written into &lt;sprite name="..."&gt; tags for the [C=...]
        /// tokens.
        /// </summary>
        public TextFormattingSprites textFormattingSprites;

        [Serializable]
        public struct TextFormattingOptions
        {
            /// <summary>
            /// ColorUtility.ToHtmlStringRGB writes each colour as RRGGBB, so the alpha channel
            /// never reaches the text.
            /// </summary>
            public Color itemTextColor;
            public Color buildingTextColor;
            /// <summary>
            /// Also used for [R=...] road names, which reuse buildingTextColor rather than a colour
            /// of their own.
            /// </summary>
            public Color propTextColor;
            public Color tileTextColor;
            public Color unitTextColor;
            public Color techTextColor;

            /// <summary>
            /// Colours the word that follows the sprite in the [C=...$] forms, such as "Happiness".
            /// </summary>
            public Color conceptTextColor;
            /// <summary>
            /// Colours the name inside [S=...] tags, which are shown as text only and never as
            /// links.
            /// </summary>
            public Color shortcutTextColor;
        }

        [Serializable]
        public struct TextFormattingSprites
        {
            [ValidateNotNull] public Sprite populationSprite;

            /// <summary>
            /// The five happiness sprites match the suffixes --, -, none, + and ++ in
            /// [C=happiness...] tokens.
            /// </summary>
            [ValidateNotNull] public Sprite lowestHappinessSprite;
            [ValidateNotNull] public Sprite lowHappinessSprite;
            [ValidateNotNull] public Sprite normalHappinessSprite;
            [ValidateNotNull] public Sprite highHappinessSprite;
            [ValidateNotNull] public Sprite highestHappinessSprite;

            [ValidateNotNull] public Sprite knowledgeSprite;

            [ValidateNotNull] public Sprite foodSprite;
        }

        /// <summary>
        /// Sets the singleton that other systems use to reach this formatter.
        /// </summary>
        public override void Initialize()
        {
            Instance = this;
        }

        public override void GameStarted()
        {
        }

        public override void WorldStarted(World world)
        {
        }

        public override void AlwaysUpdate(float deltaTime)
        {
        }

        public override void SystemUpdate(float deltaTime)
        {
        }

        public override void GameplayUpdate(float deltaTime)
        {
        }

        public override void GameplayPaused()
        {
        }

        public override void GameplayPausedUpdate(float deltaTime)
        {
        }

        public override void GameplayResumed()
        {
        }

        public override void WorldDismantling()
        {
        }

        /// <summary>
        /// Only the item and building overloads format [V=...] values from their own definition;
        /// road values come only from the road overload.
        /// </summary>
        public string GetFormattedText(ItemDefinition itemDefinition)
        {
            return GetFormattedText(itemDefinition.displayDescription, itemDefinition, null, null, null);
        }

        public string GetFormattedText(BuildingDefinition buildingDefinition)
        {
            return GetFormattedText(buildingDefinition.displayDescription, null, buildingDefinition, null, null);
        }

        /// <summary>
        /// Prop, unit and tech texts pass no definition, so any [V=...] token in them becomes
        /// "???".
        /// </summary>
        public string GetFormattedText(PropDefinition propDefinition)
        {
            return GetFormattedText(propDefinition.displayDescription, null, null, null, null);
        }

        public string GetFormattedText(RoadDefinition roadDefinition)
        {
            return GetFormattedText(roadDefinition.displayDescription, null, null, null, roadDefinition);
        }

        public string GetFormattedText(TileDefinition tileDefinition)
        {
            return GetFormattedText(tileDefinition.displayDescription, null, null, tileDefinition, null);
        }

        public string GetFormattedText(UnitDefinition unitDefinition)
        {
            return GetFormattedText(unitDefinition.displayDescription, null, null, null, null);
        }

        public string GetFormattedText(TechDefinition techDefinition)
        {
            return GetFormattedText(techDefinition.displayDescription, null, null, null, null);
        }

        /// <summary>
        /// The only entry that exposes allowMultipleIcons and linksEnabled; the definition
        /// overloads use the defaults of one icon per item or tile and links on.
        /// </summary>
        public string GetFormattedText(string rawText, bool allowMultipleIcons = false, bool linksEnabled = true)
        {
            return GetFormattedText(rawText, null, null, null, null, allowMultipleIcons, linksEnabled);
        }

        /// <summary>
        /// Each tag pass loops until GetTag finds no more tags of its letter. Embed replaces the
        /// whole span from "[" to "]", so each pass ends once every matching tag has been consumed.
        /// </summary>
        private string GetFormattedText(string text, ItemDefinition itemDefinition, BuildingDefinition buildingDefinition, TileDefinition tileDefinition, RoadDefinition roadDefinition, bool allowMultipleIcons = false, bool linksEnabled = true)
        {
            // Icon tracking
            var seenItems = new List<ItemDefinition>();

            // Fetched once so every lookup below uses the same definition lists.
            var definitionManager = DefinitionManager.Instance;

            while(true)
            {
                // Only the first "[I=" in the current text is found each time, so tags are handled
                // left to right as earlier ones are replaced.
                if(!GetTag(text, "I", out var open, out var close, out var itemName, out var plural, out var iconOnly, out var textOnly))
                {
                    break;
                }

                // Matches on the designation's ToString text, so tag names must spell the
                // designation exactly, case included.
                var item = definitionManager.itemDefinitions.definitions.FirstOrDefault(i => i.designation.ToString() == itemName);
                // An unknown name stops this pass, and any later [I=...] tags are left in the text
                // unchanged.
                if(item == null)
                {
                    break;
                }

                // With allowMultipleIcons false, only the first tag for a given item gets its
                // sprite. For example, "[I=Wood] and [I=Wood]" gets the icon before the first name
                // only.
                var isSeen = !allowMultipleIcons && seenItems.Contains(item);
                if(!isSeen)
                {
                    seenItems.Add(item);
                }

                // The link ID is "Item:" plus the designation, and it is left out entirely when
                // links are disabled.
                text = Embed(text, open, close, linksEnabled ? "Item:" + item.designation : null, plural ? item.displayNamePlural : item.displayName, textFormattingOptions.itemTextColor, isSeen, iconOnly, textOnly, item.sprite.name);
            }

            var seenBuildings = new List<BuildingDefinition>();
            while(true)
            {
                if(!GetTag(text, "B", out var open, out var close, out var buildingName, out var plural, out var iconOnly, out var textOnly))
                {
                    break;
                }

                var building = definitionManager.buildingDefinitions.definitions.FirstOrDefault(i => i.designation.ToString() == buildingName);
                if(building == null)
                {
                    break;
                }

                if(allowMultipleIcons || !seenBuildings.Contains(building))
                {
                    seenBuildings.Add(building);
                }

                // Passes seen as true, so the default form shows the coloured name without a
                // sprite; only the "!" form asks for a sprite, and it gets no sprite name here.
                text = Embed(text, open, close, linksEnabled ? "Building:" + building.designation : null, plural ? building.displayNamePlural : building.displayName, textFormattingOptions.buildingTextColor, true, iconOnly, textOnly, null);
            }

            var seenUnits = new List<UnitDefinition>();
            while(true)
            {
                if(!GetTag(text, "U", out var open, out var close, out var unitName, out var plural, out var iconOnly, out var textOnly))
                {
                    break;
                }

                var unit = definitionManager.unitDefinitions.definitions.FirstOrDefault(i => i.designation.ToString() == unitName);
                if(unit == null)
                {
                    break;
                }

                if(allowMultipleIcons || !seenUnits.Contains(unit))
                {
                    seenUnits.Add(unit);
                }

                text = Embed(text, open, close, linksEnabled ? "Unit:" + unit.designation : null, plural ? unit.displayNamePlural : unit.displayName, textFormattingOptions.unitTextColor, true, iconOnly, textOnly, null);
            }

            var seenTechs = new List<TechDefinition>();
            while(true)
            {
                // Tech names have no plural, so the plural flag is discarded and displayName is
                // always used.
                if(!GetTag(text, "K", out var open, out var close, out var techName, out var _, out var iconOnly, out var textOnly))
                {
                    break;
                }

                var tech = definitionManager.techDefinitions.definitions.FirstOrDefault(i => i.designation.ToString() == techName);
                if(tech == null)
                {
                    break;
                }

                if(allowMultipleIcons || !seenTechs.Contains(tech))
                {
                    seenTechs.Add(tech);
                }

                text = Embed(text, open, close, linksEnabled ? "Tech:" + tech.designation : null, tech.displayName, textFormattingOptions.techTextColor, true, iconOnly, textOnly, null);
            }

            var seenRoads = new List<RoadDefinition>();
            while(true)
            {
                if(!GetTag(text, "R", out var open, out var close, out var roadName, out var plural, out var iconOnly, out var textOnly))
                {
                    break;
                }

                var road = definitionManager.roadDefinitions.definitions.FirstOrDefault(i => i.designation.ToString() == roadName);
                if(road == null)
                {
                    break;
                }

                if(allowMultipleIcons || !seenRoads.Contains(road))
                {
                    seenRoads.Add(road);
                }

                // Roads take the building text colour.
                text = Embed(text, open, close, linksEnabled ? "Road:" + road.designation : null, plural ? road.displayNamePlural : road.displayName, textFormattingOptions.buildingTextColor, true, iconOnly, textOnly, null);
            }

            var seenProps = new List<PropDefinition>();
            while(true)
            {
                if(!GetTag(text, "P", out var open, out var close, out var propName, out var plural, out var iconOnly, out var textOnly))
                {
                    break;
                }

                var prop = definitionManager.propDefinitions.definitions.FirstOrDefault(i => i.designation.ToString() == propName);
                if(prop == null)
                {
                    break;
                }

                if(allowMultipleIcons || !seenProps.Contains(prop))
                {
                    seenProps.Add(prop);
                }

                text = Embed(text, open, close, linksEnabled ? "Prop:" + prop.designation : null, plural ? prop.displayNamePlural : prop.displayName, textFormattingOptions.propTextColor, true, iconOnly, textOnly, null);
            }

            var seenTiles = new List<TileDefinition>();
            while(true)
            {
                if(!GetTag(text, "T", out var open, out var close, out var tileName, out var plural, out var iconOnly, out var textOnly))
                {
                    break;
                }

                var tile = definitionManager.tileDefinitions.definitions.FirstOrDefault(i => i.designation.ToString() == tileName);
                if(tile == null)
                {
                    break;
                }

                // Same once-per-tile icon rule as items, but plural is ignored and displayName is
                // always used.
                var isSeen = !allowMultipleIcons && seenTiles.Contains(tile);
                if(!isSeen)
                {
                    seenTiles.Add(tile);
                }

                // The icon is the name of the tile's first sprite, so a tile needs at least one
                // sprite in its sprites list.
                text = Embed(text, open, close, linksEnabled ? "Tile:" + tile.designation : null, tile.displayName, textFormattingOptions.tileTextColor, isSeen, iconOnly, textOnly, tile.sprites[0].name);
            }

            // Shortcut tags take no lookup; the text between "=" and "]" is shown as it is, after
            // GetTag strips any suffix characters.
            while(true)
            {
                if(!GetTag(text, "S", out var open, out var close, out var shortcutName, out var _, out var iconOnly, out var textOnly))
                {
                    break;
                }

                // Forced to text only with no link, so "[S=Tab]" becomes Tab in the shortcut
                // colour.
                text = Embed(text, open, close, null, shortcutName, textFormattingOptions.shortcutTextColor, false, false, true);
            }

            // Value tokens are exact strings, so "[V=storage]" is replaced but a misspelt token
            // stays as written.
            text = text.Replace("[V=unitLimit]", buildingDefinition != null ? buildingDefinition.unitLimitIncrease.ToString() : "???");
            text = text.Replace("[V=storage]", buildingDefinition != null ? buildingDefinition.storageSpace.ToString() : "???");

            // The duration is written with " sec" appended, for example 30 becomes "30 sec".
            text = text.Replace("[V=happinessDuration]", buildingDefinition != null ? buildingDefinition.happinessDuration + " sec" : "???");
            text = text.Replace("[V=happinessCapacity]", buildingDefinition != null ? buildingDefinition.happinessCapacity.ToString() : "???");
            text = text.Replace("[V=happinessAllocation]", buildingDefinition != null ? buildingDefinition.happinessAllocation.ToString() : "???");

            text = text.Replace("[V=embedCapacity]", buildingDefinition != null ? buildingDefinition.embedCapacity.ToString() : "???");

            // Shown as a percentage change from normal speed, rounded to whole numbers by F0. For
            // example, 1.25 becomes "25%" and 0.8 becomes "-20%".
            text = text.Replace("[V=speedModifier]", roadDefinition != null ? (roadDefinition.speedModifier * 100 - 100).ToString("F0") + "%" : "???");

            // Sprite values
            text = text.Replace("[C=population]", "<sprite name=\"" + textFormattingSprites.populationSprite.name + "\">");

            // Each token includes its closing bracket, so "[C=happiness]" does not match inside
            // "[C=happiness+]" or "[C=happiness$]", and the order of these replacements does not
            // matter.
            text = text.Replace("[C=happiness--]", "<sprite name=\"" + textFormattingSprites.lowestHappinessSprite.name + "\">");
            text = text.Replace("[C=happiness-]", "<sprite name=\"" + textFormattingSprites.lowHappinessSprite.name + "\">");
            text = text.Replace("[C=happiness]", "<sprite name=\"" + textFormattingSprites.normalHappinessSprite.name + "\">");
            text = text.Replace("[C=happiness+]", "<sprite name=\"" + textFormattingSprites.highHappinessSprite.name + "\">");
            text = text.Replace("[C=happiness++]", "<sprite name=\"" + textFormattingSprites.highestHappinessSprite.name + "\">");

            // The knowledge and food sprites are written with a leading space, which the
            // population and happiness sprites are not.
            text = text.Replace("[C=knowledge]", " <sprite name=\"" + textFormattingSprites.knowledgeSprite.name + "\">");

            text = text.Replace("[C=food]", " <sprite name=\"" + textFormattingSprites.foodSprite.name + "\">");

            // The "$" forms add the concept word in conceptTextColor after the sprite.
            text = text.Replace("[C=population$]", "<sprite name=\"" + textFormattingSprites.populationSprite.name + "\"> <color=#" + ColorUtility.ToHtmlStringRGB(textFormattingOptions.conceptTextColor) + ">Population</color>");

            text = text.Replace("[C=happiness--$]", "<sprite name=\"" + textFormattingSprites.lowestHappinessSprite.name + "\"> <color=#" + ColorUtility.ToHtmlStringRGB(textFormattingOptions.conceptTextColor) + ">Happiness</color>");
            text = text.Replace("[C=happiness-$]", "<sprite name=\"" + textFormattingSprites.lowHappinessSprite.name + "\"> <color=#" + ColorUtility.ToHtmlStringRGB(textFormattingOptions.conceptTextColor) + ">Happiness</color>");
            text = text.Replace("[C=happiness$]", "<sprite name=\"" + textFormattingSprites.normalHappinessSprite.name + "\"> <color=#" + ColorUtility.ToHtmlStringRGB(textFormattingOptions.conceptTextColor) + ">Happiness</color>");
            text = text.Replace("[C=happiness+$]", "<sprite name=\"" + textFormattingSprites.highHappinessSprite.name + "\"> <color=#" + ColorUtility.ToHtmlStringRGB(textFormattingOptions.conceptTextColor) + ">Happiness</color>");
            text = text.Replace("[C=happiness++$]", "<sprite name=\"" + textFormattingSprites.highestHappinessSprite.name + "\"> <color=#" + ColorUtility.ToHtmlStringRGB(textFormattingOptions.conceptTextColor) + ">Happiness</color>");

            text = text.Replace("[C=knowledge$]", " <sprite name=\"" + textFormattingSprites.knowledgeSprite.name + "\"> <color=#" + ColorUtility.ToHtmlStringRGB(textFormattingOptions.conceptTextColor) + ">Knowledge</color>");
            text = text.Replace("[C=food$]", " <sprite name=\"" + textFormattingSprites.foodSprite.name + "\"> <color=#" + ColorUtility.ToHtmlStringRGB(textFormattingOptions.conceptTextColor) + ">Food</color>");

            // Runs last and replaces every asterisk in the result with a bullet and a space,
            // including any asterisks that came from inserted names.
            text = text.Replace("*", "• ");

            return text;
        }

        /// <summary>
        /// Finds the first tag "[id=...]" and splits its suffixes. A trailing "!" (icon only) or
        /// "#" (text only) is stripped first, then "$" (plural). So "Wood$!" means plural and icon
        /// only, while in "Wood!$" the "!" stays part of the name.
        /// </summary>
        private static bool GetTag(string text, string id, out int open, out int close, out string itemName, out bool plural, out bool iconOnly, out bool textOnly)
        {
            open = -1;
            close = -1;
            itemName = null;
            plural = false;
            iconOnly = false;
            textOnly = false;

            // The tag opener is searched ordinally, so the letter must be uppercase as given by
            // the caller.
            open = text.IndexOf("[" + id + "=", StringComparison.Ordinal);
            if(open <= -1)
            {
                return false;
            }

            // The search starts just past "[id=", so a "]" earlier in the text cannot end this
            // tag; with no "]" after it the method reports no tag.
            close = text.IndexOf("]", open + 2 + id.Length, StringComparison.Ordinal);
            if(close <= -1)
            {
                return false;
            }

            // The name runs from after "=" to just before "]". For example, in "Use [I=Wood$]
            // here", open is 4 and close is 12, giving a start of 7 and a length of 5, which is
            // "Wood$".
            itemName = text.Substring(open + 2 + id.Length, close - open - 2 - id.Length);

            if(itemName.EndsWith("!"))
            {
                iconOnly = true;
                itemName = itemName.Substring(0, itemName.Length - 1);
            }
            else if(itemName.EndsWith("#"))
            {
                textOnly = true;
                itemName = itemName.Substring(0, itemName.Length - 1);
            }

            // Checked after the "!" and "#" step, so "$" must come directly before those markers,
            // or be last if neither is used.
            if(itemName.EndsWith("$"))
            {
                plural = true;
                itemName = itemName.Substring(0, itemName.Length - 1);
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the text with the span open..close replaced, so both indices must come from
        /// GetTag on this same string.
        /// </summary>
        private string Embed(string text, int open, int close, string linkCodeName, string niceName, Color? color, bool seen, bool iconOnly, bool textOnly, string spriteName = null)
        {
            // Embed click code
            if(iconOnly)
            {
                // Icon-only form: the sprite alone, wrapped in the link when linkCodeName is set.
                text = text.Substring(0, open) + (linkCodeName != null ? "<link=" + linkCodeName + ">" : "") + "<sprite name=\"" + spriteName + "\">" + (linkCodeName != null ? "</link>" : "") + text.Substring(close + 1);
            }
            else if(textOnly)
            {
                // Text-only form: the coloured name with no sprite, even for a first occurrence.
                text = text.Substring(0, open) + (linkCodeName != null ? "<link=" + linkCodeName + ">" : "") + (color.HasValue ? "<color=#" + ColorUtility.ToHtmlStringRGB(color.Value) + ">" : "") + niceName + (color.HasValue ? "</color>" : "") + (linkCodeName != null ? "</link>" : "") + text.Substring(close + 1);
            }
            else
            {
                // Default form: the sprite and a space are added only when seen is false, followed
                // by the coloured name.
                text = text.Substring(0, open) + (linkCodeName != null ? "<link=" + linkCodeName + ">" : "") + (!seen ? "<sprite name=\"" + spriteName + "\"> " : "") + (color.HasValue ? "<color=#" + ColorUtility.ToHtmlStringRGB(color.Value) + ">" : "") + niceName + (linkCodeName != null ? "</link>" : "") + (color.HasValue ? "</color>" : "") + text.Substring(close + 1);
            }

            return text;
        }
    }
}
