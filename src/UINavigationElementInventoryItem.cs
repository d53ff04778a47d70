/*
 * Inventory grid cell that shows an item's status (equipped, quest, unavailable, newly forged,
 * fragile, stack count) and reports clicks, hover, selection and deselection to subscribers
 * through events that carry the cell and, for most of them, its ItemID. A click raises
 * OnCellClicked first and then, when ClickAutoSelects is true, runs Selected, which raises
 * OnCellSelected. isEquiped keeps the last equipped flag so that Deselected can reapply the
 * equipped or unselected background after base.Deselected has run. ItemCount decides both whether
 * the count text shows and which selection sprite is used.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using dorvino.code.game.scriptableobjects.crafting;
using dorvino.code.game.user_data;

public class UINavigationElementInventoryItem : UINavigationElement
{
    public delegate void CellClicked(UINavigationElementInventoryItem cell, string ItemID);

    public delegate void CellDeselected(UINavigationElementInventoryItem cell, string ItemID);

    public delegate void CellMouseEntered(UINavigationElementInventoryItem cell);

    public delegate void CellMouseExit(UINavigationElementInventoryItem cell);

    public delegate void CellSelected(UINavigationElementInventoryItem cell, string ItemID);

    [Header("Inventory Specifics")] 
    public GameObject SelectionIndicator;

    public GameObject HoverIndicator;

    public Sprite SingleItemSelectedBackground;

    public Sprite ItemIsEquipedBackground;

    public Image ItemIsEquipedIndicator;

    public Image IsQuestItemIndicator;

    public Image ItemIsNotAvailableIndicator;

    public Image IsNewlyForgedIndicator;

    public Image IsFragileIndicator;

    public Color FragileColorBlend = new Color(1f, 0.3254717f, 0.3254717f);

    public Image Foreground;

    public TextMeshProUGUI ItemCountText;

    [HideInInspector]
    public string ItemID;

    [HideInInspector]
    public Weapon Weapon;

    [HideInInspector]
    public WeaponDefinition WeaponDefinition;

    public ItemType RepresentedItemType;

    public bool SupportDoubleClickSelection;
    
    public bool ClickAutoSelects = true;
    
    protected bool isEquiped = false;
    
    private bool isAvailable = true;
    
    private bool isQuestItem = false;
    
    /// <summary>
    /// Defaults to 1, which counts as a single item: the count text stays hidden and the
    /// single-item selection sprite is used.
    /// </summary>
    protected int ItemCount = 1;
    
    protected Image SelectionImage;

    public event CellClicked OnCellClicked;

    public event CellSelected OnCellSelected;

    public event CellDeselected OnCellDeselected;

    public event CellMouseEntered OnCellMouseEntered;

    public event CellMouseExit OnCellMouseExit;

    public void UpdateAvailableState(bool available)
    {
        isAvailable = available;
        ItemIsNotAvailableIndicator.enabled = !available;
    }
    
    public void UpdateIsQuestItemState(bool questItem)
    {
        isQuestItem = questItem;
        IsQuestItemIndicator.enabled = questItem;
    }

    public void UpdateEquipedState(bool equiped)
    {
        // Without the equipped indicator the method returns before storing isEquiped, so the flag
        // and the background both stay unchanged.
        if (ItemIsEquipedIndicator == null)
        {
            return;
        }

        isEquiped = equiped;
        ItemIsEquipedIndicator.enabled = equiped;
        BackgroundImage.sprite = !equiped ? UnSelectedBackground : ItemIsEquipedBackground;
    }

    public void SetWeaponDurabilityHint(bool isNew, bool isFragile)
    {
        if (IsFragileIndicator)
        {
            IsFragileIndicator.enabled = isFragile;
        }

        Foreground.color = !isFragile ? Color.white : FragileColorBlend;
        if (IsNewlyForgedIndicator)
        {
            IsNewlyForgedIndicator.enabled = isNew;
        }
    }

    public void OnMouseClick(BaseEventData data)
    {
        if (OnCellClicked != null)
        {
            OnCellClicked(this, ItemID);
        }

        if (ClickAutoSelects)
        {
            Selected();
        }
    }

    public void OnMouseEnter()
    {
        HoverIndicator.SetActive(value: true);
        if (OnCellMouseEntered != null)
        {
            OnCellMouseEntered(this);
        }
    }

    public void OnMouseExit()
    {
        HoverIndicator.SetActive(value: false);
        if (OnCellMouseExit != null)
        {
            OnCellMouseExit(this);
        }
    }

    public void SetItemCount(int count)
    {
        ItemCount = count;
        // The text is hidden for counts of 1 or less but is still updated, so a count of 3 shows
        // 3, while a count of 1 writes 1 into a hidden label.
        ItemCountText.enabled = (ItemCount > 1);
        ItemCountText.text = ItemCount.ToString();
    }

    public override void Deselected()
    {
        base.Deselected();
        ItemCountText.color = UnselectedTextColor;
        if ((bool)SelectionIndicator)
        {
            SelectionIndicator.SetActive(value: false);
        }

        if (OnCellDeselected != null)
        {
            OnCellDeselected(this, ItemID);
        }
        // Called last so the background ends on ItemIsEquipedBackground for an equipped item or on
        // UnSelectedBackground otherwise, whatever sprite it held before.
        UpdateEquipedState(isEquiped);
    }

    public override void Selected()
    {
        base.Selected();
        if ((bool)SelectionIndicator)
        {
            SelectionIndicator.SetActive(value: true);
        }
        
        // The Image on SelectionIndicator is looked up once, on the first selection, and cached
        // for later calls.
        if (SelectionImage == null)
        {
            SelectionImage = SelectionIndicator.GetComponent<Image>();
        }

        // Example: an ItemCount of 1 picks SingleItemSelectedBackground, and an ItemCount of 4
        // picks SelectedBackground.
        SelectionImage.sprite = ItemCount <= 1 ? SingleItemSelectedBackground : SelectedBackground;
        ItemCountText.color = SelectedTextColor;
        
        if (OnCellSelected != null)
        {
            OnCellSelected(this, ItemID);
        }
    }
}
