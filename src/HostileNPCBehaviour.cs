/*
 * Holds a character inert until Trigger is called, which hides the dialogue encounter found under
 * the parent and then acts on the first parameter. fight shows the health bar if one is present,
 * moves the object to the Enemy layer, enables character state, behaviour tree and movement, and
 * starts the parent combat encounter. die moves it to the Enemy layer and forces a kill. forfeit
 * does nothing beyond hiding the dialogue. All references are gathered in Start, so Trigger relies
 * on Start having run.
 */
using UnityEngine;
using dorvino.code.engine.UI;
using NodeCanvas.Framework;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.behaviours.dialogue.actors;
using dorvino.code.game.utils;
using dorvino.code.game.combat;
using dorvino.code.engine;

public class HostileNPCBehaviour : DorvinoBehaviour, ITriggeredActor
{
    private NodeCanvas.BehaviourTrees.BehaviourTreeOwner behaviourTree;
    private dorvino.code.game.behaviours.CharacterState charState;
    private dorvino.code.game.behaviours.CharacterStats charStats;
    private dorvino.code.game.behaviours.dialogue.DialogueEncounter dialogueEncounter;
    private dorvino.code.game.combat.CombatEncounter combatEncounter;
    private dorvino.code.engine.UI.ShowBossHealthBarOnStart healthBar;

    void Start()
    {
        this.behaviourTree = GetComponent<NodeCanvas.BehaviourTrees.BehaviourTreeOwner>();
        this.charState = GetComponent<dorvino.code.game.behaviours.CharacterState>();
        this.charStats = GetComponent<dorvino.code.game.behaviours.CharacterStats>();
        this.healthBar = GetComponent<dorvino.code.engine.UI.ShowBossHealthBarOnStart>();
        // The search starts at the parent, so the dialogue encounter can sit on a sibling object;
        // the object must have a parent.
        this.dialogueEncounter = this.transform.parent.GetComponentInChildren<dorvino.code.game.behaviours.dialogue.DialogueEncounter>();
        this.combatEncounter = this.GetComponentInParent<dorvino.code.game.combat.CombatEncounter>();
    }

    public void Trigger(params string[] parameters)
    {
        dialogueEncounter.gameObject.SetActive(false);

        // parameters needs at least one entry; any value other than the three cases leaves only
        // the dialogue hidden.
        switch (parameters[0])
        {
            case "fight":
            {
                if (this.healthBar)
                    this.healthBar.enabled = true;
                this.gameObject.layer = LayerMask.NameToLayer("Enemy");
                this.charState.enabled = true;
                this.behaviourTree.enabled = true;
                this.entity.MovementEnable(true);
                this.combatEncounter.StartCombat();
            }
            break;
            case "forfeit":
            {
            }
            break;
            case "die":
            {
                this.gameObject.layer = LayerMask.NameToLayer("Enemy");
                this.charStats.ForceKillEnemy();
			}
            break;
        }

    }



}
