/*
 * Handles room exits for a group of rooms, using the group's own Size as the edge the exits snap
 * to. ProcessExits moves every child RoomExit onto that edge. GatherExits turns each one into
 * RoomExitData with its offset from the group's position.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;

namespace dorvino.code.game.map_generation
{
	/// <summary>
	/// Group of rooms that shares the same exit-snapping rules as DorvinoRoom, sized by its own Size.
	/// </summary>
	public class DorvinoRoomGroup : DorvinoBehaviour
	{
		public Vector2 Size;
		[Header("Room Linking")]
        public RoomLinkType LinkType;
        public GameObject LinkParent;
        
		// the quest we are a part of, if it exists
		private string ParentQuestId;
		
        /// <summary>
        /// The offset is pinned to the group's edge on the exit's axis. Size (40,20) with an East
        /// exit at relative (12,-3) gives the offset (20,-3,0).
        /// </summary>
        private RoomExitData ConvertExitToExitData(RoomExit exit)
        {
	        Vector3 offset = exit.transform.position - this.transform.position;
	        
	        Direction directionOfexit = exit.Direction;
            switch (directionOfexit)
            {
	            case Direction.North:
		            offset.y = Size.y * 0.5f;
		            break;
	            case Direction.East:
		            offset.x = Size.x * 0.5f;
		            break;
	            case Direction.South:
		            offset.y = -Size.y * 0.5f;
		            break;
	            case Direction.West:
		            offset.x = -Size.x * 0.5f;
		            break;
            }
            
            RoomExitData exitData = new RoomExitData
			{
				Direction = exit.Direction,
				Type = exit.Type,
				Offset = offset
			};
            
            return exitData;
        }
        
        /// <summary>
        /// This moves every child exit, inactive ones included when called from ProcessExits, onto
        /// the group's border.
        /// </summary>
        private void SnapExitToSize(RoomExit exit)
        {
	        Vector3 offset = exit.transform.position - transform.position;
	        
	        switch (exit.Direction)
	        {
		        case Direction.North:
			        offset.y = Size.y * 0.5f;
			        break;
		        case Direction.East:
			        offset.x = Size.x * 0.5f;
			        break;
		        case Direction.South:
			        offset.y = -Size.y * 0.5f;
			        break;
		        case Direction.West:
			        offset.x = -Size.x * 0.5f;
			        break;
	        }

	        exit.transform.position = transform.position + offset;
        }
        
        [ContextMenu("Process Exits")]
        public void ProcessExits()
        {
	        RoomExit[] exits = transform.GetComponentsInChildren<RoomExit>(true);

	        foreach (RoomExit exit in exits)
	        {
		        SnapExitToSize(exit);
	        }
        }
        
        /// <summary>
        /// Offsets are snapped whether or not ProcessExits has run, so the data matches the edge
        /// even for exits that haven't been moved.
        /// </summary>
        public List<RoomExitData> GatherExits()
        {
	        // make room exits into RoomExitData objects
	        List<RoomExitData> rExitData = new List<RoomExitData>();
	        
	        RoomExit[] exits = transform.GetComponentsInChildren<RoomExit>(true);
	        foreach (RoomExit exit in exits)
	        {
		        rExitData.Add(ConvertExitToExitData(exit));
	        }
	        
	        return rExitData;
        }
	}
}
