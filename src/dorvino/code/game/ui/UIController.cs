/*
 * Drives a health bar from a player's willpower ratio. Start points the canvas at the main camera.
 * Each Update either copies WillpowerRatio into the fill or, until the stats are found, looks up
 * the player at PlayerIndex in the current game state and caches its CharacterStats. The bar
 * therefore first changes on the frame after the stats are found.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using dorvino.code.game.utils;
using dorvino.code.game.gameplay;
using dorvino.code.game.behaviours;
using dorvino.code.game;
namespace dorvino.code.game.ui
{
    public class UIController : MonoBehaviour
    {
        public int PlayerIndex;
        public Image ZaldezoHealthBar;
        public Image Avatar;
        private GameState gameState;
        CharacterStats zaldezoStats;

        // Start is called before the first frame update
        void Start()
        {
            var canvas = GetComponent<Canvas>();
            canvas.worldCamera = Camera.main;

        }

        // Update is called once per frame
        void Update()
        {
            if (zaldezoStats)
            {
                ZaldezoHealthBar.fillAmount = zaldezoStats.WillpowerRatio; 
            }
            else
            {
                // get the state from globals
                gameState = Globals.Instance.CurentGameState;
                // With no game state yet, the lookup is retried on the next frame.
                if (gameState)
                {
                    PlayerReference pr = gameState.GetPlayer(PlayerIndex);
                    if (pr != null)
                    {
                        zaldezoStats = pr.GetComponent<CharacterStats>();
                    }
                }
            }


        }
    }
}
