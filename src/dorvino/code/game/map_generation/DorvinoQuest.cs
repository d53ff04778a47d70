/*
 * Builds a QuestData description of a quest from the rooms and room groups placed as direct
 * children of this object, and checks it as it goes. GetQuestData creates the record and
 * CopyToQuestData fills it, sending each child to AddRoomToQuestData or AddRoomGroupToQuestData.
 * Each of these makes sure a RoomLayout exists and appends a RoomData. Room ids and link-parent
 * ids use the same questId_objectName scheme, so links resolve by name. Validation problems are
 * only logged, so export always runs to the end. Awake clears this quest's narrative flags, and
 * the context-menu entries add environment tags.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.map_generation {
    public class DorvinoQuest : MonoBehaviour
    {
        /// <summary>
        /// Narrative flag id cleared on Awake; null or empty skips the clearing.
        /// </summary>
        public string ResetFlagsForQuestId;
        public QuestRestrictions QuestRestrictions;
        public TagList QuestTags;
        
        /// <summary>
        /// Flags are cleared only when a game is running, so loading the object with no current
        /// game leaves narrative state alone.
        /// </summary>
        private void Awake()
        {
            //Clean up flag state!
            if (ResetFlagsForQuestId != null && 
                ResetFlagsForQuestId != string.Empty &&
                DorvinoGame.CurrentGame != null)
            {
                DorvinoGame.CurrentGame.Narrative.ClearFlags(ResetFlagsForQuestId);
            }
        }

        /// <summary>
        /// Joins the quest id and object name with an underscore, e.g. quest "Q1" and object "Cave"
        /// give "Q1_Cave"; a missing object gives null, which marks a room with no link parent.
        /// </summary>
        public string ComputeRoomId(string questId, GameObject roomObject)
        {
            if (roomObject == null)
            {
                return null;
            }
            return questId + "_" + roomObject.name;
        }

        /// <summary>
        /// Uses the same scheme as the GameObject overload, so ids built from a room and from its
        /// GameObject match.
        /// </summary>
        public string ComputeRoomId(string questId, DorvinoRoom room)
        {
            if (room == null)
            {
                return null;
            }
            return questId + "_" + room.gameObject.name;
        }
        
        [ContextMenu("Tag: forest")]
        public void TagForest()
        { QuestTags.AddTag("forest");}
        [ContextMenu("Tag: winter")]
        public void TagWinter()
        { QuestTags.AddTag("winter");}
        [ContextMenu("Tag: farms")]
        public void Tagfarms()
        { QuestTags.AddTag("farms");}
        [ContextMenu("Tag: swamp")]
        public void Tagswamp()
        { QuestTags.AddTag("swamp");}
        [ContextMenu("Tag: creepy_forest")]
        public void Tagcreepy_forest()
        { QuestTags.AddTag("creepy_forest");}

        /// <summary>
        /// Adds all five environment tags in one step; the per-tag entries above add them one at a
        /// time.
        /// </summary>
        [ContextMenu("Tag: All Environments")]
        public void TagAll()
        {
            QuestTags.AddTag("forest");
            
            QuestTags.AddTag("winter");
            
            QuestTags.AddTag("farms");
            
            QuestTags.AddTag("swamp");
            
            QuestTags.AddTag("creepy_forest");
        }

        /// <summary>
        /// GetComponentsInChildren searches all active descendants and this object itself, not only
        /// direct children as the export does.
        /// </summary>
        [ContextMenu("Cleanup Rooms")]
        public void CleanupRooms()
        {
            var allRooms = gameObject.GetComponentsInChildren<DorvinoRoom>();
            foreach (var room in allRooms)
            {
                room.CleanupBorders();
            }
        }
        
        /// <summary>
        /// Logs rather than throws, so the caller carries on after an error; a null roomId shows as
        /// nothing after the slash, e.g. "Quest Invalid: X in Q1/".
        /// </summary>
        public void ThrowValidationError(string error, string roomId = null)
        {
            string message = string.Format("Quest Invalid: {0} in {1}/{2}", error, name, roomId);
            DorvinoDebug.LogError(message);
        }

        public void CopyToQuestData(QuestData destination)
        {
            // The GameObject name becomes the quest id and the prefix of every room id built
            // below.
            destination.QuestId = name;
            destination.Rooms = new List<RoomData>();
            destination.Rooms.Clear();
            destination.QuestTags = QuestTags;
            destination.Restrictions = QuestRestrictions;

            // Counted per component, so a child holding two root components adds two.
            int rootRoomCount = 0;

            // Only direct children are exported; deeper descendants are not visited.
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                var room = child.GetComponent<DorvinoRoom>();
                if (room != null)
                {
                    AddRoomToQuestData(destination, room);
                    if (room.LinkType == RoomLinkType.Root)
                        rootRoomCount += 1;
                }
                var roomGroup = child.GetComponent<DorvinoRoomGroup>();
                if (roomGroup != null)
                {
                    AddRoomGroupToQuestData(destination, roomGroup);
                    if (roomGroup.LinkType == RoomLinkType.Root)
                        rootRoomCount += 1;
                }
                // A child holding both a DorvinoRoom and a DorvinoRoomGroup is exported twice, once for
                // each component.
                if (room == null && roomGroup == null)
                {
                    ThrowValidationError("ERROR: Child of QuestData was not a ROOM or ROOMGROUP!!!!!");
                }
            }
            
            // Zero root rooms is not reported; only two or more are.
            if (rootRoomCount > 1)
            {
                ThrowValidationError("More than one root room!");
            }
        }

        
        private void AddRoomToQuestData(QuestData destination, DorvinoRoom room)
        {
            // A room with no layout gets one sized from the room, with Size components cast to int
            // (10.7 becomes 10) and the grid reset, so the export below always has a grid to copy.
            var roomLayout = room.GetComponent<RoomLayout>();
            if (roomLayout == null)
            {
                roomLayout = room.gameObject.AddComponent<RoomLayout>();
                roomLayout.Size = room.Size;
                roomLayout.LayoutGrid = new MapGridData((int)roomLayout.Size.x, (int) roomLayout.Size.y);
                roomLayout.LayoutGrid.Reset();
                
            }

            // The layout grid is copied, so later edits to the exported data do not touch the
            // scene's layout.
            var roomData = new RoomData
            {
                RoomId = ComputeRoomId(destination.QuestId, room),
                ParentQuestId = destination.QuestId,
                Size = room.Size,
                Exits = room.GatherExits(),
                LinkType = room.LinkType,
                LinkParentId = ComputeRoomId(destination.QuestId, room.LinkParent),
                GridData = roomLayout ? roomLayout.LayoutGrid.Copy() : new MapGridData((int)room.Size.x, (int)room.Size.y),
                IsInterior = roomLayout.IsInterior,
                KeepFloorClean = roomLayout.KeepFloorClean
            };
            
            // The room is added before it is validated, so a room that fails the checks below is
            // still exported.
            destination.Rooms.Add(roomData);

            // Root, Isolated and Oven rooms may lack a link parent; any other link type needs one.
            if (room.LinkType != RoomLinkType.Root && room.LinkType != RoomLinkType.Isolated && room.LinkType != RoomLinkType.Oven && room.LinkParent == null)
            {
                ThrowValidationError("Room without proper Parent Link", room.name);
            }

            // Checked once per room, so a quest with no tags logs this message once for each
            // exported room.
            if (destination.QuestTags.Count == 0)
            {
                ThrowValidationError("No tags defined. Unlikely to work!");
            }
            //No More Exit Without Direction Dummy!
            foreach (var exit in roomData.Exits)
            {
                if (exit.Direction == Direction.None)
                {
                    ThrowValidationError("Exit with Direction set to None!", room.name);
                }
            }
        }

        
        private void AddRoomGroupToQuestData(QuestData destination, DorvinoRoomGroup roomGroup)
        {
            // Same layout setup as for single rooms, sized from the group's Size.
            var roomLayout = roomGroup.GetComponent<RoomLayout>();
            if (roomLayout == null)
            {
                roomLayout = roomGroup.gameObject.AddComponent<RoomLayout>();
                roomLayout.Size = roomGroup.Size;
                roomLayout.LayoutGrid = new MapGridData((int)roomLayout.Size.x, (int) roomLayout.Size.y);
                roomLayout.LayoutGrid.Reset();
            }
            
            var roomData = new RoomData
            {
                RoomId = ComputeRoomId(destination.QuestId, roomGroup.gameObject),
                ParentQuestId = destination.QuestId,
                Size = roomGroup.Size,
                Exits = roomGroup.GatherExits(),
                LinkType = roomGroup.LinkType,
                LinkParentId = ComputeRoomId(destination.QuestId, roomGroup.LinkParent != null ? roomGroup.LinkParent.gameObject : null),
                GridData = roomLayout ? roomLayout.LayoutGrid.Copy() : new MapGridData((int)roomGroup.Size.x, (int)roomGroup.Size.y),
                IsInterior = roomLayout.IsInterior,
                KeepFloorClean = roomLayout.KeepFloorClean
            };
            destination.Rooms.Add(roomData);

            // For groups only Root and Isolated are exempt; an Oven group still needs a link
            // parent.
            if (roomGroup.LinkType != RoomLinkType.Root && roomGroup.LinkType != RoomLinkType.Isolated && roomGroup.LinkParent == null)
            {
                ThrowValidationError("Room without proper Parent Link", roomGroup.name);
            }

            if (destination.QuestTags.Count == 0)
            {
                ThrowValidationError("No tags defined. Unlikely to work!");
            }
            //No More Exit Without Direction Dummy!
            foreach (var exit in roomData.Exits)
            {
                if (exit.Direction == Direction.None)
                {
                    ThrowValidationError("Exit with Direction set to None!", roomGroup.name);
                }
            }
        }

        /// <summary>
        /// Returns a new record each call, filled by CopyToQuestData; errors are logged, never
        /// thrown.
        /// </summary>
        public QuestData GetQuestData()
        {
            var data = new QuestData();
            CopyToQuestData(data);
            return data;
        }
    }
}
