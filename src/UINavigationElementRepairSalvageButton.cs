/// <summary>
/// Repair or salvage button cell that forwards each base Trigger, Selected and Deselected call to
/// its own event, passing itself. Mouse entry points the navigation controller's current index at
/// this cell before selecting it, and mouse exit deselects. A mouse click raises only OnCellClicked
/// and does not call Trigger.
/// </summary>
public class UINavigationElementRepairSalvageButton : UINavigationElement
{
	public delegate void CellClicked(UINavigationElementRepairSalvageButton cell);

	public delegate void CellDeselected(UINavigationElementRepairSalvageButton cell);

	public delegate void CellSelected(UINavigationElementRepairSalvageButton cell);

	public delegate void CellTriggered(UINavigationElementRepairSalvageButton cell);

	public event CellSelected OnCellSelected;

	public event CellDeselected OnCellDeselected;

	public event CellClicked OnCellClicked;

	public event CellTriggered OnCellTriggered;

	public override void Trigger()
	{
		base.Trigger();
		if (this.OnCellTriggered != null)
		{
			this.OnCellTriggered(this);
		}
	}

	public override void Deselected()
	{
		base.Deselected();
		if (this.OnCellDeselected != null)
		{
			this.OnCellDeselected(this);
		}
	}

	public override void Selected()
	{
		base.Selected();
		if (this.OnCellSelected != null)
		{
			this.OnCellSelected(this);
		}
	}

	public void OnMouseEnter()
	{
		if ((bool)NavController)
		{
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
		if (this.OnCellClicked != null)
		{
			this.OnCellClicked(this);
		}
	}
}
