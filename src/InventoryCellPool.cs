/*
 * Keeps a hidden holder object under this component and fills it, a little at a time, with copies
 * of the inventory cell prefab so cells can be handed out without building many at once. Enabling
 * creates the holder if needed and starts the fill, disabling stops it, and GetCell restarts the
 * fill when idle before returning the first pooled child, or a new instance when the holder is
 * empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using dorvino.code.game.utils;

public class InventoryCellPool : MonoBehaviour
{
    public GameObject inventoryCell;
    public int poolCount;
    Transform holder;
    bool inventoryBeingStocked;

    public int minimumPool = 144;

    private void OnEnable()
    {
        if (holder == null)
        {
            GameObject go = new GameObject("holder");
            holder = go.transform;
            holder.parent = transform;
            // The holder is inactive, so pooled cells stay hidden and their components stay idle
            // while waiting.
            go.SetActive(false);
        }

        StartStocking();
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        // StopAllCoroutines can end the fill midway, so the flag must be reset here or
        // StartStocking would never run it again.
        inventoryBeingStocked = false;
    }

    int CountObjects()
    {
        int count = 0;
        count += DorvinoGame.CurrentGame.Player.Inventory.Hammers.Count;
        count += DorvinoGame.CurrentGame.Player.Inventory.Tools.Count;
        count += DorvinoGame.CurrentGame.Player.Inventory.GetInventoryItems(Globals.Content, dorvino.code.game.items.Item.ItemType.Magic).Count;
        count += DorvinoGame.CurrentGame.Player.Inventory.GetInventoryItems(Globals.Content, dorvino.code.game.items.Item.ItemType.Talisman).Count;
        count += DorvinoGame.CurrentGame.Player.Inventory.GetInventoryItems(Globals.Content, dorvino.code.game.items.Item.ItemType.Ore).Count;
        // Halves the total: with 10 hammers, 4 tools and 6 magic items the sum 20 becomes 10,
        // giving a target of 154 with the default minimum of 144.
        count /= 2;
        return count;
    }

    IEnumerator StockInventory()
    {
        inventoryBeingStocked = true;
        poolCount = minimumPool + CountObjects();
        Debug.Log("STARTIGN TO POOL");
        // Checks the live child count, so cells moved out of the holder get replaced on later
        // fills.
        while (holder.childCount < poolCount)
        {
            Instantiate(inventoryCell, holder);
            // Waits 0.01 to 0.1 seconds between cells, spreading the cost over many frames.
            float randWait = UnityEngine.Random.Range(0.01f, 0.1f);
            yield return new WaitForSeconds(randWait);
        }
        Debug.Log("!!!!! COMPLETING TO POOL " + poolCount);
        inventoryBeingStocked = false;
    }

    public void StartStocking()
    {
        if (!inventoryBeingStocked)
        {
            StartCoroutine(StockInventory());
        }
    }

    public GameObject GetCell() {
        StartStocking();
        if (holder.childCount > 0) {
            return holder.GetChild(0).gameObject;
        }
        GameObject go = Instantiate(inventoryCell);
        return go;
    }
}
