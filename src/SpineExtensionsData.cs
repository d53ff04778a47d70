using Spine.Unity;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

[RequireComponent(typeof(SkeletonAnimation))]
public class SpineExtensionsData : DorvinoComponent
{
  [Header("Animation Optimizations")]
  public bool disableOffScreen;

  [HideInInspector]
  public SkeletonAnimation Skeleton { get; private set; }

  private Renderer myRenderer;

  public void Awake()
  {
    Skeleton = GetComponent<SkeletonAnimation>();
    myRenderer = GetComponent<Renderer>();
    // The skeleton stays off until the first Update checks visibility.
    Skeleton.enabled = false;
  }

  public void Update()
  {
    // With disableOffScreen set, the skeleton animates only while its renderer is visible to some camera.
    Skeleton.enabled = !disableOffScreen || myRenderer.isVisible;
  }
}
