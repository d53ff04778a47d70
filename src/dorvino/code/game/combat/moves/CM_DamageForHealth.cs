using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.moves {
    //you can use this Combat Move to create buffs and spells that cost Health to cast. Be carefull because this Combat Move will instantly damage you for a percentCurrentHealth
    class CM_DamageForHealth : CombatMoveScript {
        [Header("Number of affected enemies")]
        public int NrOfEnemies;
        [Header("Enemies search radius")]
        public float Radius;
        [Header("Amount of health lost")]
        [Range(0, 1)]
        public float PercentOfHealth;

        public LayerMask EnemyLayer;

        public override void OnCombatMoveStart() {
            base.OnCombatMoveStart();

            var allEnemies = DorvinoPhysics.GetAllEnemies(sourceEntity.transform, Radius, EnemyLayer, out var enemiesNr);

            var stats = sourceEntity.GetComponent<CharacterStats>();
            // A higher BadLuckRatio shrinks the cost: with ratio 0.2, willpower 100 and
            // PercentOfHealth 0.3, the cost is 100 × 0.3 × 0.8 = 24.
            var badLuckCompensation = 1 - stats.BadLuckRatio;

            var healthLost = stats.CurrentWillpower * PercentOfHealth * badLuckCompensation;

            // At most NrOfEnemies enemies are hit, taken in the order GetAllEnemies returns them,
            // and each takes the full cost amount.
            for(int i = 0; i < enemiesNr && i < NrOfEnemies; i++) {
                var entityEnemy = allEnemies[i].GetComponent<Entity>();

                //we use Pure Damage instead of just Dealing Damage, so we won't twirl spell damage into this
                CombatRules.DealPureDamage(entityEnemy, healthLost, default(Vector2), default(Vector2), false, false, false, "CM_DamageForHealth");    
            }

            //then we deal this to the character
            
            CombatRules.DealPureDamage(sourceEntity, healthLost, default(Vector2), default(Vector2), false, false, false, "CM_DamageForHealth");
        }
    }
}
