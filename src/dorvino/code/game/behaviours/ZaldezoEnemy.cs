using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using Spine.Unity;

namespace dorvino.code.game.behaviours
{
    class ZaldezoEnemy : DorvinoBehaviour
    {
        public override void GetReferences() {
            base.GetReferences();
        }

        protected override void OnGlobalsLoaded() {
            base.OnGlobalsLoaded();
            // The method body is empty, so loading globals changes no animation slots here.
            LoadProperAnimSlots();
        }

        /// <summary>
        /// In charge of maintaining the right anim slots when equipping a new weapon.
        /// </summary>
        void LoadProperAnimSlots() {
        }
    }
}
