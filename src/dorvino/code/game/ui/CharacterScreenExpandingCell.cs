/*
 * Table cells for a character screen. The expanding cell toggles on a button press between its
 * Start size and a taller size that adds the heights of its description and availability texts,
 * animating with a size tween and marking the parent layout for rebuild every frame while
 * resizing. A cell that expands reports itself to its TableViewManager. CharacterScreenTableCell
 * only carries that manager reference, hidden from the inspector.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace dorvino.code.game.ui
{
public class CharacterScreenExpandingCell : CharacterScreenTableCell {
    public Image ThumbnailImage;
    public Image ThumbnailBackgroundImage;
    public Text CellName;
    public Text CellDescription;
    public Text CellAvailabillity;
    public bool CanMaximize = true;

    public RectTransform LayoutGroupRect;
    [HideInInspector]
    public bool ShouldMaximizeOnStart;

    private bool isMaximized;
    /// <summary>
    /// Captured in Start; Minimize returns to it and Maximize grows from it.
    /// </summary>
    private Vector2 initialSize;
    private RectTransform rectTransform;
    private Tween tween;
    private bool isResizing;

    public void Start() {
        rectTransform = GetComponent<RectTransform>();
        initialSize = rectTransform.sizeDelta;
    }

    void Update() {
        if (isResizing && LayoutGroupRect) {
            // Marking the layout every frame of the tween lets sibling cells follow the changing
            // size.
            LayoutRebuilder.MarkLayoutForRebuild(LayoutGroupRect);
        }
    }

    public void Minimize(float speed = 0.5f) {
        if (!CanMaximize) {
            return;
        }
        if (tween != null) {
            // Killing the running tween skips its completion callback, so isResizing is set again
            // below.
            tween.Kill();
        }
        tween = rectTransform.DOSizeDelta(initialSize, speed);
        tween.OnComplete(ResisingCellDone);

        isMaximized = false;
        isResizing = true;
    }

    public void Maximize(float speed = 0.5f) {
        if (!CanMaximize) {
            return;
        }
        if (tween != null) {
            tween.Kill();
        }

        // The growth is the sum of the two text heights; e.g. a 100-high cell with texts 60 and 20
        // high grows to 180.
        float maximiseOffset = 0.0f;
        if (CellDescription) {
            maximiseOffset = CellDescription.rectTransform.sizeDelta.y;;
        }
        if (CellAvailabillity) {
            maximiseOffset += CellAvailabillity.rectTransform.sizeDelta.y;
        }

        Vector2 sizeOfRect = new Vector2(initialSize.x, initialSize.y + maximiseOffset);
        tween = rectTransform.DOSizeDelta(sizeOfRect, speed);
        tween.OnComplete(ResisingCellDone);

        isMaximized = true;
        isResizing = true;
    }

    /// <summary>
    /// This method should be wired in inspector
    /// </summary>
    public void CellButtonPressed() {
        if (!CanMaximize) {
            return;
        }

        if (isMaximized) {
            Minimize();
        } else {
            Maximize();
            // Only expanding notifies the manager; collapsing does not.
            MenuManager.CellSelected(this);
        }
    }

    public void ResisingCellDone() {
        isResizing = false;
    }
}

public class CharacterScreenTableCell : MonoBehaviour {
    [HideInInspector]
    public TableViewManager MenuManager;
}
}
