/*
 * On the first "Peak" event of its "fart" animation, finds the enclosing room by walking up the
 * transform parents, spawns a grid of stench effects across that room, and caches the first
 * player's transform and BuffHolder. Update then applies RoomEffect to that player once, and only
 * if a room was found. If there is no room, no effects are spawned and no buff is applied.
 */
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.buffs;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    public class ChortBehaviour : DorvinoBehaviour
    {
        public Buff RoomEffect;
        public GameObject StenchVFX;
        public int WidthStenchVFXCount = 3;
        public int HeightStenchVFXCount = 2;
        float LeftMargin;
        float RightMargin;
        float TopMargin;
        float BottomMargin;

        bool effectApplied = false;
        Transform ZaldezoTransform;
        BuffHolder ZaldezoBH;

        DorvinoRoom currentRoom;

        bool stenchStarted = false;
        void Update()
        {
            if (currentRoom && ZaldezoTransform)
            {

                // effectApplied makes sure the buff is added only once, even though Update keeps
                // running.
                if (!effectApplied)
                {
                    effectApplied = true;
                    ZaldezoBH.AddBuff(this.RoomEffect, null, 0f);

                }
            }
        }

        /// <summary>
        /// The search starts at the parent, so a DorvinoRoom on this object itself is never
        /// returned.
        /// </summary>
        DorvinoRoom GetCurrentRoom()
        {
            var temp = this.transform.parent;
            while (temp != null)
            {
                var room = temp.GetComponent<DorvinoRoom>();
                if (room)
                {
                    return room;
                }
                temp = temp.parent;
            }
            return null;
        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            if (eventId == DorvinoEvents.AnimationEvent)
            {
                var args = eventArgs as AnimationEventArgs;
                if (args.AnimationName == "fart" && args.AnimationEvent == "Peak")
                {
                    // stenchStarted limits room lookup and effect spawning to the first peak;
                    // later peaks change nothing.
                    if(!stenchStarted)
                    {
                        stenchStarted = true;
                        currentRoom = GetCurrentRoom();
                        if (currentRoom)
                        {
                            // The room position is treated as its center and Size as its full
                            // extent. Example: center x 10 and width 20 give margins 0 and 20.
                            LeftMargin = currentRoom.transform.position.x - currentRoom.Size.x / 2;
                            RightMargin = currentRoom.transform.position.x + currentRoom.Size.x / 2;
                            TopMargin = currentRoom.transform.position.y + currentRoom.Size.y / 2;
                            BottomMargin = currentRoom.transform.position.y - currentRoom.Size.y / 2;

                            AddRoomVFX();
                        }
                        // Always takes the first entry in Players.
                        ZaldezoTransform = Globals.Instance.CurentGameState.Players[0].transform;
                        ZaldezoBH = Globals.Instance.CurentGameState.Players[0].GetComponent<BuffHolder>();
                    }
                }
            }
        }

        void AddRoomVFX()
        {
            // Each effect is placed at the center of one grid cell, plus up to 1.5 units of random
            // offset on each axis. Example: width 20 with 3 columns gives a step of about 6.67 and
            // centers at about 3.33, 10 and 16.67 from the left edge.
            var xStep = currentRoom.Size.x / WidthStenchVFXCount;
            var yStep = currentRoom.Size.y / HeightStenchVFXCount;

            for (int i =0; i< WidthStenchVFXCount; i+=1)
            {
                for (int j=0;j < HeightStenchVFXCount; j+=1)
                {
                    var vfx = StenchVFX.Spawn();
                    var randOffsetX = UnityEngine.Random.Range(-1.5f, 1.5f);
                    var randOffsetY = UnityEngine.Random.Range(-1.5f, 1.5f);
                    vfx.transform.position = new Vector2(LeftMargin + xStep / 2 + i * xStep + randOffsetX , BottomMargin + yStep / 2 + j * yStep + randOffsetY);
                }
            }

        }
    }
}
