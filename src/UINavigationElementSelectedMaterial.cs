/*
 * Material slot cell that can show a chosen item with a checkmark, or be locked. Locking makes it
 * non-interactable, after which mouse input and the Selected, Deselected and Clicked events are
 * ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.game.items;

public class UINavigationElementSelectedMaterial : UINavigationElement
{
	public delegate void CellClicked(UINavigationElementSelectedMaterial cell);

	public delegate void CellDeselected(UINavigationElementSelectedMaterial cell);

	public delegate void CellSelected(UINavigationElementSelectedMaterial cell);

	public Image Thumbnail;

	public Image Checkmark;

	public Image Lockmark;

	public Item RepresentedItem;

	public Sprite MaterialSelectedBackground;

	public Sprite CellLockedBackground;

	public event CellSelected OnCellSelected;

	public event CellDeselected OnCellDeselected;

	public event CellClicked OnCellClicked;

	public void OnMouseEnter()
	{
		if (isInteractable)
		{
			Selected();
		}
	}

	public void OnMouseExit()
	{
		if (isInteractable)
		{
			Deselected();
		}
	}

	public void OnMouseClick()
	{
		if (isInteractable && this.OnCellClicked != null)
		{
			this.OnCellClicked(this);
		}
	}

	public override void Deselected()
	{
		base.Deselected();
		if (isInteractable && this.OnCellDeselected != null)
		{
			this.OnCellDeselected(this);
		}
	}

	public void MaterialSelected(Item Item)
	{
		RepresentedItem = Item;
		Thumbnail.gameObject.SetActive(true);
		Thumbnail.sprite = Item.UISprite;
		// Swapping UnSelectedBackground makes later deselects show the material-selected
		// background.
		UnSelectedBackground = MaterialSelectedBackground;
		Checkmark.gameObject.SetActive(true);
	}

	/// <summary>
	/// Lockmark is optional. The locked background is written directly, and clearing isInteractable
	/// stops the mouse handlers and events from then on.
	/// </summary>
	public void SetLocked()
	{
		if (Lockmark != null)
		{
			Lockmark.gameObject.SetActive(true);
		}
		BackgroundImage.sprite = CellLockedBackground;
		isInteractable = false;
	}

	public override void Selected()
	{
		// base.Selected still runs when the cell is not interactable; only the event is gated.
		base.Selected();
		if (isInteractable && this.OnCellSelected != null)
		{
			this.OnCellSelected(this);
		}
	}
}
