/*
 * Priest vendor whose skin shows how many kopeks have been counted in the quest flag
 * priest/kopeks. On Start it picks the highest tier whose threshold is met, applies that tier's
 * skin and stores the index in the flag priest/tierIndex. Each CoinsChanged self event adds its
 * delta to the flag and awards the rich-priest achievement once the total passes the last tier's
 * threshold.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours.dialogue.actors
{
    class Priest : PersonalCharmsVendor
    {
        public int[] Donations;

        public UpgradeTier[] UpgradeTiers;

        protected override enums.CurrencyType GetVendorCurrency()
        {
           return  enums.CurrencyType.Kopeks;
        }


        void Start()
        {
            int currentKopeks = 0;

            if(DorvinoGame.CurrentGame != null)
            {

                var kopString = DorvinoGame.CurrentGame.Narrative.GetQuestFlag("priest", "kopeks");

                // A missing flag counts as zero kopeks.
                if(kopString == null)
                    kopString = "0";

                // A flag value that is not a whole number makes int.Parse throw.
                currentKopeks = int.Parse(kopString);
            }

            var skel = GetComponentInChildren<Spine.Unity.SkeletonAnimation>(true);

            // Counts met tiers and starts at -1, so with ascending thresholds the result indexes
            // the highest met tier: thresholds 0, 100 and 500 with 150 kopeks meet two tiers,
            // giving index 1.
            int correctTier = -1;
            foreach(var tier in UpgradeTiers)
            {
                if(currentKopeks >= tier.Kopeks)
                    correctTier++;
            }

            DorvinoDebug.Log(correctTier);

            skel.skeleton.SetSkin(UpgradeTiers[correctTier].Skin);

            DorvinoGame.CurrentGame.Narrative.SetQuestFlag("priest", "tierIndex", correctTier.ToString());

        }

        protected override void OnSelfEvent(uint eventId, DorvinoEventArgs eventArgs)
        {
            base.OnSelfEvent(eventId, eventArgs);
            switch(eventId)
            {
                case DorvinoEvents.CoinsChanged:
                    var eventData = eventArgs as CoinsChangedEventArgs;


                    DorvinoGame.CurrentGame.Narrative.IncrementQuestFlag("priest", "kopeks", eventData.CoinsDelta);

                    int totalKopeks = DorvinoGame.CurrentGame.Narrative.GetQuestFlagAsInt("priest","kopeks");

                    // The total must be strictly above the last threshold: with a last threshold
                    // of 1000, a total of 1000 awards nothing and 1001 awards the achievement.
                    if(UpgradeTiers.Length>0 && totalKopeks> UpgradeTiers[UpgradeTiers.Length - 1].Kopeks)
                    {
                        DorvinoGame.CurrentGame.Achievements.AwardAchievement("achievement.rich_priest");
                        
                    }
                    break;

            }
        }

        /// <summary>
        /// A skin tier: the kopek total needed and the name of the Spine skin to apply.
        /// </summary>
        [System.Serializable]
        public class UpgradeTier
        {
            public int Kopeks;
            public string Skin;
        }

    }
}
