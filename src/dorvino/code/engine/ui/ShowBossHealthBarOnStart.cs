/*
 * Boss component that on Start fetches its references and posts a persistent ShowBossHealthBar
 * event carrying its entity, its CharacterStats and the configured HP level indicators.
 */
using System.Collections.Generic;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.components;
using dorvino.code.game.utils;
using dorvino.code.engine;
using UnityEngine;

namespace dorvino.code.engine.UI
{
    
    /// <summary>
    /// Makes Unity add CharacterStats alongside this component, so the GetComponent call in Start
    /// finds one.
    /// </summary>
    [RequireComponent(typeof(CharacterStats))]
    public class ShowBossHealthBarOnStart : DorvinoBehaviour
    {
        [SerializeField]
        public List<ui.BossHPLvlIndicator> BossHPLvlIndicators;
                
        public void Start()
        {
            GetReferences();
            // Event ShowBossHealthBar hands the entity, its stats and the indicator list to whichever handler
            // shows the boss bar.
            Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.ShowBossHealthBar, new ShowBossHealthBarEventArgs()
            {
                Entity = this.entity,
                CharStats = GetComponent<CharacterStats>(),
                HPLvlIndicators = BossHPLvlIndicators
            });
        }
    }
    
}
