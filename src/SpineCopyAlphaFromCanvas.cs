/*
 * Each frame, in the editor too, copies the CanvasGroup alpha onto the sibling SkeletonGraphic
 * color while keeping its RGB, so the skeleton fades with the group.
 */
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Component used by the player only
/// </summary>
[ExecuteInEditMode]
public class SpineCopyAlphaFromCanvas : MonoBehaviour
{
  public CanvasGroup canvasGroup;
  SkeletonGraphic skeleton;

  private void Awake()
  {
    skeleton = GetComponent<SkeletonGraphic>();
  }

  void Update()
  {
    if (canvasGroup == null)
    {
      return;
    }

    if (skeleton)
    {
      Color c = skeleton.color;
      c.a = canvasGroup.alpha;
      skeleton.color = c;
    }
  }
}
