/*
 * At Start, adds the current map's first environment tag to FetchTargetTags, so the striga's fetch
 * targets include its environment. Without map data or a tag, the list stays as set.
 */
namespace dorvino.code.game.behaviours
{
  using engine;
  using engine.systems;
  using game.combat;
  using game.combat.datatypes;
  using game.utils;
  using Spine.Unity;
  using UnityEngine;

  /// <summary>
  /// Component used by the striga enemy
  /// </summary>
  public class StrigaBehaviour : DorvinoBehaviour
  {
    public GameObject EnemyBone;
    public TagList FetchTargetTags;

    public bool AddEnvironmentTypeTag = true;
    /// <summary>
    /// A single slot, so only the first environment tag is read.
    /// </summary>
    private string[] environmentTags = new string[1];

    private void Start()
    {

      if (DorvinoGame.CurrentGame != null && DorvinoGame.CurrentGame.MapTransition != null && DorvinoGame.CurrentGame.MapTransition.CurrentMapData != null)
      {
        DorvinoGame.CurrentGame.MapTransition.CurrentMapData.EnvironmentTag.GetTagsList(environmentTags);
      }

      if (environmentTags != null && environmentTags[0] != null)
      {
        FetchTargetTags = FetchTargetTags.Union(environmentTags);
      }
    }
  }
}
