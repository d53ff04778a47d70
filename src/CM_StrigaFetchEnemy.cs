/*
 * Combat move that, during its "fly_in" animation, spawns a randomly chosen creature held on a
 * bone of the entity and then releases it into the scene as an active enemy. The entity has
 * GodMode on and its buffs removed from the start of the move until it ends or is canceled. On the
 * "fly_in" Start event a creature template is loaded asynchronously. The creature is spawned with
 * its AI, movement, colliders and animation disabled, and is attached to StrigaBehaviour.EnemyBone
 * at the end of the frame. The "Peak" event re-enables those parts and moves the creature under
 * the entity's parent. peakReached links the two paths so the release also happens when attachment
 * comes after Peak.
 */
using NodeCanvas.BehaviourTrees;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.content;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;

public class CM_StrigaFetchEnemy : CombatMoveScript
{
  private Entity fetchedEnemyEntity;
  private BehaviourTreeOwner fetchedEnemyBehaviourTree;
  private CharacterState fetchedEnemyCharState;
  private PathfinderBehaviour fetchedEnemyPathfindingBehaviour;
  private StrigaBehaviour strigaBehaviour;
  private CharacterStats strigaStats;
  private dorvino.code.game.behaviours.AnimationPlayback fetchedEnemyAnimPlayback;
  /// <summary>
  /// Set by the "fly_in" Peak event. AttachPostSpawn reads it to tell whether release is already
  /// due when the creature gets attached.
  /// </summary>
  private bool peakReached;

  public override void OnCombatMoveStart()
  {
    base.OnCombatMoveStart();
    strigaStats = sourceEntity.GetComponent<CharacterStats>();
    // GodMode stays on until OnCombatMoveEnd or OnCanceled, both of which null-check strigaStats
    // and turn it off.
    strigaStats.GodMode = true;
    BuffHolder buffHolder = sourceEntity.GetComponent<BuffHolder>();
    if (buffHolder)
      buffHolder.RemoveAllActiveBuffs();
  }

  public override void OnCombatMoveEnd()
  {
    base.OnCombatMoveEnd();
    if (strigaStats)
      strigaStats.GodMode = false;
  }

  public override void OnCanceled()
  {
    base.OnCanceled();
    if (strigaStats)
      strigaStats.GodMode = false;
  }

  public override void OnAnimationEvent(
    string animationName,
    string eventName,
    float floatParam,
    int intParam,
    string stringParam)
  {
    base.OnAnimationEvent(animationName, eventName, floatParam, intParam, stringParam);
    // When "fly_away" completes, "fly_in" is started, and its Start and Peak events drive the
    // fetch below.
    if (animationName == "fly_away" && eventName == "Complete")
      ChangeEntityAnimation("fly_in", false);
    if (animationName == "fly_in" && eventName == "Start")
    {
      // Reset for each fetch so a Peak from an earlier cycle does not count for this creature.
      peakReached = false;
      strigaBehaviour = sourceEntity.GetComponent<StrigaBehaviour>();
      List<DorvinoContent> assetsList = new List<DorvinoContent>();
      // Collects creature assets that match FetchTargetTags in the rarity range VeryCommon to
      // VeryRare. With no match, no creature is loaded or spawned.
      Globals.Content.Creatures.GetAssetsList(assetsList, strigaBehaviour.FetchTargetTags, null, Rarity.VeryCommon, Rarity.VeryRare);
      if (assetsList.Count == 0)
        return;
      // Loading is asynchronous, so the creature may be spawned after "Peak" has already fired; it is
      // then released once attached.
      assetsList[UnityEngine.Random.Range(0, assetsList.Count)].LoadTemplateAsync(enemyTemplate =>
      {
        if (enemyTemplate == null)
          return;
        DorvinoDebug.Log("Striga Fetched: " + enemyTemplate);
        // Spawned with no parent at the world origin; AttachPostSpawn moves it onto the bone.
        GameObject fetchedEnemy = enemyTemplate.Spawn(null, Vector3.zero);
        // The coroutine yields before doing anything, so the component fields assigned below are
        // already set when it resumes.
        this.StartCoroutine(this.AttachPostSpawn(fetchedEnemy));
        this.fetchedEnemyEntity = fetchedEnemy.GetComponent<Entity>();
        this.fetchedEnemyBehaviourTree = fetchedEnemy.GetComponent<BehaviourTreeOwner>();
        this.fetchedEnemyCharState = fetchedEnemy.GetComponent<CharacterState>();
        this.fetchedEnemyPathfindingBehaviour = fetchedEnemy.GetComponent<PathfinderBehaviour>();
        this.fetchedEnemyAnimPlayback = fetchedEnemy.GetComponent<dorvino.code.game.behaviours.AnimationPlayback>();
        EntityDeath entityDeath = fetchedEnemy.GetComponent<EntityDeath>();
        // The fetched creature grants no XP and drops no loot when killed.
        if (entityDeath)
        {
          entityDeath.AwardXP = false;
          entityDeath.DropLoot = null;
        }
        // Everything that lets the creature move, collide, animate or run its AI is turned off
        // while it hangs from the bone. ReleaseFetchedEnemy turns each of these back on.
        if (this.fetchedEnemyAnimPlayback)
          this.fetchedEnemyAnimPlayback.enabled = false;
        if (this.fetchedEnemyEntity)
        {
          this.fetchedEnemyEntity.MovementEnable(false);
          this.fetchedEnemyEntity.CollidersEnable(false);
        }
        if (this.fetchedEnemyBehaviourTree)
          this.fetchedEnemyBehaviourTree.enabled = false;
        if (this.fetchedEnemyCharState)
          this.fetchedEnemyCharState.enabled = false;
        if (this.fetchedEnemyPathfindingBehaviour)
          this.fetchedEnemyPathfindingBehaviour.enabled = false;
      });
    }
    if (animationName == "fly_in" && eventName == "Peak")
    {
      peakReached = true;
      ReleaseFetchedEnemy();
    }
  }

  /// <summary>
  /// Undoes the disabling done at spawn and reapplies each SkinRandomizer's saved skin. It then
  /// moves the creature from the bone to the entity's own parent, so the creature no longer follows
  /// the entity.
  /// </summary>
  private void ReleaseFetchedEnemy()
  {
    {
      if (fetchedEnemyAnimPlayback)
        fetchedEnemyAnimPlayback.enabled = true;
      if (fetchedEnemyEntity)
      {
        fetchedEnemyEntity.MovementEnable(true);
        fetchedEnemyEntity.CollidersEnable(true);
        foreach (SkinRandomizer skinRandomizer in fetchedEnemyEntity.GetComponents<SkinRandomizer>())
          skinRandomizer.ApplySavedSkin();
        fetchedEnemyEntity.transform.parent = sourceEntity.transform.parent;
      }
      if (fetchedEnemyCharState)
        fetchedEnemyCharState.enabled = true;
      if (fetchedEnemyPathfindingBehaviour)
        fetchedEnemyPathfindingBehaviour.enabled = true;
      if (fetchedEnemyBehaviourTree)
        fetchedEnemyBehaviourTree.enabled = true;
    }
  }

  private IEnumerator AttachPostSpawn(GameObject go)
  {
    // Attachment waits until the end of the frame in which the load callback ran, instead of
    // happening inside the callback.
    yield return new WaitForEndOfFrame();
    go.transform.parent = strigaBehaviour.EnemyBone.transform;
    go.transform.localPosition = Vector3.zero;
    // If Peak already fired, its release ran before this reparenting to the bone. The release is
    // repeated so the creature moves off the bone again.
    if (peakReached)
      ReleaseFetchedEnemy();
  }
}
