/*
 * Base class for navigable menu items. Selected and Deselected swap the background sprite and text
 * colors, set isSelected and then fire the matching callback; both do nothing while isInteractable
 * is false. PreviousOption and NextOption only play the menu-move sound, and LeftPressed,
 * RightPressed and Trigger are empty hooks, so subclasses override these to give an element its
 * behaviour. The text setters route a key through an I2 Localize component when one is present.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.game;
using dorvino.code.game.enums;
using dorvino.code.game.utils;

public class UINavigationElement : MonoBehaviour
{
    public delegate void SelectedCallback(UINavigationElement navElement);
    public delegate void DeselectedCallback(UINavigationElement navElement);

    public Sprite SelectedBackground;
    public Sprite UnSelectedBackground;
    public Sprite DisabledBackground;

    public Color SelectedTextColor;
    public Color UnselectedTextColor;

    public Color SelectedSecondaryTextColor;
    public Color UnselectedSecondaryTextColor;

    public Image BackgroundImage;
    public TextMeshProUGUI DisplayedText;
    public TextMeshProUGUI DisplayedSecondaryText;

    public bool IsHidden;

    [HideInInspector]
    public bool isSelected;

    /// <summary>
    /// Index of the sub-option currently chosen inside this element; subclasses such as the
    /// blueprint row move and clamp it.
    /// </summary>
    [HideInInspector]
    public int CurrentSubcategoryIndex;

    [HideInInspector]
    public UINavigationController NavController;

    /// <summary>
    /// While false, Selected and Deselected return early, so isSelected, visuals and callbacks stay
    /// unchanged.
    /// </summary>
    [HideInInspector]
    public bool isInteractable = true;

    public bool isNavigationOnly;

    public SelectedCallback SelectedStateCallback;
    public DeselectedCallback DeselectedStateCallback;
    [Strings.DorvinoProperty("dorvino.code.game.Strings+LocalizedKeys.Values")]
    public string DescriptionLocalizationID;

    public virtual void Selected()
    {
        if (!isInteractable)
        {
            return;
        }

        isSelected = true;

        if (BackgroundImage)
        {
            BackgroundImage.sprite = SelectedBackground;
        }

        if (DisplayedText)
        {
            DisplayedText.color = SelectedTextColor;
        }

        if (DisplayedSecondaryText)
        {
            DisplayedSecondaryText.color = SelectedSecondaryTextColor;
        }

        // Fired after the visuals are updated, so the handler sees the new state.
        if (SelectedStateCallback != null)
        {
            SelectedStateCallback(this);
        }
    }

    public virtual void Deselected()
    {
        if (!isInteractable)
        {
            return;
        }

        isSelected = false;

        if (BackgroundImage)
        {
            BackgroundImage.sprite = UnSelectedBackground;
        }

        if (DisplayedText)
        {
            DisplayedText.color = UnselectedTextColor;
        }

        if (DisplayedSecondaryText)
        {
            DisplayedSecondaryText.color = UnselectedSecondaryTextColor;
        }

        if (DeselectedStateCallback != null)
        {
            DeselectedStateCallback(this);
        }
    }

    /// <summary>
    /// Overrides that do not call base play no sound, as in the arrows-selection element.
    /// </summary>
    public virtual void PreviousOption()
    {
        DorvinoEventsHelper.PostUISoundEvent(UISfx.MenuMove);
    }

    public virtual void NextOption()
    {
        DorvinoEventsHelper.PostUISoundEvent(UISfx.MenuMove);
    }

    public virtual void LeftPressed()
    {

    }

    public virtual void RightPressed()
    {

    }

    public virtual void Trigger()
    {

    }

    /// <summary>
    /// With a Localize component the argument is treated as a localization term; without one it is
    /// written as literal text. If DisplayedText is null, nothing happens.
    /// </summary>
    public void SetTextKey(string textKey)
    {
        if (DisplayedText != null)
        {
            Localize DisplayedTextTranslation = DisplayedText.GetComponent<Localize>();

            if (DisplayedTextTranslation != null)
            {
                DisplayedTextTranslation.SetTerm(textKey);
            }
            else
            {
                DisplayedText.text = textKey;
            }
        }
    }

    public void SetSecondaryTextKey(string textKey)
    {
        if (DisplayedSecondaryText != null)
        {
            Localize DisplayedSecondaryTextTranslation = DisplayedSecondaryText.GetComponent<Localize>();

            if (DisplayedSecondaryTextTranslation != null)
            {
                DisplayedSecondaryTextTranslation.SetTerm(textKey);
            }
            else
            {
                DisplayedSecondaryText.text = textKey;
            }
        }
    }

    /// <summary>
    /// isSelected is not cleared when disabling, so re-enabling restores the selected sprite if the
    /// element was selected. Text colors are left as they are.
    /// </summary>
    public virtual void SetInteractable(bool value)
    {
        if (!value && BackgroundImage)
        {
            BackgroundImage.sprite = DisabledBackground;
        }
        else if (value && BackgroundImage)
        {
            BackgroundImage.sprite = isSelected ? SelectedBackground : UnSelectedBackground;
        }
        // Set after the sprite change, so the sprite updates even though Selected and Deselected
        // are blocked while the flag is false.
        isInteractable = value;
    }
}
