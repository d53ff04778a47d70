using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.utils;
using UnityEngine;

/// <summary>
/// Keeps LeftItem and RightItem flush against the two sides of MiddleItem, every frame and after
/// button remaps.
/// </summary>
public class CenterThreeElements : MonoBehaviour {
    //the element you want to be at the left
    public RectTransform LeftItem;
    //the element you want to be at the center
    public RectTransform MiddleItem;
    //the element you want to be at the right
    public RectTransform RightItem;

    private string UniqueName;

    // Start is called before the first frame update
    void Start() {
        AdjustItems();

        // The hash string keys this instance's subscription to persistent events.
        UniqueName = this.GetHashCode().ToString();
    }

    /// <summary>
    /// Awake runs before Start, so items are placed before the first frame.
    /// </summary>
    void Awake() {
        AdjustItems();
    }

    // Update is called once per frame
    void Update() {
        AdjustItems();

        Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.KeyRemappingEvent, UniqueName, OnKeyRemappingEvent);
    }

    void OnKeyRemappingEvent(DorvinoEventArgs args) {
        AdjustItems();
    }

    void AdjustItems() {
        // Example: middle at x 0 with width 100 and left width 40 puts the left item at x -70.
        LeftItem.anchoredPosition = new Vector2(MiddleItem.anchoredPosition.x - (MiddleItem.sizeDelta.x / 2) - (LeftItem.sizeDelta.x / 2), LeftItem.anchoredPosition.y);
        // The right item reuses the left item's y, so both side items share one height.
        RightItem.anchoredPosition = new Vector2(MiddleItem.anchoredPosition.x + (MiddleItem.sizeDelta.x / 2) + (RightItem.sizeDelta.x / 2), LeftItem.anchoredPosition.y);
    }

}
