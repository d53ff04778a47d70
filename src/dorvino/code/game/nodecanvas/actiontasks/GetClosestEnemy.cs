/*
 * Graph action that asks DorvinoPhysics for the closest collider on Layer within SearchRadius of
 * the agent and stores its GameObject in Enemy. It succeeds only when a GameObject is stored, and
 * it clears Enemy to null whenever it fails.
 */
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.nodecanvas.actiontasks
{
    [Category("Dorvino")]
    [Name("Get Closest Enemy")]
    [Icon("dorvino")]
    public class GetClosestEnemy : ActionTask
    {
        [RequiredField] public BBParameter<float> SearchRadius;
        [RequiredField] public BBParameter<LayerMask> Layer;

        public BBParameter<GameObject> Enemy; 

        protected override void OnExecute()
        {
            base.OnExecute();

            var colliderEnemy = DorvinoPhysics.GetClosestEnemy(agent.transform,
                SearchRadius.value, Layer.value);
            if (colliderEnemy)
            {
                CharacterStats enemyStats = colliderEnemy.GetComponent<CharacterStats>();
                // Colliders without CharacterStats are accepted as they are. Only stats marked
                // invisible or underground reject the candidate, and no farther enemy is tried in
                // that case.
                if (enemyStats)
                {
                    if (enemyStats.IsInvisible || enemyStats.IsUnderground)
                    {
                        EndAction(false);
                        Enemy.value = null;
                        return;
                    }
                }
                Enemy.value = colliderEnemy.gameObject;
            }
            else
            {
                Enemy.value = null;
            }

            EndAction(colliderEnemy != null);            
        }
    }
}
