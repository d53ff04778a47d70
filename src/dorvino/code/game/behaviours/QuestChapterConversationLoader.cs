/*
 * Spawns a prefab at this object's position once the level is generated, and chooses its
 * conversation from the current chapter of the quest named by QuestId. While the object is active,
 * OnUpdate hands OnLevelLoaded to the LevelGenerationCompleted persistent event each frame; when
 * LoadOnAwake is set, Awake calls it directly instead. OnLevelLoaded picks a conversation id from
 * Options or the fallback. LoadPrefab spawns the prefab, assigns the id to the instance's
 * DialogueEncounter, can reparent the instance and can destroy this loader.
 */
using System;
using System.Collections.Generic;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours.dialogue;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;


namespace dorvino.code.game.behaviours
{
    public class QuestChapterConversationLoader : DorvinoBehaviour
    {
        
        [Serializable]
        public class ChapterConversationData
        {
            public string chapterId;
            
            [ConversationPopup(true)]
            public string conversationId;
        }
        
        [Header("Prefab to Load")]
        public GameObject Prefab;

        [Header("Settings")]
        public bool ParentInstance = true;
        
        [Header("Quest configs")]
        public string QuestId;
        public bool MustBeActiveQuest;
        public List<ChapterConversationData> Options;
        
        [Header("Fallback")]
        public bool DoNotLoadOnFallback;
        
        [ConversationPopup(true)]
        public string FallbackConversationId;
        
        public bool LoadOnAwake;
        public bool DestroyAfterSpawning;
        
        /// <summary>
        /// Built from the instance ID, so each loader is passed to the event system under its own
        /// name.
        /// </summary>
        private string UniqueName;

        void Awake()
        {
            UniqueName = "QuestChapterConversationLoader" + GetInstanceID();

            if (LoadOnAwake)
            {
                // Passing a null event argument runs the level-loaded path at once; OnLevelLoaded
                // ignores the argument.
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
                Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.LevelGenerationCompleted, UniqueName, OnLevelLoaded);
            }
        }
        
        private void OnLevelLoaded(DorvinoEventArgs eventArgs)
        {
            // When this gate fails, nothing spawns at all, not even the fallback.
            if (MustBeActiveQuest)
            {
                QuestState qs = DorvinoGame.CurrentGame.Narrative.CurrentActiveQuestState;
                if (qs == null)
                {
                    return;
                }

                if (qs.QuestId != QuestId)
                {
                    return;
                }
            }
            
            
            
            QuestState qsState = DorvinoGame.CurrentGame.Narrative.GetQuestState(QuestId);
            if (qsState != null)
            {
                string currentChapter = qsState.CurrentChapterId;
                
                // The first option whose chapterId equals the current chapter wins. For example,
                // with the quest in chapter "c2" and options for "c1" and "c2", the "c2"
                // conversation loads and the fallback is skipped. A missing quest state or an
                // unmatched chapter falls through to the fallback.
                foreach (var chapterData in Options)
                {
                    if (chapterData.chapterId == currentChapter)
                    {
                        LoadPrefab(chapterData.conversationId);
                        return;
                    }
                }
            }

            if (DoNotLoadOnFallback)
            {
                return;
            }
            LoadPrefab(FallbackConversationId);
        }

        private void LoadPrefab(string conversationId)
        {
            //load prefab and apply conversation
            GameObject instance = Prefab.Spawn(gameObject.transform.position);
            
            // An empty id keeps whatever conversation the prefab's DialogueEncounter already has.
            if (!string.IsNullOrEmpty(conversationId))
            {
                var dlgEncounter = instance.GetComponentInChildren<dorvino.code.game.behaviours.dialogue.DialogueEncounter>();
                dlgEncounter.conversation = conversationId;
            }
            
            if(ParentInstance){
                // Puts the instance under this loader's parent, so the two sit side by side in the
                // hierarchy.
                instance.transform.SetParent(this.gameObject.transform.parent);
            }
            if (DestroyAfterSpawning)
            {
                Destroy(gameObject);   
            }
        }
    }
}
