/*
 * A weapon blueprint cell. Selection also recolors BlueprintName and raises OnCellSelected or
 * OnCellDeselected. A mouse entering the cell points the NavController's current index at the cell
 * and then selects it, leaving deselects it, and OnMouseClick raises OnCellClicked without
 * changing selection.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.game.scriptableobjects.crafting;

public class UINavigationElementBlueprint : UINavigationElement
{
    public delegate void CellSelected(UINavigationElementBlueprint cell);
    public delegate void CellDeselected(UINavigationElementBlueprint cell);
    public delegate void CellClicked(UINavigationElementBlueprint cell);

    public Image BlueprintThumbnail;
    public TextMeshProUGUI BlueprintName;
    public RectTransform LayoutGroupRect;

    [HideInInspector]
    public WeaponDefinition WeaponDefinition;
    public float SizeIncrease = 1.5f;

    Vector2 initialSize;
    RectTransform rectTransform;

    DG.Tweening.Tween tween;

    public event CellSelected OnCellSelected;
    public event CellDeselected OnCellDeselected;
    public event CellClicked OnCellClicked;

    public void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        initialSize = rectTransform.sizeDelta;
    }

    public override void Deselected()
    {
        base.Deselected();

        // Runs even when base returned early for a non-interactable element, so the name color and
        // the event do not follow isInteractable.
        BlueprintName.color = UnselectedTextColor;
        if (OnCellDeselected != null)
        {
            OnCellDeselected(this);
        }
    }

    public override void Selected()
    {
        base.Selected();
        BlueprintName.color = SelectedTextColor;
        if (OnCellSelected != null)
        {
            OnCellSelected(this);
        }
    }

    public void OnMouseEnter()
    {
        if (NavController)
        {
            // The controller is updated before Selected, so its current index already points at
            // this cell when the selection callbacks run.
            NavController.UpadeUIForMouseOverSelection();
            NavController.UpdateCurrentIndexWithElement(this);
        }

        Selected();
    }

    public void OnMouseExit()
    {
        Deselected();
    }

    public void OnMouseClick()
    {
        if (OnCellClicked != null)
        {
            OnCellClicked(this);
        }
    }
}
