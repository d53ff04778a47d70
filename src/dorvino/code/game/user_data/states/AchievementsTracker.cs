/*
 * Counts gameplay events into an AchievementsData block and awards achievements when thresholds
 * are met. Awarded ids live in the global meta data rather than in the save. Each new award saves
 * that global data and, when player 0 exists, shows a notification with the localized name.
 * Counters and sets are kept in the per-save data passed to the constructor.
 */
using System.Linq;
using dorvino.code.engine;
using dorvino.code.game.enums;
using dorvino.code.game.gameplay;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.user_data.states
{
    public class AchievementsTracker
    {
        private AchievementsData data;

        /// <summary>
        /// The six altars that must all be attacked to earn achievement.bad_faith.
        /// </summary>
        private string[] checkedAltars = {
            "chernobog",
            "dazbog",
            "perun",
            "svarog",
            "veles",
            "mokosh"
        };

        public AchievementsTracker(AchievementsData data)
        {
            this.data = data;
        }

        public bool AchievementWasAwarded(string id)
        {
            return DorvinoGame.MetaData.AwardedAchievementIds.Contains(id);
        }

        /// <summary>
        /// Duplicates are ignored, so the global save is written only for a new id.
        /// </summary>
        public void SaveAwardedAchievement(string id)
        {
            if (!DorvinoGame.MetaData.AwardedAchievementIds.Contains(id))
            {
                DorvinoGame.MetaData.AwardedAchievementIds.Add(id);
                DorvinoGame.MetaData.SaveGlobalData(false);
            }
        }

        public void AwardAchievement(string achievementId)
        {
            // The end-game award first checks the no-tools award, which recurses with a different
            // id and so cannot loop.
            if (achievementId == "achievement.endgame")
            {
                CheckCraftingAchievement();
            }

            if (!AchievementWasAwarded(achievementId))
            {
                // Recorded before the player lookup, so a missing player skips only the
                // notification, not the award.
                SaveAwardedAchievement(achievementId);

                var playerRef = Globals.Instance.CurentGameState.GetPlayer(0);
                if (playerRef == null)
                {
                    return;
                }

                var achievementText = LocalizedStrings.GetString(achievementId + ".name");
                // Empty localized text shows no notification.
                if (!string.IsNullOrEmpty(achievementText))
                {
                    Globals.Instance.GameActions
                        .ShowNotification(playerRef.transform.position, NotificationType.BabaDorvinoInfluence, 0.0f, achievementText);
                }
            }
        }

        private void CheckCraftingAchievement()
        {
            if (!data.hasCraftedTools)
            {
                AwardAchievement("achievement.no_tools");
            }
        }

        public void AltarAttacked(string id)
        {
            // Ids are lowercased before storing, so Perun and perun count once.
            id = id.ToLowerInvariant();

            if (data.AttackedAltars.Contains(id))
            {
                return;
            }

            data.AttackedAltars.Add(id);
            CheckAltarAchievement();
        }

        private void CheckAltarAchievement()
        {
            // Fewer stored altars than listed ones cannot cover the list, so the loop is skipped.
            if (data.AttackedAltars.Count < checkedAltars.Length)
            {
                return;
            }

            foreach (var altar in checkedAltars)
            {
                if (!data.AttackedAltars.Contains(altar.ToLowerInvariant()))
                {
                    return;
                }
            }

            AwardAchievement("achievement.bad_faith");
        }

        public void ToolCrafted(string weapon_id)
        {
            // Any crafted id other than hammer counts as a tool, which rules out
            // achievement.no_tools at the end.
            if (weapon_id != "hammer")
            {
                data.hasCraftedTools = true;
            }
        }

        public void PersonalityCheck(string id, int value, Reputation reputation)
        {
            // A score of 27 or more in one of four personalities gives its achievement. Selfish
            // maps to personality_greedy, and other ids give nothing.
            if (value >= 27)
            {
                switch (id)
                {
                    case "aggressive":
                        AwardAchievement("achievement.personality_aggressive");
                        break;

                    case "selfish":
                        AwardAchievement("achievement.personality_greedy");
                        break;

                    case "foolish":
                        AwardAchievement("achievement.personality_foolish");
                        break;

                    case "righteous":
                        AwardAchievement("achievement.personality_righteous");
                        break;
                }
            }

            // Balanced needs all four personalities at exactly 7, and it is checked only when the
            // passed value is 7.
            if (value == 7)
            {
                if (reputation.GetReputationData("aggressive").Value == 7 &&
                    reputation.GetReputationData("selfish").Value == 7 &&
                    reputation.GetReputationData("foolish").Value == 7 &&
                    reputation.GetReputationData("righteous").Value == 7)
                {
                    AwardAchievement("achievement.personality_balanced");
                }
            }
        }

        public void ThrowEnemy()
        {
            // The counter keeps rising past 10; repeat calls reach AwardAchievement, but the
            // awarded check stops duplicates.
            data.bearclawThrownEnemies++;

            if (data.bearclawThrownEnemies >= 10)
            {
                AwardAchievement("achievement.tool_bearpaw");
            }
        }

        public void PullEnemy()
        {
            data.chainforkPulledEnemies++;

            if (data.chainforkPulledEnemies >= 10)
            {
                AwardAchievement("achievement.tool_chainfork");
            }
        }

        public void Flirt(string character)
        {
            character = character.ToLowerInvariant();

            if (data.FlirtedWith.Contains(character))
            {
                return;
            }

            data.FlirtedWith.Add(character);

            // Three distinct lowercased names earn achievement.heated_heart.
            if (data.FlirtedWith.Count >= 3)
            {
                AwardAchievement("achievement.heated_heart");
            }
        }

        public void KillChicken()
        {
            data.killedChickens++;

            // From the 13th kill on, every kill plays the happy sound, while the award itself
            // happens once.
            if (data.killedChickens >= 13)
            {
                AwardAchievement("achievement.chicken_killer");

                var soundID = "event:/characters/chicken/chicken_happy";
                utils.DorvinoAudioHelper.TryPlaySoundWithID(soundID);
            }
        }

        /// <summary>
        /// Only accumulates totals; no achievement is checked here.
        /// </summary>
        public void SpendCurrency(int gold, int bodyParts)
        {
            data.spentGold += gold;
            data.spendBodyParts += bodyParts;
        }
    }
}
