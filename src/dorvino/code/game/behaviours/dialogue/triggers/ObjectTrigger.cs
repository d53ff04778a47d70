/*
 * Carries out object commands from dialogue, named by the first trigger parameter. They show, hide
 * or destroy this object, its first child, its parent or its renderers, with the IfNearPlayer
 * variants acting only when the player is close. Other commands play an animation, enable the
 * collider, make the dialogue single shot, send a message or lower a combat blocker. Names map to
 * indices in a static table, and unknown names do nothing. The animation command registers for the
 * Entity's events and keeps the parameters, so the completion callback can play an optional
 * follow-up animation and then unregister.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.triggers
{
    public class ObjectTrigger : MonoBehaviour, ITrigger
    {
        /// <summary>
        /// Maps each name to a case index for the switch in Trigger; a new command needs both an
        /// entry here and a matching case.
        /// </summary>
        static Dictionary<string, int> Functions = new Dictionary<string, int> { {"show_child", 0 }, { "show", 1 }, { "showSprite", 2 },
        {"hide", 3 }, { "hide_parent", 4 }, {"destroy", 5 }, {"destroyIfNearPlayer", 6 }, {"hideIfNearPlayer", 7 }, {"showIfNearPlayer", 8 },
            {"playAnim", 9 }, {"enableCollider", 10 }, { "disableInteraction", 11}, {"methodCall", 12 }, {"lower_blocker", 13}};

        string[] savedParams;
        Entity entity;

        public ObjectTrigger()
        {
        }

        public void Trigger(params string[] parameters)
        {
            // Kept for OnAnimationEvent; each call replaces them, so a later Trigger before an
            // animation completes changes the name compared there.
            savedParams = parameters;

            if (parameters.Length == 0)
            {
                DorvinoDebug.LogError("ObjectTrigger: expecting parameter");
            }

            Collider2D c = null;
            string function = parameters[0];

            if (Functions.TryGetValue(function, out var functionIndex))
            {
                switch (functionIndex)
                {
                    case 0:
                        // show child
                        transform.GetChild(0).gameObject.SetActive(true);
                        break;
                    case 1:
                        // show
                        gameObject.SetActive(true);
                        break;
                    case 2:
                        // show sprite
                        var renderer = GetComponent<SpriteRenderer>();
                        renderer.enabled = true;
                        break;

                    case 3:
                        // hide
                        gameObject.SetActive(false);
                        break;

                    // Deactivating the parent also hides this object and every sibling.
                    case 4:
                        // hide parent
                        transform.parent.gameObject.SetActive(false);
                        break;

                    case 5:
                        // destroy
                        Destroy(gameObject);
                        break;

                    // Nearness is a circle of radius 5 around this object, tested against the
                    // Player layer only; cases 7 and 8 use the same test.
                    case 6:
                        // destroy if near player
                        c = Physics2D.OverlapCircle(transform.position, 5f, (1 << LayerMask.NameToLayer("Player")));
                        if (c)
                        {
                            Destroy(gameObject);
                        }
                        break;

                    case 7:
                        // hide if near player
                        c = Physics2D.OverlapCircle(transform.position, 5f, (1 << LayerMask.NameToLayer("Player")));
                        if (c)
                        {
                            gameObject.SetActive(false);
                        }
                        break;

                    // Unlike case 1, this only switches on a Renderer on this object and leaves
                    // the GameObject's active state unchanged.
                    case 8:
                        // show if near player
                        c = Physics2D.OverlapCircle(transform.position, 5f, (1 << LayerMask.NameToLayer("Player")));

                        if (c)
                        {
                            Renderer objectRenderer = gameObject.GetComponent<Renderer>();
                            if (objectRenderer != null)
                            {
                                objectRenderer.enabled = true;
                            }
                        }
                        break;

                    // Parameter [1] names the animation to play; an optional non-empty [2] names
                    // one to play once [1] completes.
                    case 9: // play animation

                        string animationName = parameters[1];

                        entity = gameObject.GetComponent<Entity>();
                        entity.RegisterForEvents(OnAnimationEvent);

                        DorvinoEventsHelper.ChangeAnimation(entity, animationName);

                        break;

                    case 10:
                        // enable collider
                        var collider = gameObject.GetComponent<Collider2D>();
                        collider.enabled = true;
                        break;

                    case 11:
                        // disable interaction, set single shot dialogue engcounter

                        var dialogueEncounter = GetComponent<DialogueEncounter>();
                        dialogueEncounter.SingleShotInteraction = true;

                        break;

                    // SendMessage uses Unity's default RequireReceiver, so a name that no
                    // component on this object implements logs an error.
                    case 12:
                        // method call
                        string methodName = parameters[1];
                        gameObject.SendMessage(methodName);

                        break;

                    case 13:
                        // remove blocker

                        // note: this assumes a blocker component is accompanying this trigger

                        var blocker = GetComponent<CombatBlocker>();
                        blocker.Lower();

                        break;

                }
            }
        }

        private void OnAnimationEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            switch (eventId)
            {
                case DorvinoEvents.AnimationEvent:
                    AnimationEventArgs e = (eventArgs as AnimationEventArgs);
                    // Only completion of the animation named in savedParams[1] counts; other
                    // events, and completions of other animations, are ignored.
                    if (e.AnimationEvent == "Complete" && e.AnimationName == savedParams[1])
                    {
                        if (savedParams.Length >= 3 && !string.IsNullOrEmpty(savedParams[2]))
                        {
                            DorvinoEventsHelper.ChangeAnimation(entity, savedParams[2], true );
                        }

                        // Unregistering waits one frame in a coroutine, so it runs outside the
                        // event callback currently executing.
                        StartCoroutine(UnregisterEntity());
                    }
                    break;
                default: break;
            }
        }

        IEnumerator UnregisterEntity()
        {
            yield return null;
            entity.UnregisterFromEvents(OnAnimationEvent);
            entity = null;
        }
    }
}
