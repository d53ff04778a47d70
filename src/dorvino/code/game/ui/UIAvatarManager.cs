/*
 * Shows the player's dominant personality portrait on this object's Image. Start sets it once,
 * each Update consumes ReputationChanged events from the global bus to refresh it, and
 * UpdateAvatarImage triggers the same refresh directly. The Image component is fetched on first
 * use.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;
using dorvino.code.game.user_data.states;



namespace dorvino.code.game.ui
{
    public class UIAvatarManager : MonoBehaviour
    {
        private const string UniqueName = "ui_avatar_manager";
        

        private Image avatarImage;

        private void Start()
        {
            UpdateAvatarImage();
        }

        void Update()
        {
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ReputationChanged, UniqueName,
                HandleReputationChange);
        }

        private void HandleReputationChange(DorvinoEventArgs eventArgs)
        {

            Reputation rep = DorvinoGame.CurrentGame.Player.Reputation;

            var personalityData = rep.GetDominantPersonalityData();
            // With no dominant personality the current sprite is kept.
            if (personalityData != null)
            {
                if (avatarImage == null)
                {
                    avatarImage = GetComponent<Image>();
                }
                avatarImage.sprite = personalityData.Portrait;
            }

            
        }

        public void UpdateAvatarImage()
        {
            // The handler ignores its argument, so null is passed.
            HandleReputationChange(null);
        }
    }
}
