/*
 * Spawns a prefab that depends on quest state when the narrative's conditions hold, or a fallback
 * prefab while they do not. CheckAndLoad evaluates Condition plus every entry in ExtraConditions,
 * then calls LoadPrefab or LoadFallback. It is reached from the LevelGenerationCompleted
 * persistent event, from GetReferences when LoadOnAwake is set, from an InteractedWith self event,
 * and from a once-a-second retry coroutine when CheckLive is set. LoadPrefab replaces any fallback
 * instance, applies the conversation, parenting and facing options, and can destroy this loader.
 */
using System.Collections;
using System.Collections.Generic;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.components;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class QuestPrefabLoader : DorvinoBehaviour
    {
        public bool HideInDemo;
        public bool ParentInstance = true;
        
        public QuestStateCondition Condition;
        
        public List<QuestStateCondition> ExtraConditions;

        public bool OverwritePreserveState;
        public GameObject Prefab;
        public bool DestroyAfterSpawning;
        
        public bool CheckLive;
        public bool CheckOnInteractedWith;
        public bool LoadOnAwake;
        public bool DisableDialogueOnLoad;
        public bool DisableLeaveConversation = false;
        
        [Header("Facing")]
        public bool SetFacing;
        public Vector2 DesiredFacing;
        
        [Header("Fallback Spawn If Condition Not Met")]
        public GameObject FallbackPrefab;
        
        public string OverwriteConversation = string.Empty;
        private string UniqueName;
        /// <summary>
        /// Last object spawned by LoadPrefab or LoadFallback; because LoadFallback also sets it, it
        /// can hold the fallback.
        /// </summary>
        private GameObject instance;
        /// <summary>
        /// Non-null only while a fallback instance is out. LoadFallback uses it to keep to one
        /// spawn, and LoadPrefab recycles it.
        /// </summary>
        private GameObject fallbackInstance;
        
        /// <summary>
        /// The delegate is cached so each OnUpdate passes the same callback object, instead of
        /// converting the method group again every frame.
        /// </summary>
        private DorvinoBusSystem.FrameEventCallback OnLevelLoaded_cb;

        

        public override void GetReferences()
        {
            //it's better to keep this inside the method, so that it's able to
            // be turned off when runtime creating this object
            OnLevelLoaded_cb = OnLevelLoaded;
            UniqueName = "QuestPrefabLoader" + GetInstanceID();

            if (LoadOnAwake)
            {
                // Runs the full check at once; if the conditions fail and CheckLive is set, this
                // also starts the retry coroutine.
                OnLevelLoaded(null);
            }
        }


        public override void OnUpdate()
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            
            base.OnUpdate();
            
            
            if (Globals.Instance)
            {
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.LevelGenerationCompleted, UniqueName, OnLevelLoaded_cb);
            }
        }

        private bool CheckAndLoad()
        {
            var yesLoad = DorvinoGame.CurrentGame.Narrative.CheckQuestConditionValid(Condition);

            if (ExtraConditions != null && ExtraConditions.Count > 0)
            {
                foreach (var extraCondition in ExtraConditions)
                {
                    //the && operator aborts at the first false condition, so better go through this way
                    yesLoad &= DorvinoGame.CurrentGame.Narrative.CheckQuestConditionValid(extraCondition);
                }
            }
            
            if (yesLoad)
            {
                LoadPrefab();
            }
            else
            {
                // When the conditions fail, the fallback spawns once. Later failed checks under
                // CheckLive reuse the existing fallback.
                if (FallbackPrefab != null)
                {
                    LoadFallback();
                }
            }
            // True only when the main prefab was spawned. OnLevelLoaded and Check use it to decide
            // whether to keep retrying.
            return yesLoad;
        }


        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            // Each InteractedWith event runs a full check and, when the check passes, a fresh
            // spawn.
            if (CheckOnInteractedWith)
            {
                if(eventId == DorvinoEvents.InteractedWith)
                {
                    CheckAndLoad();

                }
            }
        }


        private void OnLevelLoaded(DorvinoEventArgs eventArgs)
        {
            bool valid = CheckAndLoad();
            if (!valid)
            {
                if (CheckLive)
                {
                    // Retries start only after a failed check, and only when CheckLive is set.
                    StartCoroutine(Check());
                }
            }
        }

        private IEnumerator Check()
        {
            bool loaded = false;
            // Checks at once and then every second until a check succeeds; failed rounds reuse the
            // single fallback.
            while (!loaded)
            {
                loaded = CheckAndLoad();
                yield return new WaitForSeconds(1);
            }
        }

        [ContextMenu("TestLoad")]
        public void TestLoadPrefab()
        {
            LoadPrefab();
            
            // Detaches the test spawn from any parent that ParentInstance gave it, which leaves it
            // at the scene root.
            instance.transform.parent = null;
        }

        public void LoadPrefab()
        {
            //load prefab and apply conversation
            if (Prefab == null)
            {
                DorvinoDebug.LogError("Someone wants to load an empty prefab: " + name);
                return;
            }

            // The fallback only stands in while the conditions fail.
            if (fallbackInstance != null)
            {
                fallbackInstance.Recycle();
                fallbackInstance = null;
            }

            instance = Prefab.Spawn(gameObject.transform.position);

            // Conversation overrides apply only when OverwriteConversation is non-empty. In that
            // case the instance must contain a DialogueEncounter somewhere under it.
            if (!OverwriteConversation.Equals(string.Empty))
            {
                dorvino.code.game.behaviours.dialogue.DialogueEncounter dlgEncounter = instance.GetComponentInChildren<dorvino.code.game.behaviours.dialogue.DialogueEncounter>();
                dlgEncounter.conversation = OverwriteConversation;
                dlgEncounter.PreserveConversationState = OverwritePreserveState;
                if (DisableLeaveConversation)
                {
                    dlgEncounter.uiSettings.CanLeaveConversation = false;
                }
            }
            
            if (ParentInstance)
            {
                instance.transform.SetParent(gameObject.transform.parent);
            }
            if (SetFacing)
            {
                ChangeFacing(instance.transform);
            }
            
            if (DisableDialogueOnLoad)
            {
                // Deactivates the GameObject holding the first DialogueEncounter found under the
                // instance.
                instance.transform.GetComponentInChildren<dorvino.code.game.behaviours.dialogue.DialogueEncounter>().gameObject.SetActive(false);
            }
            
            if (DestroyAfterSpawning)
            {
                // Destroying the loader ends its OnUpdate polling and, as Unity does for a
                // destroyed object, any coroutine it was running.
                Destroy(gameObject);   
            }
        }

        public void LoadFallback()
        {
            // Only one fallback exists at a time; repeated failed checks return here.
            if (fallbackInstance != null)
            {
                return;
            }
            instance = FallbackPrefab.Spawn(gameObject.transform.position);
            fallbackInstance = instance;
        }

        /// <summary>
        /// Tries three ways to turn the instance and stops at the first that applies: setting
        /// MovementData.Facing to DesiredFacing, setting ForceReverseFlip on an AnimationPlayback,
        /// or mirroring the parent of the first child Renderer. Only the first way uses
        /// DesiredFacing; the other two flip whichever way the prefab faced. Once the instance is
        /// turned, a PlayerMoveAndLock under the interaction prompt's DialogueEncounter is mirrored
        /// too. The prompt is moved under the instance root while that happens and is then put back
        /// under its old parent.
        /// </summary>
        private void ChangeFacing(Transform trans)
        {
            bool hasChanged = false;
            //first, navmesh controlled characters
            MovementData movementData = trans.GetComponent<MovementData>();
            if (movementData != null)
            {
                 // To fix selene, because she has an extra child transform on top holding the movement script
                movementData = trans.GetComponentInChildren<MovementData>();
                movementData.Facing = DesiredFacing;
                hasChanged = true;
            }
            //second, cut-scene NPCs
            if (!hasChanged)
            {
                AnimationPlayback ap = trans.GetComponent<AnimationPlayback>();
                if (ap != null)
                {
                   ap.ForceReverseFlip = true;
                   hasChanged = true;
                }
            }
            //third, shop vendors and such
            if (!hasChanged)
            {
                Transform flipper = trans.GetComponentInChildren<Renderer>().transform.parent;
                // Negating x mirrors the object horizontally; for example, a scale of (1, 1, 1)
                // becomes (-1, 1, 1).
                flipper.localScale =  new Vector3(-1 * flipper.localScale.x, flipper.localScale.y, flipper.localScale.z);
                hasChanged = true;
            }
            //make sure textboxes and interaction prompts are also reversed
            if (hasChanged)
            {
                
                InteractionPrompt ip = trans.GetComponentInChildren<InteractionPrompt>();
                if (ip != null)
                {
                    Transform de = ip.GetComponentInParent<dorvino.code.game.behaviours.dialogue.DialogueEncounter>().transform;
                    Transform pm = de.GetComponentInChildren<PlayerMoveAndLock>().transform;

                    Transform promptPar = ip.transform.parent; 

                    ip.transform.parent = trans;
                    // The scale is set to the DialogueEncounter's x scale negated, not to its own
                    // scale flipped.
                    pm.localScale = new Vector3(de.localScale.x * -1, de.localScale.y, de.localScale.z);
                    ip.transform.parent = promptPar;
                }
            }
        }
        
    }
}
