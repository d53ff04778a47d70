using UnityEngine;

public class PrefabNestingTool : MonoBehaviour
{
    // the blockouts that will replace the original prefabs
    [Header("Blockout Replace")]
    public GameObject[] blockouts;

    // the prefabs that will be replaced with this blockout
    public GameObject[] originalPrefabs;

    //nested prefab variant will made and stored in this path
    public string pathToStoreVariantsAt = "Assets/";

    /// <summary>
    /// Plain string fields only; this component holds the values and does nothing with them itself.
    /// </summary>
    [Header("Tag Replacement")]
    public string tagToAdd = "corrupted_forest";
    public string tagToRemove = "forest";
}
