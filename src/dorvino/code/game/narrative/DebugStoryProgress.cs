/*
 * Shows map, seed, quest and room details on a canvas that is active while the UI is not hidden.
 * Start fetches the canvas, creates one reusable StringBuilder and stores the two callbacks. Each
 * frame, Update sets the canvas state and hands those callbacks to ProcessPersistentEvents under
 * the shared UniqueName. A room entry caches the room name, and a spawn of the entity named
 * Zaldezo rebuilds the text through UpdateDebugInfo.
 */
using System.Text;
using TMPro;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.gameplay;
using dorvino.code.game.utils;

namespace dorvino.code.game.narrative
{
    /// <summary>
    /// Shows story progress - current map data and seed, active quest and chapter, and the room the player is in
    /// </summary>
    public class DebugStoryProgress : MonoBehaviour
    {
        public TextMeshProUGUI InfoText;

        private const string UniqueName = "narrative_debugger"; // name for event system to know this script
        private Canvas canvas;
        private StringBuilder sb;
        /// <summary>
        /// Stays null until the first room event, and appending a null string adds nothing, so the
        /// room line reads just "room: " until then.
        /// </summary>
        private string currentRoom;

        /// <summary>
        /// Kept in fields so the same delegate instances are passed on every frame instead of a new
        /// one per call.
        /// </summary>
        private DorvinoBusSystem.FrameEventCallback EntitySpawned_cb;
        private DorvinoBusSystem.FrameEventCallback OnPlayerEnteredRoom_cb;

        void Start()
        {
            canvas = GetComponent<Canvas>();
            sb = new StringBuilder();

            EntitySpawned_cb = EntitySpawned;
            OnPlayerEnteredRoom_cb = OnPlayerEnteredRoom;
        }

        void Update()
        {
            var debugEnabled = !DorvinoGame.MetaData.Settings.IsUIHidden;
            canvas.gameObject.SetActive(debugEnabled);

            // The text only refreshes on these events, so map or quest changes show only after the
            // next Zaldezo spawn or room entry.
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.SpawnPointActivated, UniqueName, EntitySpawned_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.PlayerEnteredRoom, UniqueName, OnPlayerEnteredRoom_cb);
        }

        private void OnPlayerEnteredRoom(DorvinoEventArgs eventArgs)
        {
            var args = eventArgs as DorvinoRoomArgs;
            // The cast yields null for any other argument type, which is shown as "???".
            if (args == null)
            {
                currentRoom = "???";
            }
            else
            {
                currentRoom = args.Room.UniqueName;
            }

            UpdateDebugInfo();
        }

        private void UpdateDebugInfo()
        {
            // Resets the shared builder so each rebuild starts from empty text.
            sb.Length = 0;


            sb.Append("mapdata: ");
            if (DorvinoGame.CurrentGame.MapTransition.CurrentMapData != null)
            {
                sb.Append(DorvinoGame.CurrentGame.MapTransition.CurrentMapData.name);
            }
            else
            {
                sb.Append("null");
            }
            // The seed is appended even when the map data is null, giving for example "mapdata:
            // null (seed)".
            sb.AppendFormat(" ({0})", DorvinoGame.CurrentGame.MapTransition.SelectedSeed);
            sb.AppendLine();


            sb.Append("active quest: ");
            var activeQuestState = DorvinoGame.CurrentGame.Narrative.CurrentActiveQuestState;
            if (activeQuestState != null)
            {
                sb.Append(activeQuestState.QuestId);
                sb.Append(" / ");
                sb.Append(activeQuestState.CurrentChapterId);
            }
            // With no active quest the line ends after "active quest: ".
            sb.AppendLine();



            sb.Append("room: ");
            sb.Append(currentRoom);
            sb.AppendLine();

            InfoText.text = sb.ToString();
        }

        public void EntitySpawned(DorvinoEventArgs eventArgs)
        {
            var args = eventArgs as EntityRefEventArgs;
            // An exact string match; spawns of any other entity leave the text unchanged.
            if (args.entity.EntityName == "Zaldezo")
            {
                UpdateDebugInfo();
            }
        }
    }
}
