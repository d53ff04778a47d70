/*
 * A crafting slot cell that tracks three states: locked, unlocked and filled. It chooses among
 * five background sprites from those states and from whether it is selected. Selection,
 * deselection and clicks reach listeners through events. RepresentedComponent and
 * RepresentedItemID are public for outside code to set. CellFilled only sets the flag and
 * indicator, while CellCleared resets both references as well. ReturnToDefaultState rebuilds the
 * slot's state from RepresentedSlotType. Start applies an unlocked state chosen in the inspector.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Cursor = UnityEngine.Cursor;
using dorvino.code.game;
using dorvino.code.game.items;
using dorvino.code.game.scriptableobjects;

public class UINavigationElementCraftingComponentsType : UINavigationElement
{
    public delegate void CellSelected(UINavigationElementCraftingComponentsType cell);
    public delegate void CellDeselected(UINavigationElementCraftingComponentsType cell);
    public delegate void CellClicked(UINavigationElementCraftingComponentsType cell);

    public event CellSelected OnCellSelected;
    public event CellDeselected OnCellDeselected;
    public event CellClicked OnCellClicked;



    /// <summary>
    /// Decides which branch of ReturnToDefaultState runs, and so whether the slot comes back locked
    /// or unlocked.
    /// </summary>
    public RepresentedSlotType RepresentedSlotType;
    public ComponentType ComponentType;
    public Image ComponentThumbnail;
    public GameObject LockedIndicator;
    public GameObject UnlockedIndicator;
    public GameObject HoverIndicator;
    public GameObject FilledIndicator;
    public Sprite LockedSelectedBackground;
    public Sprite LockedUnselectedBackground;
    public Sprite UnlockedSelectedBackground;
    public Sprite UnlockedUnselectedBackground;
    public Sprite SlotFilledBackground;
    public AnvilUpgradesTypes AnvilUpgradeType;

    [HideInInspector]
    public string RepresentedItemID;
    [HideInInspector]
    public Item RepresentedComponent;
    /// <summary>
    /// Defaults to locked. Start calls Unlock when the inspector clears this, so the indicators and
    /// sprite match.
    /// </summary>
    public bool IsLocked = true;
    [HideInInspector]
    public bool isFilled = false;



    void Start()
    {
        if (!IsLocked)
        {
            Unlock();
        }
    }

    public override void Deselected()
    {
        base.Deselected();

        OnCellDeselected?.Invoke(this);

        // The filled sprite is used only for unlocked slots. A locked slot that is filled still
        // shows the locked sprite.
        if (IsLocked)
        {
            BackgroundImage.sprite = LockedUnselectedBackground;
        }
        else
        {
            BackgroundImage.sprite = isFilled ? SlotFilledBackground : UnlockedUnselectedBackground;
        }
    }

    public void Unlock()
    {
        IsLocked = false;
        if (LockedIndicator)
        {
            LockedIndicator.SetActive(false);
        }
        if (UnlockedIndicator)
        {
            UnlockedIndicator.SetActive(true);
        }
        // Reads the base isSelected, so unlocking a selected slot keeps its selected look.
        // isFilled is not considered, so a filled slot shows an unlocked sprite until the next
        // Deselected.
        BackgroundImage.sprite = isSelected ? UnlockedSelectedBackground : UnlockedUnselectedBackground;
    }

    public override void Selected()
    {
        base.Selected();

        OnCellSelected?.Invoke(this);

        // Selection ignores isFilled. A selected filled slot shows UnlockedSelectedBackground, and
        // Deselected restores SlotFilledBackground.
        if (IsLocked)
        {
            BackgroundImage.sprite = LockedSelectedBackground;
        }
        else
        {
            BackgroundImage.sprite = UnlockedSelectedBackground;
        }
    }


    public void OnMouseEnter()
    {
        // A selected cell gets no hover indicator. OnMouseExit and OnMouseClick both hide it
        // again.
        if(!isSelected)
        {
            HoverIndicator.SetActive(true);
        }
    }

    public void CellFilled()
    {
        isFilled = true;
        FilledIndicator.SetActive(true);
    }

    public void CellCleared()
    {


        // The background is recomputed from lock and selection state, because the filled sprite no
        // longer applies.
        if (IsLocked)
        {
            BackgroundImage.sprite = isSelected ? LockedSelectedBackground : LockedUnselectedBackground;
        }
        else
        {
            BackgroundImage.sprite = isSelected ? UnlockedSelectedBackground : UnlockedUnselectedBackground;
        }
        isFilled = false;
        FilledIndicator.SetActive(false);
        // Clearing both references keeps a cleared slot from still reporting its old item to code
        // that reads them.
        RepresentedComponent = null;
        RepresentedItemID = string.Empty;
    }


    public void OnMouseExit()
    {
        HoverIndicator.SetActive(false);
    }

    public void OnMouseClick()
    {
        HoverIndicator.SetActive(false);
        OnCellClicked?.Invoke(this);
    }


    /// <summary>
    /// The reset starts from locked and unselected, then each case adjusts. Only ComponentUnlocked
    /// ends unlocked, with the unlocked sprite. AnvilUpgrade and SkillLevel_1 hide both indicators
    /// but stay locked. ComponentLocked and DefaultSkillLevel show the locked indicator. isSelected
    /// is written directly, so no deselection events fire. isFilled, FilledIndicator and
    /// HoverIndicator are left untouched. Any other enum value changes neither indicator.
    /// </summary>
    public void ReturnToDefaultState()
    {
        IsLocked = true;
        isSelected = false;
        BackgroundImage.sprite = LockedUnselectedBackground;
        switch (RepresentedSlotType)
        {
            case RepresentedSlotType.RepresentedSlotTypeAnvilUpgrade:
                if(LockedIndicator)
                {
                    LockedIndicator.SetActive(false);
                }
                if (UnlockedIndicator)
                {
                    UnlockedIndicator.SetActive(false);
                }
                break;
            case RepresentedSlotType.RepresentedSlotTypeComponentUnlocked:
                IsLocked = false;
                BackgroundImage.sprite = UnlockedUnselectedBackground;
                if (LockedIndicator)
                {
                    LockedIndicator.SetActive(false);
                }
                if (UnlockedIndicator)
                {
                    UnlockedIndicator.SetActive(false);
                }
                break;
            case RepresentedSlotType.RepresentedSlotTypeComponentLocked:
                if (LockedIndicator)
                {
                    LockedIndicator.SetActive(true);
                }
                if (UnlockedIndicator)
                {
                    UnlockedIndicator.SetActive(false);
                }
                break;
            case RepresentedSlotType.RepresentedSlotTypeDefaultSkillLevel:
                if (LockedIndicator)
                {
                    LockedIndicator.SetActive(true);
                }
                if (UnlockedIndicator)
                {
                    UnlockedIndicator.SetActive(false);
                }
                break;
            case RepresentedSlotType.RepresentedSlotTypeSkillLevel_1:
                if (LockedIndicator)
                {
                    LockedIndicator.SetActive(false);
                }
                if (UnlockedIndicator)
                {
                    UnlockedIndicator.SetActive(false);
                }
                break;
        }
    }
}
