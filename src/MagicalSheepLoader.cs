/*
 * Each call passes the next entry of availableLocations to Spawn on the sheep object, advancing a
 * counter so successive calls use successive locations.
 */
using UnityEngine;
using dorvino.code.game.utils;

public class MagicalSheepLoader : MonoBehaviour
{
    public GameObject sheep;

    public Transform[] availableLocations;

    private int counter = 0;

    public void AddSheepToPen()
    {
        sheep.Spawn(availableLocations[counter++]);
    }
}
