/*
 * Starts the game once: with AutoLoad on, Update adds frame time and calls Load after more than
 * 0.2 seconds, and the loaded flag makes Load run DorvinoGame.InitGame at most once, even when
 * called directly.
 */
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.engine.ui.scenemanagers
{
    public class GameLoader : MonoBehaviour
    {
        private float timer;
        private bool loaded;
        public bool AutoLoad = true;

        private void Update()
        {
            if (AutoLoad)
            {
                timer += Time.deltaTime;
                if (timer > 0.2f && !loaded)
                {
                    Load();
                }
            }
        }

        public void Load()
        {
            if (loaded)
            {
                return;
            }

            loaded = true;
            DorvinoGame.InitGame();
        }
    }
}
