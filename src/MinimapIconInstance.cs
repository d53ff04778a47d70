/*
 * Holds the data for one minimap icon: its source object and Entity, flags for following and
 * recycling, and the Image on this object, cached in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine;

public class MinimapIconInstance : MonoBehaviour
{
    public GameObject source;
    public Entity sourceEntity;
    public bool UpdatePositionWithSource;
    public bool RecycleIfSourceDies;

    public bool drawOverFog = false;

    [HideInInspector]
    public Image mainImage;

    private void Awake()
    {
        mainImage = GetComponent<Image>();
    }
}
