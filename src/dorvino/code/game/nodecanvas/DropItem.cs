/*
 * Two action tasks that spawn items by posting a persistent ItemSpawned event at the agent's
 * position. DropItem keeps running and drops count items chosen at random from item_ids,
 * timeBetweenDrops of per-entity game time apart. DropSpecificItem drops one blackboard-chosen
 * item and ends at once.
 */
using System;
using ParadoxNotion.Design;
using NodeCanvas;
using NodeCanvas.Framework;
using dorvino.code.game.utils;

using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;

namespace dorvino.code.game.nodecanvas{
    [Name("Drop Item")]
    [Category("Dorvino/Gameplay")]
    public class DropItem : ActionTask
    {
        public string[] item_ids;
        public int count = 1;

        public float timeBetweenDrops;
        int droppedCount;

        float timeToNextDrop;

        /// <summary>
        /// An empty list yields null as the item id; the integer Random.Range excludes its upper
        /// bound, so indices run from 0 to Length - 1.
        /// </summary>
        string SelectRandomlyFrom(string[] list)
        {
            if (list.Length == 0)
            {
                return null;
            }
            int spawnIndex = UnityEngine.Random.Range(0, list.Length);
            return list[spawnIndex];
        }

        protected override void OnUpdate()
        {
            
            // The timer runs on the agent entity's game time from DorvinoTime, not on frame time.
            timeToNextDrop -= DorvinoTime.GetElapsedGameTime(agent.GetComponent<Entity>());
            if(timeToNextDrop<0.0f)
            {
                // x is drawn from -0.5 to 0.5 with y fixed at -1, so after normalizing every drop
                // points downward within a narrow fan.
                var dropDir = new Vector2(UnityEngine.Random.Range(-0.5f,0.5f), -1.0f);
                dropDir.Normalize();
                var offset = UnityEngine.Random.insideUnitCircle;
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ItemSpawned, new ItemSpawnedEventArgs()
                {
                    Position = (Vector2)agent.transform.position + offset,
                    Direction = dropDir,
                    ItemId = SelectRandomlyFrom(item_ids),
					Animation = "drop"
                });

                droppedCount++;
                // The check is greater or equal, so count = 1 drops one item; count drops
                // happen in total.
                if(droppedCount >= count)
                {
                    EndAction(true);
                }
                else
                {
                    // With count 3 and timeBetweenDrops 0.5, drops occur on the first update,
                    // after about 0.5 s and after about 1.0 s, and the task then ends.
                    timeToNextDrop = timeBetweenDrops;
                }
                
            }
        }

        protected override void OnExecute()
        {
            base.OnExecute();
            droppedCount=0;
            // A zero timer makes the first drop happen on the first update whose elapsed game time
            // is positive.
            timeToNextDrop = 0.0f;
            
        }
    }


    [Category("Dorvino/Gameplay")]
    [Name("Drop Specific Item")]
    public class DropSpecificItem : ActionTask
    {
        public BBParameter<string> item_id;

        protected override string info
        {
            get
            {
                return string.Format("Drop: <b>{0}</b>", item_id.ToString());
            }
        }

        protected override void OnExecute()
        {
            base.OnExecute();

            // The spread here is narrower than in DropItem, -0.3 to 0.3, and the item spawns
            // exactly at the agent with no random offset.
            var dropDir = new Vector2(UnityEngine.Random.Range(-0.3f,0.3f), -1.0f);
            dropDir.Normalize();
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ItemSpawned, new ItemSpawnedEventArgs()
            {
                Position = (Vector2)agent.transform.position,
                Direction = dropDir,
                ItemId = item_id.value,
				Animation = "drop"
            });

            EndAction(true);
        }
    }
}
