/*
 * Grid cell for a favourites list. When isInPreviewMode is set, selecting the cell hides its
 * equipped, newly forged, fragile and foreground images and shows ItemPreview, and deselecting
 * puts those images back as they were. Selected saves the enabled flags only while isSelected is
 * still false, and Deselected restores them only while isSelected is true, so the two calls must
 * alternate. Both methods read isSelected before their base call runs. Each also tweens the cell's
 * scale over 0.1 seconds, up to 1.15 on select and back to 1 on deselect.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.game.user_data;

public class UINavigationElementFavouritesItem : UINavigationElement
{
    public GameObject SelectionIndicator;

    public GameObject HoverIndicator;

    public Sprite SingleItemSelectedBackground;

    public Image ItemIsEquipedIndicator;

    public Image IsNewlyForgedIndicator;

    public Image IsFragileIndicator;

    /// <summary>
    /// Tint given to Foreground when SetWeaponDurabilityHint reports a fragile weapon; a weapon
    /// that is not fragile gets plain white.
    /// </summary>
    public Color FragileColorBlend = new Color(1f, 0.3254717f, 0.3254717f);

    public Image Foreground;

    public Image ItemPreview;

    public TextMeshProUGUI ItemCountText;

    [HideInInspector] public string ItemID;

    [HideInInspector] public Weapon Weapon;

    [HideInInspector] public bool isInPreviewMode;

    private Tween tweenScaleUp;

    private Tween tweenScaleNormal;

    // preview variables
    private bool ItemIsEquipedIndicatorState;
    private bool IsNewlyForgedIndicatorState;
    private bool IsFragileIndicatorState;
    private bool ForegroundState;
    // preview variables end

    public override void Deselected()
    {
        // revert preview state before deselect state
        if (isInPreviewMode && isSelected)
        {
            ItemIsEquipedIndicator.enabled = ItemIsEquipedIndicatorState;
            IsNewlyForgedIndicator.enabled = IsNewlyForgedIndicatorState;
            IsFragileIndicator.enabled = IsFragileIndicatorState;
            Foreground.enabled = ForegroundState;
            ItemPreview.enabled = false;
        }

        transform.DOScale(new Vector2(1f, 1f), 0.1f);
        
        base.Deselected();
    }

    /// <summary>
    /// When first selected we must capture current sate of the visual indicators
    /// </summary>
    public override void Selected()
    {
        // The !isSelected guard stops a repeated Selected call from saving indicators that are
        // already hidden, which would make Deselected restore every one of them as off.
        if (isInPreviewMode && !isSelected)
        {
            ItemIsEquipedIndicatorState = ItemIsEquipedIndicator.enabled;
            ItemIsEquipedIndicator.enabled = false;
            
            IsNewlyForgedIndicatorState = IsNewlyForgedIndicator.enabled;
            IsNewlyForgedIndicator.enabled = false;
            
            IsFragileIndicatorState = IsFragileIndicator.enabled;
            IsFragileIndicator.enabled = false;
            
            ForegroundState = Foreground.enabled;
            Foreground.enabled = false;
            
            ItemPreview.enabled = true;
        }

        transform.DOScale(new Vector2(1.15f, 1.15f), 0.1f);
        
        base.Selected();
    }

    /// <summary>
    /// Returns the cell to an empty slot: it hides every indicator, the count text and the preview,
    /// sets the unselected background and drops the Weapon and ItemID references.
    /// </summary>
    public void Clearcell()
    {
        HoverIndicator.SetActive(value: false);
        BackgroundImage.sprite = UnSelectedBackground;
        ItemIsEquipedIndicator.enabled = false;
        IsNewlyForgedIndicator.enabled = false;
        IsFragileIndicator.enabled = false;
        ItemCountText.gameObject.SetActive(value: false);
        Foreground.enabled = false;
        ItemPreview.enabled = false;
        Weapon = null;
        ItemID = null;
    }

    public void UpdateEquipedState(bool equiped)
    {
        if (!(ItemIsEquipedIndicator == null))
        {
            ItemIsEquipedIndicator.enabled = equiped;
        }
    }

    public void SetWeaponDurabilityHint(bool isNew, bool isFragile)
    {
        if (IsFragileIndicator)
        {
            IsFragileIndicator.enabled = isFragile;
        }

        // The colour is set even when isFragile is false, so a reused cell loses any earlier
        // fragile tint.
        Foreground.color = !isFragile ? Color.white : FragileColorBlend;
        if (IsNewlyForgedIndicator)
        {
            IsNewlyForgedIndicator.enabled = isNew;
        }
    }
}
