
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using dorvino.code.engine;
using dorvino.code.game.ui;

using dorvino.code.game.utils;

namespace dorvino.code.game {
    /// <summary>
    /// Achievements screen that lists unlocked achievements first and scrolls with the menu
    /// buttons.
    /// </summary>
    public class AchievementsMenuManager : dorvino.code.engine.ui.menus.DorvinoShowHideScreenManager {
        [Header("References")]
        public ScrollRect scrollRect;
        public RectTransform scrollContentRect;
        public ControllerAwarePrompt ClosePrompt;

        [Header("Templates")]
        public GameObject CellTemplate;

        [Header("Data")]
        public List<AchievementData> Achievements;
        
        public float scrollSpeed = 0.2f;

        public void OnCloseClicked() {
            CloseMenu();
        }

        protected override void OnMenuAdded(DorvinoEventArgs eventArgs) {
            base.OnMenuAdded(eventArgs);

            UpdatePrompts(ClosePrompt.gameObject);

            PopulateAchivementsPanel();
        }

        void AddEntry(AchievementData achievement) {
            if (achievement == null) {
                return;
            }

            // Cells whose template lacks UIAchievementCell are left unparented and are not shown
            // in the list.
            GameObject newCell = Instantiate(CellTemplate);
            UIAchievementCell achievementCell = newCell.GetComponent<UIAchievementCell>();
            if (achievementCell == null) {
                return;
            }

            string achievementName = achievement.AchievementName;
            bool unlocked = DorvinoGame.CurrentGame.Achievements.AchievementWasAwarded(achievementName);
            bool hidden = achievement.Hidden;

            achievementCell.SetAchievementData(achievementName, hidden, unlocked, achievement.AchievementImage);
            achievementCell.transform.SetParent(scrollContentRect, false);
        }

        /// <summary>
        /// Order is: null entries last, then unlocked, then locked visible, then locked hidden;
        /// each group sorted by name.
        /// </summary>
        static int CompareAchievements(AchievementData a, AchievementData b) {
            // null cases
            if (a == null) {
                return (b == null) ? 0 : 1;
            }
            else if (b == null) {
                return -1; // a cannot be null if we are here, b will be so a<b
            }

            // Award state is read on every comparison, so it must not change while the sort runs.
            bool unlockedA = DorvinoGame.CurrentGame.Achievements.AchievementWasAwarded(a.AchievementName);
            bool unlockedB = DorvinoGame.CurrentGame.Achievements.AchievementWasAwarded(b.AchievementName);

            if (unlockedA) {
                return unlockedB ? a.AchievementName.CompareTo(b.AchievementName) : -1;
            }
            else if (unlockedB) {
                return 1;
            }

            // from here on a and b are both locked, but achievements will not get unlocked from
            // here on, so the locked/unlocked value is constant and marked as such.

            // hidden becomes first sort priority, a and b have the same lock state.
            if (a.Hidden) {
                // Hidden locked achievements sort after visible locked ones.
                return b.Hidden ? a.AchievementName.CompareTo(b.AchievementName) : 1;
            }
            else if (b.Hidden) {
                return -1;
            }

            // String sorting by achievement name, from here on a and b are both not hidden
            // and both locked. 
            return a.AchievementName.CompareTo(b.AchievementName);
        }

        void PopulateAchivementsPanel() {
            // Empty everything out
            foreach (Transform child in scrollContentRect) {
                // Old cells are destroyed before the list is rebuilt, so reopening the menu does
                // not duplicate entries.
                GameObject.Destroy(child.gameObject);
            }
            Achievements.Sort(CompareAchievements);
            foreach (AchievementData achievement in Achievements) {
                AddEntry(achievement);
            }
        }

        protected override void OnUpdate() {
            base.OnUpdate();

            if (!isVisible) return;
            if (UIControllerDisconnect.disconnectInProgress) return;

            // Scrolling is scaled by frame time, so scrollSpeed is the fraction of the list
            // scrolled per second.
            if (playerController.PlayerInput.GetButton("MenuUp")) {
                scrollRect.verticalNormalizedPosition += scrollSpeed * Time.deltaTime;
            }

            if (playerController.PlayerInput.GetButton("MenuDown")) {
                scrollRect.verticalNormalizedPosition -= scrollSpeed * Time.deltaTime;
            }

        }



    }
}
