/*
 * Graph action that writes a random point near the agent's initialization position into RandomPos
 * and always succeeds.
 */
using ParadoxNotion.Design;
using UnityEngine;
using NodeCanvas.Framework;
using dorvino.code.engine;

namespace dorvino.code.game.nodecanvas
{
    [Category("Dorvino")]
    [Icon("dorvino")]
    [Name("Generate a random position")]
    public class GenerateRandomPositionInGraph : ActionTask
    {
        [BlackboardOnly] public BBParameter<Vector2> RandomPos;
        private Vector2 spawnPoint;

        protected override string OnInit()
        {
            spawnPoint = agent.transform.position;
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            base.OnExecute();
            RandomPos.value = GetRandomRoomLocation(); 
            EndAction(true);
        }

        private Vector2 GetRandomRoomLocation()
        {
            const int dimensions = 10;
            const int offset = 10;

            // Integer Random.Range yields -10 to 9, and integer division by 3 truncates, so each
            // axis moves by a whole number from -3 to 3. An offset of 0 is the most likely (five
            // inputs, -2 to 2), and +3 the least likely (only 9).
            return new Vector2
            {
                x = spawnPoint.x +  (UnityEngine.Random.Range(-dimensions, dimensions) /3),
                y = spawnPoint.y +  (UnityEngine.Random.Range(-offset, offset) / 3)
            };
        }
    }
}
