/*
 * Sets the sibling skeleton's color to Tint on every update, in edit mode too.
 */
namespace dorvino.code.game.behaviours
{
  using engine;
  using Spine.Unity;
  using UnityEngine;

  [RequireComponent(typeof(SkeletonAnimation))]
  [ExecuteInEditMode]
  internal class SpineColorTint : DorvinoBehaviour
  {
    public Color Tint;
    private SkeletonAnimation skeleton;

    public override void GetReferences()
    {
      base.GetReferences();
      GetSkeleton();
    }

    private void GetSkeleton()
    {
      skeleton = GetComponent<SkeletonAnimation>();
    }

    public override void OnUpdate()
    {
      base.OnUpdate();

      // Fetches the skeleton again if GetReferences has not run yet.
      if (skeleton == null)
      {
        GetSkeleton();
      }
      skeleton.skeleton.SetColor(Tint);
    }
  }
}
