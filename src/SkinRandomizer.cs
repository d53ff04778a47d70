/*
 * Picks one skin name at random on start and layers it onto the skeleton's current skin. ResetSkin
 * restores the "default" skin with the same choice on top, unless the component is marked as an
 * attachment.
 */
using UnityEngine;
using Spine.Unity;
using dorvino.libs.yagaspineextensions;
[RequireComponent(typeof(SkeletonAnimation))]

public class SkinRandomizer : MonoBehaviour
{
    public string[] skins;
    SkeletonAnimation skeleton;
    string savedSkin;
    [SerializeField]
    private bool isAttachment = false;

    // Start is called before the first frame update
    void Start()
    {
        skeleton = GetComponent<SkeletonAnimation>();

        // The int overload of Random.Range excludes the upper bound, so the index runs from 0 to
        // skins.Length - 1.
        var randomIndex = Random.Range(0, skins.Length);
        savedSkin = skins[randomIndex];
        ApplySavedSkin();

    }

    public void ApplySavedSkin()
    {
        skeleton.skeleton.SetSkinAdditive(savedSkin);
    }
    public void ResetSkin()
    {
        if (!isAttachment)
        {
            skeleton.skeleton.SetSkinAbsolute("default");
            skeleton.skeleton.SetSkinAdditive(savedSkin);
        }
    }
}
