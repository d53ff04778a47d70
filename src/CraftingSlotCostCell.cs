/*
 * Holds the cost icon and cost text of a crafting slot, assigned in the inspector.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CraftingSlotCostCell: MonoBehaviour {
    public Image CostThumbnail;
    public TextMeshProUGUI CostText;

}
