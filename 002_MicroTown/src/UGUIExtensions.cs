/*
 * Extension helpers for Unity UI: switching objects on and off while setting their sprite or text,
 * changing alpha only when it really differs, mirroring rect transforms, measuring sprites and
 * legacy text, converting points to canvas coordinates, cloning templates and filling TextMeshPro
 * dropdowns. The methods keep no state and act only on the objects passed in. The RectTransform
 * overload of GetAbsolutePositionOnCanvas finds the pivot's world position and hands it to the
 * Canvas overload, and SetNativeSize builds on the sprite size helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class UGUIExtensions
{
    // methods for showing and hiding things
    public static void Hide(this Component component)
    {
        component.gameObject.SetActive(false);
    }

    public static void Show(this Component component)
    {
        component.gameObject.SetActive(true);
    }

    public static void Toggle(this Component component, bool active)
    {
        component.gameObject.SetActive(active);
    }

    /// <summary>
    /// Reads activeSelf, so an object whose own flag is on still counts as visible while a parent
    /// is inactive.
    /// </summary>
    public static bool Visible(this Component component)
    {
        return component.gameObject.activeSelf;
    }

    public static void Show(this Image image, Sprite sprite)
    {
        image.gameObject.SetActive(true);
        image.sprite = sprite;
    }

    public static void Show(this SpriteRenderer image, Sprite sprite)
    {
        image.gameObject.SetActive(true);
        image.sprite = sprite;
    }

    /// <summary>
    /// The sprite is assigned even when hiding, so the image already holds it when it is shown
    /// later.
    /// </summary>
    public static void Toggle(this Image image, Sprite sprite, bool active)
    {
        image.gameObject.SetActive(active);
        image.sprite = sprite;
    }

    public static void Toggle(this SpriteRenderer image, Sprite sprite, bool active)
    {
        image.gameObject.SetActive(active);
        image.sprite = sprite;
    }

    public static void Show(this TextMeshProUGUI text, string value)
    {
        text.gameObject.SetActive(true);
        text.text = value;
    }

    // methods for changing opacity of things, throttled to minimize mesh regeneration cost
    public static void SetOpacity(this Image image, float opacity, float threshold = 0.001f)
    {
        // Small alpha differences skip the color assignment; e.g. current 0.5 and target 0.5005
        // differ by 0.0005, below the default threshold, so the color stays as it is.
        if (Mathf.Abs(image.color.a - opacity) > threshold)
        {
            // ReSharper disable once Unity.InefficientPropertyAccess
            image.color = new Color(image.color.r, image.color.g, image.color.b, opacity);
        }
    }

    public static void SetOpacity(this Text text, float opacity, float threshold = 0.001f)
    {
        if (Mathf.Abs(text.color.a - opacity) > threshold)
        {
            // ReSharper disable once Unity.InefficientPropertyAccess
            text.color = new Color(text.color.r, text.color.g, text.color.b, opacity);
        }
    }

    // misc methods
    public static void Flip(this RectTransform rectTransform, bool flipX, bool flipY)
    {
        // Scale is set outright, not toggled, so any earlier scale is overwritten; false for both
        // axes restores (1, 1, 1).
        if (flipX && flipY)
        {
            rectTransform.localScale = new Vector3(-1, -1, 1);
            return;
        }

        if (flipX)
        {
            rectTransform.localScale = new Vector3(-1, 1, 1);
            return;
        }

        if (flipY)
        {
            rectTransform.localScale = new Vector3(1, -1, 1);
            return;
        }

        rectTransform.localScale = new Vector3(1, 1, 1);
    }

    public static void Flip(this Image image, bool flipX, bool flipY)
    {
        image.rectTransform.Flip(flipX, flipY);
    }

    public static void ShowTextOrHide(this Text text, string value)
    {
        // A null value hides the object and keeps its old string, while an empty string still
        // shows it.
        if (value != null)
        {
            text.gameObject.SetActive(true);
            text.text = value;
        }
        else
        {
            text.gameObject.SetActive(false);
        }
    }

    public static float Width(this Sprite sprite)
    {
        // Bounds are in world units, so multiplying by pixelsPerUnit gives pixels; e.g. a bounds
        // width of 0.64 at 100 pixels per unit gives 64.
        return (sprite.bounds.max.x - sprite.bounds.min.x) * sprite.pixelsPerUnit;
    }

    public static float Height(this Sprite sprite)
    {
        return (sprite.bounds.max.y - sprite.bounds.min.y) * sprite.pixelsPerUnit;
    }

    public static Vector2 Size(this Sprite sprite)
    {
        return new Vector2(Width(sprite), Height(sprite));
    }

    public static float TextWidth(this Text text)
    {
        _ = text.preferredWidth; // note: forces generator update; alternatively, if RichText is enabled, we can use preferredWidth
        // With no generated lines there is nothing to measure, so 0 is returned.
        if (text.cachedTextGeneratorForLayout.lineCount == 0)
        {
            return 0;
        }

        // A zero extent leaves the width unconstrained, and scaleFactor is fixed at 1 so the
        // canvas scale is not applied to the measured width.
        var settings = text.GetGenerationSettings(Vector2.zero);
        settings.scaleFactor = 1;
        return text.cachedTextGeneratorForLayout.GetPreferredWidth(text.text, settings);
    }

    public static float TextHeight(this Text text)
    {
        _ = text.preferredHeight; // note: forces generator update; alternatively, if RichText is enabled, we can use preferredWidth
        if (text.cachedTextGeneratorForLayout.lineCount == 0)
        {
            return 0;
        }

        // ReSharper disable once Unity.InefficientPropertyAccess
        var settings = text.GetGenerationSettings(new Vector2(text.rectTransform.sizeDelta.x, 0f));
        // The settings above use the rect's current width as the wrapping limit, so the height
        // reflects how many lines the text wraps into; scale is fixed at 1 as in TextWidth.
        settings.scaleFactor = 1;
        return text.cachedTextGeneratorForLayout.GetPreferredHeight(text.text, settings);
    }

    public static void SetWidth(this RectTransform rectTransform, float newWidth)
    {
        // Only sizeDelta changes, which equals the visible width only when the horizontal anchors
        // coincide; with stretched anchors it acts as an offset.
        rectTransform.sizeDelta = new Vector2(newWidth, rectTransform.sizeDelta.y);
    }

    public static void SetHeight(this RectTransform rectTransform, float newHeight)
    {
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, newHeight);
    }

    public static void SetNativeSize(this Image image)
    {
        // Sizes the rect from the sprite's pixel size, e.g. a sprite 64 by 32 pixels gives
        // sizeDelta (64, 32).
        image.rectTransform.sizeDelta = image.sprite.Size();
    }

    public static Vector2 GetAbsolutePositionOnCanvas(this RectTransform rectTransform)
    {
        var canvas = rectTransform.GetComponentInParent<Canvas>();
        // Without a parent canvas there is nothing to map into, so zero is returned.
        if (canvas == null)
        {
            return Vector2.zero;
        }

        // The rect's corners are moved from local to world space, and interpolating between them
        // by the pivot gives the pivot's world position; e.g. pivot (0.5, 0.5) gives the rect
        // centre.
        var rect = rectTransform.rect;
        var p1 = new Vector3(rect.x, rect.y, 0);
        var p2 = new Vector3(rect.xMax, rect.yMax, 0);
        p1 = rectTransform.TransformPoint(p1);
        p2 = rectTransform.TransformPoint(p2);

        var p = new Vector2(p1.x + (p2.x - p1.x) * rectTransform.pivot.x, p1.y + (p2.y - p1.y) * rectTransform.pivot.y);
        return GetAbsolutePositionOnCanvas(canvas, p);
    }

    // (x,y) range change - [0;1; 0;1] -> [canvas[x;xMax];canvas[y;yMax]]
    // translation - not included
    // (note that this does not work for Overlay mode)
    //
    // NOTE: this gives you canvas coordinates of a given point, not relative to it (which you might expect)!
    public static Vector2 GetAbsolutePositionOnCanvas(Canvas canvas, Vector2 position)
    {
        var canvasRectTransform = canvas.GetComponent<RectTransform>();

        var rect = canvasRectTransform.rect;
        var p1 = new Vector3(rect.x, rect.y, 0);
        var p2 = new Vector3(rect.xMax, rect.yMax, 0);
        p1 = canvasRectTransform.TransformPoint(p1);
        p2 = canvasRectTransform.TransformPoint(p2);

        // Each axis takes the point's fraction across the canvas's world-space extent and scales
        // it by the canvas rect size; e.g. a point a quarter of the way across a 1920-wide canvas
        // gives x 480, counted from its lower-left corner.
        return new Vector2((position.x - p1.x) / (p2.x - p1.x) * rect.width, (position.y - p1.y) / (p2.y - p1.y) * rect.height);
    }

    [MustUseReturnValue]
    [NotNull, ItemNotNull]
    public static List<T> InstantiateMany<T>([NotNull] this T template, int count, bool startDisabled = true) where T : MonoBehaviour
    {
        // The template itself becomes the first element and its active state is set before
        // cloning, so the clones share it; a count of 1 or less returns only the template.
        template.gameObject.SetActive(!startDisabled);
        var result = new List<T>
        {
            template
        };

        for (var i = 0; i < count - 1; i++)
        {
            // Clones are placed under the template's parent with worldPositionStays false, so they
            // keep the template's local layout.
            result.Add(UnityEngine.Object.Instantiate(template, template.transform.parent, false));
        }

        return result;
    }

    // list of strings dropdown made easier
    public static void SetOptions<T>([NotNull] this TMP_Dropdown dropdown, Func<T, bool> valueCheck, params T[] items) where T : TMP_Dropdown.OptionData
    {
        SetOptions(dropdown, valueCheck, items.AsEnumerable());
    }

    public static void SetOptions<T>([NotNull] this TMP_Dropdown dropdown, Func<T, bool> valueCheck, IEnumerable<T> items) where T : TMP_Dropdown.OptionData
    {
        // The listeners are swapped for an empty event while the options and value change, so none
        // of them fire, and they are put back at the end.
        var onValueChanged = dropdown.onValueChanged;
        dropdown.onValueChanged = new TMP_Dropdown.DropdownEvent();

        var list = new List<TMP_Dropdown.OptionData>();
        var index = -1;
        var i = 0;
        foreach (var item in items)
        {
            // If several items match, the index of the last match wins.
            if (valueCheck(item))
            {
                index = i;
            }

            list.Add(item);
            i++;
        }

        dropdown.ClearOptions();
        dropdown.AddOptions(list);
        // With no match the first option is selected.
        dropdown.value = index != -1 ? index : 0;

        dropdown.onValueChanged = onValueChanged;
    }

    [Pure]
    [NotNull]
    public static T GetCurrentOption<T>([NotNull] this TMP_Dropdown dropdown) where T : TMP_Dropdown.OptionData
    {
        // The selected option is cast back to T, so the options must have been added as T, for
        // example through SetOptions; any other type throws InvalidCastException.
        return (T) dropdown.options[dropdown.value];
    }

    [Pure]
    [NotNull]
    public static void SetCurrentOption<T>([NotNull] this TMP_Dropdown dropdown, Func<T, bool> newValueCheck, bool notify = true) where T : TMP_Dropdown.OptionData
    {
        // Selects the first option that passes the check, without raising onValueChanged.
        var index = dropdown.options.FindIndex(o => newValueCheck((T)o));
        dropdown.SetValueWithoutNotify(index);
    }
}
