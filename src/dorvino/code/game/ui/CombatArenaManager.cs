using TMPro;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.game.ui
{
    public class CombatArenaManager : DorvinoSceneManager
    {
        public GameObject PressToRestartCanvas;
        private bool zaldezoIsDead = false;

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // Shows the restart prompt when the persistent event PlayerDied arrives, checked every frame
            // for the overlay key used here.
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.PlayerDied, "raltenex_overlay", OnPlayerDied);
        }

        private void OnPlayerDied(DorvinoEventArgs eventArgs)
        {
            
            // The flag is only ever set here.
            zaldezoIsDead = true;
            PressToRestartCanvas.SetActive(true);
        }
    }
}
