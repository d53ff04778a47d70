/*
 * Turns rooms on only while they are near the player object. Each update compares every room
 * center with Zaldezo's position.
 */
using dorvino.code.engine;
using UnityEngine;

namespace dorvino.code.game.behaviours
{
	internal class LevelEnabler : DorvinoBehaviour
	{
		public GameObject Level;

		public GameObject Zaldezo;

		public float DistanceToRoom;

		public override void GetReferences()
		{
			base.GetReferences();
			// Rooms are collected once. GetComponentsInChildren skips inactive objects, so a room
			// must be active at this point to be managed later.
			this.rooms = this.Level.transform.GetComponentsInChildren<RoomCenter>();
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			foreach (RoomCenter roomCenter in this.rooms)
			{
				// The test is strict. With DistanceToRoom 20, a center 15 away is enabled and one
				// exactly 20 away is disabled.
				if (Vector2.Distance(roomCenter.Center, this.Zaldezo.transform.position) < this.DistanceToRoom)
				{
					roomCenter.gameObject.SetActive(true);
				}
				else
				{
					roomCenter.gameObject.SetActive(false);
				}
			}
		}

		private RoomCenter[] rooms;
	}
}
