/*
 * Shows a floating tooltip for the UI element with a TooltipProvider under the mouse. Each frame
 * ManagedUpdate asks GetMouseoverTip for the hovered provider: a tip appears once the hover delay
 * runs out and stays for the cooldown after the mouse leaves. ShowTip fills the texts, sizes the
 * box and keeps it inside the canvas. HideTip clears the tip and rearms the delay.
 */
using JetBrains.Annotations;
using OdinExtraAttributes;
using QuickPanel;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace MicroTown {
  public class TooltipPanel : Panel {
    [ValidateNotNull]
    public RectTransform tipContainer;
    [ValidateNotNull]
    public TextMeshProUGUI tipCaption;
    [ValidateNotNull]
    public TextMeshProUGUI tipText;
    [ValidateNotNull]
    public RectTransform resizableContainer;
    [ValidateNotNegative]
    public float heightWithoutText;
    [ValidateNotNegative]
    public float canvasMargin;
    [FormerlySerializedAs("offset")]
    public Vector2 rightSideOffset;
    public Vector2 leftSideOffset;
    [ValidateNotNegative]
    public float delay;
    [ValidateNotNegative]
    public float cooldown;

    private TooltipProvider _currentTooltip;
    private float _currentDelay;
    private float _currentCooldown;

    public override void Initialized() {
      HideTip();
    }

    /// <summary>
    /// The delay counts down only while nothing is shown: with delay 0.5 and 0.2 s frames, the tip
    /// appears on the third frame (0.3, 0.1, -0.1). Once a tip is up, another provider replaces it
    /// at once, and each hovered frame refills the cooldown.
    /// </summary>
    public override void ManagedUpdate(float deltaTime) {
      var tooltip = GetMouseoverTip();
      if (tooltip != null) {
        if (_currentTooltip == null) {
          _currentDelay -= deltaTime;
          if (_currentDelay <= 0f) {
            ShowTip(tooltip);
            _currentCooldown = cooldown;
          }
        } else {
          ShowTip(tooltip);
          _currentCooldown = cooldown;
        }
      } else {
        // After the mouse leaves, the last tip keeps being shown and repositioned until the
        // cooldown runs out.
        if (_currentTooltip != null) {
          _currentCooldown -= deltaTime;
          if (_currentCooldown <= 0f) {
            HideTip();
          } else {
            ShowTip(_currentTooltip);
          }
        } else {
          HideTip();
        }
      }
    }

    protected override void Opening() {
    }

    protected override void Opened() {
    }

    protected override void Closing() {
    }

    protected override void Closed() {
    }

    [Pure, CanBeNull]
    private TooltipProvider GetMouseoverTip() {
      var pointer = new PointerEventData(UIManager.Instance.eventSystem) {
        position = Input.mousePosition
      };
      var results = new List<RaycastResult>();
      UIManager.Instance.raycaster.Raycast(pointer, results);
      var hits = new List<GameObject>(results.Count);
      foreach (var result in results) {
        hits.Add(result.gameObject);
      }
      foreach (var hit in hits) {
        var group = hit.GetComponent<CanvasGroup>();
        if (group != null && group.blocksRaycasts) {
          break;
        }
        var tipProvider = hit.GetComponent<TooltipProvider>();
        if (tipProvider == null) {
          continue;
        }
        if (!tipProvider.Show) {
          continue;
        }
        // Link providers count only when the mouse is over a link in their text, and their content
        // is first set from that link's ID.
        if (tipProvider is TextMeshProLinkTooltipProvider linkTipProvider) {
          var textElement = linkTipProvider.TextElement;
          if (textElement == null) {
            continue;
          }
          var linkIndex = TMP_TextUtilities.FindIntersectingLink(textElement, Input.mousePosition, UIManager.Instance.canvas.worldCamera);
          if (linkIndex < 0) {
            // didn't hit a link
            continue;
          }
          var linkId = textElement.textInfo.linkInfo[linkIndex].GetLinkID();
          linkTipProvider.TrySetTooltipFromLinkID(linkId);
        }
        return tipProvider;
      }
      return null;
    }

    private void ShowTip(TooltipProvider tooltip) {
      _currentTooltip = tooltip;
      var scale = UIManager.Instance.canvasScaler.scaleFactor;
      // The pixel rectangle divided by the scale factor gives canvas units; 1920 by 1080 pixels at
      // scale 2 gives 960 by 540.
      var rect = new Rect(UIManager.Instance.canvas.pixelRect);
      rect.width /= scale;
      rect.height /= scale;

      tipContainer.Show();
      var newCaption = _currentTooltip.Caption;
      // Text is assigned only when it changes, and the mesh is rebuilt at once so textBounds
      // reflects the new description when the height is read.
      if (tipCaption.text != newCaption) {
        tipCaption.text = newCaption;
      }
      var newDescription = _currentTooltip.Description;
      if (tipText.text != newDescription) {
        tipText.text = newDescription;
        tipText.ForceMeshUpdate();
      }
      var height = tipText.textBounds.size.y;
      if (height <= 0f) {
        tipText.ForceMeshUpdate();
      }
      resizableContainer.sizeDelta = new Vector2(resizableContainer.sizeDelta.x, height + heightWithoutText);
      RectTransformUtility.ScreenPointToLocalPointInRectangle(tipContainer.parent.GetComponent<RectTransform>(), Input.mousePosition, null, out Vector2 newPosition);
      newPosition += rightSideOffset / scale;
      // The checks treat the parent's origin as the canvas centre. If the box would pass the right
      // edge less the margin, it flips left of the cursor by its width, using the left offset.
      if (newPosition.x + resizableContainer.sizeDelta.x > rect.width / 2 - canvasMargin) {
        newPosition -= rightSideOffset / scale;
        newPosition += leftSideOffset / scale;
        newPosition.x -= resizableContainer.sizeDelta.x;
      }
      // newHeight is the box's bottom edge. With a 540-unit canvas and margin 10 the limit is
      // -260, so a 100-tall box at y -200 (bottom -300) moves up 40.
      var newHeight = newPosition.y - resizableContainer.sizeDelta.y;
      if (newHeight < -rect.height / 2 + canvasMargin) {
        newPosition.y -= newHeight + rect.height / 2 - canvasMargin;
      }
      tipContainer.anchoredPosition = newPosition;
    }

    private void HideTip() {
      _currentTooltip = null;
      tipContainer.Hide();
      _currentDelay = delay;
    }
  }
}
