/*
 * Lists sprites using the resource-library base.
 */
using AssetBundles;
using UnityEngine;

namespace dorvino.code.game.scriptableobjects
{
    [System.Serializable]
    public class SpritesLibrary : ResourceContentTypeLibrary<Sprite>
    {
    }
}
