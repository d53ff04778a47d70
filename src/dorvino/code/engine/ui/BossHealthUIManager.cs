/*
 * Shows screen-space health bars for bosses. Each frame, Update drains five persistent bus events
 * under one subscriber name: boss show and hide events add or clear bars, Zaldezo show and hide
 * events toggle a flag, and entity-killed events shrink the matching bar. The canvas is active
 * only while both flags are set and the UI-hidden setting is off. Bars live in listOfBosses; each
 * fill follows its stats' HealthRatio every frame, and a bar at zero health or whose entity was
 * killed scales to nothing over half a second and is then destroyed.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;

namespace dorvino.code.engine.ui {
    /// <summary>
    /// Links a boss's stats and entity to the fill image of its bar; the image's parent is the bar
    /// instance that gets scaled and destroyed.
    /// </summary>
    struct BossHealth {
        public CharacterStats CharStats;
        public Image HealthBar;
        public Entity Entity;
    }
    
    class BossHealthUIManager : MonoBehaviour{
        public Canvas Canvas;
        public GameObject HealthBarRoot;
        public GameObject HealthBarPrefab;
        public GameObject HpLvlIndicatorPrefab;

        /// <summary>
        /// Created in Start. BossHealth is a struct, so Contains and Remove match entries by their
        /// field values.
        /// </summary>
        List<BossHealth> listOfBosses;

        /// <summary>
        /// One subscriber name shared by all five persistent event queues this manager reads.
        /// </summary>
        const string UniqueName = "boss_health_ui_manager";
        bool isBossHealthVisible = false;
        bool isZaldezoUIVisible = false;

        void Start() {
            Canvas.renderMode = RenderMode.ScreenSpaceCamera;
            Canvas.worldCamera = Globals.Instance.UICamera;
            
            listOfBosses = new List<BossHealth>();

            // The delegates are created once so the same instances are passed to
            // ProcessPersistentEvents every frame instead of a new conversion each call.
            OnShowBossUI_cb = OnShowBossUI;
            OnHideBossUI_cb = OnHideBossUI;
            OnHideZaldezoUI_cb = OnHideZaldezoUI;
            OnShowZaldezoUI_cb = OnShowZaldezoUI;
            OnEntityKilled_cb = OnEntityKilled;
        }

        void Update() {
            // All three must hold; for example, a boss bar shown while the Zaldezo UI is hidden
            // keeps the canvas off.
            bool isActive = isZaldezoUIVisible && isBossHealthVisible && !DorvinoGame.MetaData.Settings.IsUIHidden;
            Canvas.gameObject.SetActive(isActive);

            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ShowBossHealthBar, UniqueName, OnShowBossUI_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HideBossHealthBar, UniqueName, OnHideBossUI_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HideZaldezoUI, UniqueName, OnHideZaldezoUI_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ShowZaldezoUI, UniqueName, OnShowZaldezoUI_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntityKilled, UniqueName, OnEntityKilled_cb);

            UpdateHealthBars();
        }

        void UpdateHealthBars() {
            for(int i = listOfBosses.Count - 1; i >= 0; --i){
                BossHealth bossHealth = listOfBosses[i];

                float value = bossHealth.CharStats.HealthRatio;
                bossHealth.HealthBar.fillAmount = value;
                // A bar at zero starts one shrink tween, once no other tween runs on it.
                if (value == 0 && !DOTween.IsTweening(bossHealth.HealthBar.transform.parent)) {
                    // The grow-in tween from AddHealthBar also runs on this parent, so a bar that
                    // reaches zero while still appearing only starts shrinking after that
                    // finishes.
                    Tweener bossdestroyTween = bossHealth.HealthBar.transform.parent.DOScale(Vector3.zero, 0.5f);
                    bossdestroyTween.OnComplete(() => {
                        RemoveHealthBar(bossHealth);
                    });
                }
            }
        }

        private DorvinoBusSystem.FrameEventCallback
            OnShowBossUI_cb, OnHideBossUI_cb, OnHideZaldezoUI_cb, OnShowZaldezoUI_cb, OnEntityKilled_cb;

        void OnShowZaldezoUI(DorvinoEventArgs eventArgs) {
            isZaldezoUIVisible = true;
        }

        void OnHideZaldezoUI(DorvinoEventArgs eventArgs) {
            isZaldezoUIVisible = false;
        }


        void OnShowBossUI(DorvinoEventArgs eventArgs)
        {
            isBossHealthVisible = true;

            ShowBossHealthBarEventArgs showBossEventArgs = eventArgs as ShowBossHealthBarEventArgs;
            
            // Each show event adds one more bar, so several bosses can be displayed together; the
            // flag stays set until a hide event.
            AddHealthBar(showBossEventArgs.CharStats, showBossEventArgs.Entity, showBossEventArgs.HPLvlIndicators);
        }

        void OnHideBossUI(DorvinoEventArgs eventArgs)
        {
            // Hiding removes every bar at once, with no shrink animation.
            isBossHealthVisible = false;

            for(int i = listOfBosses.Count - 1; i >= 0; --i){
                RemoveHealthBar(listOfBosses[i]);
            }
        }

        void AddHealthBar(CharacterStats CharStats, Entity Entity, List<BossHPLvlIndicator> HPLvlIndicators)
        {
            GameObject newHealthBar = Instantiate(HealthBarPrefab, HealthBarRoot.transform);
            // The bar starts at zero scale and grows to full size over half a second.
            newHealthBar.transform.localScale = Vector3.zero;

            Transform healthBar = newHealthBar.transform.Find("health_bar_background");

            Tweener bossTween = newHealthBar.transform.DOScale(new Vector3(1, 1, 1), 0.5f);
            // Level markers are added only once the grow-in has completed.
            bossTween.OnComplete(() => {
                if (HPLvlIndicators != null) {
                    RectTransform hpRawImageRect = HealthBarRoot.GetComponent<RectTransform>();
                    foreach (BossHPLvlIndicator lvlIndicator in HPLvlIndicators) {
                        RectTransform currHealthBar = healthBar as RectTransform;
                        GameObject hpLvlIndicator = Instantiate(HpLvlIndicatorPrefab, healthBar);
                        RectTransform indicatorRT = hpLvlIndicator.GetComponent<RectTransform>();

                        // x is the background width times HPRatio, e.g. a 400-wide background with
                        // HPRatio 0.25 puts the marker 200 from its anchor; y lowers it by half
                        // its own height.
                        indicatorRT.anchoredPosition = new Vector2(currHealthBar.rect.size.x * lvlIndicator.HPRatio, -indicatorRT.rect.size.y / 2);

                        // Without an indicator sprite the prefab's own image is kept.
                        if (lvlIndicator.HealthLvlIndicatorSprite) {
                            Image Img = hpLvlIndicator.GetComponent<Image>();
                            Img.sprite = lvlIndicator.HealthLvlIndicatorSprite;
                        }
               
                    }
                }
            });

            // The stored image is the background's Image, whose fillAmount UpdateHealthBars
            // drives.
            BossHealth bossHealth = new BossHealth() {
                CharStats = CharStats,
                HealthBar = healthBar.GetComponent<Image>(),
                Entity = Entity
            };

            listOfBosses.Add(bossHealth);
        }

        void RemoveHealthBar(BossHealth bossHealth) {
            // A bar already removed, e.g. by a hide event, the zero-health path or a kill event,
            // is skipped here, so its object is not destroyed twice.
            if (!listOfBosses.Contains(bossHealth)) return;
            Destroy(bossHealth.HealthBar.transform.parent.gameObject);
            listOfBosses.Remove(bossHealth);
        }

        void OnEntityKilled(DorvinoEventArgs eventArgs) {
            EntityKilledEventArgs args = eventArgs as EntityKilledEventArgs;

            for (int i = listOfBosses.Count - 1; i >= 0; --i) {
                BossHealth bossHealth = listOfBosses[i];
                // Entities are compared by reference; every bar of that entity starts a shrink,
                // with no check for a tween already running on it.
                if (bossHealth.Entity == args.Entity) {
                    Tweener bossdestroyTween = bossHealth.HealthBar.transform.parent.DOScale(Vector3.zero, 0.5f);
                    bossdestroyTween.OnComplete(() => {
                        RemoveHealthBar(bossHealth);
                    });
                }
            }
        }
    }
}
