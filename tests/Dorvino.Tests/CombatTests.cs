// Combat: an attack resolved between two fighters (CombatRules), the stats it reads and changes
// (CharacterStats), buffs driven by the fight (BuffHolder / Buff), and the object pool.
using System;
using System.Collections.Generic;
using dorvino.code.engine;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat;
using dorvino.code.game.combat.damagereffects;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.combat.moves;
using dorvino.code.game.components.attackdata;
using dorvino.code.game.components;
using dorvino.code.game.gameplay;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;
using Spine;
using Spine.Unity;
using UnityEngine;
using Xunit;

namespace Dorvino.Tests
{
    /// <summary>
    /// Each test builds its own world and fighters through CombatFixture and advances time with
    /// EngineLoop, one frame being 1/60 s. The asserted numbers follow from the attributes given to
    /// each fighter and from the formulas noted above the helpers, traced row by row below.
    /// </summary>
    public class CombatTests
    {
        /// <summary>
        /// xUnit makes a new instance of this class for every test, so this reset runs before each
        /// one and clears the static engine state the previous test left behind.
        /// </summary>
        public CombatTests()
        {
            EngineLoop.Reset();
        }

        // Non-players add max stamina to max willpower: Body 2, Mind 1 gives 30 + 50 = 80; Body 1, Mind 1 gives 60.
        // Damage is 5 + 5 * Body + Fate: 15 for the bandit.
        private static (CharacterStats bandit, CharacterStats wolf) Duel(string wolfTags = "enemy", params Type[] wolfParts)
        {
            // The global systems come first, so the fighters woken next find the entity store, bus
            // and game session already in place.
            CombatFixture.World();
            CharacterStats bandit = CombatFixture.Fighter("bandit", 2, 1, 0);
            CharacterStats wolf = CombatFixture.Fighter("wolf", 1, 1, 0, wolfTags, wolfParts);
            // After this frame both fighters stand at full willpower, 80 for the bandit and 60 for
            // the wolf, which every hit below is measured against.
            EngineLoop.RunFrame();
            return (bandit, wolf);
        }

        // A hit as a damager's DamagerDealDamage effect lands it: attack values from the attacker, then resolved.
        private static void Strike(CharacterStats attacker, CharacterStats defender, bool melee = false, bool force = false,
            Action<AttackValues> adjust = null)
        {
            // Attack values are taken from the attacker's current stats. Adjust can then overwrite
            // fields such as ComputedDamage or ArmorPiercing, which lets a test fix a hit's size
            // instead of deriving it from Body.
            AttackValues values = CombatRules.ComputeAttackValues(attacker.Entity, null);
            adjust?.Invoke(values);
            // Resolution happens inside this call: most tests read willpower and the heard events
            // right after Strike, with no frame run in between.
            CombatRules.ResolveAttackDamage(attacker.Entity, defender.Entity, values, Vector2.right, Vector2.zero, false, melee, force);
        }

        /// <summary>
        /// Every event the fighter's entity posts to itself is appended with its id, in order of
        /// posting. The list stays live, so events posted after Listen returns keep arriving in it.
        /// </summary>
        private static List<(uint id, DorvinoEventArgs args)> Listen(CharacterStats fighter)
        {
            var heard = new List<(uint, DorvinoEventArgs)>();
            fighter.Entity.RegisterForEvents((id, args) => heard.Add((id, args)));
            return heard;
        }

        private static List<DorvinoEventArgs> FromBus(uint eventId)
        {
            var served = new List<DorvinoEventArgs>();
            // Drains the bus's persistent events with this id under one listener name. Tests count
            // the result, such as exactly one EntityDamaged for each hit that lands.
            Globals.Instance.Events.ProcessPersistentEvents(eventId, "combat_tests", args => served.Add(args));
            return served;
        }

        // ---- (1) an attack between two entities ----

        [Fact]
        public void AttackTakesTheAttackersDamageOffTheDefenderAndPostsTheHitToBothAndToTheBus()
        {
            var (bandit, wolf) = Duel();
            var banditHeard = Listen(bandit);
            var wolfHeard = Listen(wolf);

            // The bandit's damage is 5 + 5 * 2 + 0 = 15, so the wolf's 60 willpower drops to 45.
            Strike(bandit, wolf);
            EngineLoop.RunFrame();

            Assert.Equal(45f, wolf.CurrentWillpower);
            var hit = Assert.IsType<HitResultsEventArgs>(Assert.Single(wolfHeard, e => e.id == DorvinoEvents.Hit).args);
            // Nothing reduces this hit, so damage given and taken are both 15, and 45 is the
            // wolf's willpower afterwards.
            Assert.Equal((15f, 15f, 45f, false), (hit.DamageGiven, hit.DamageTaken, hit.DefenderHealth, hit.IsCritical));
            Assert.Same(bandit.Entity, hit.Attacker);
            // The attacker is handed the very args object the defender got, not a copy of it.
            Assert.Same(hit, Assert.Single(banditHeard, e => e.id == DorvinoEvents.HasHitOther).args);
            Assert.DoesNotContain(banditHeard, e => e.id == DorvinoEvents.HasKilledOther);
            // The bus carries that same object too, once, under EntityDamaged.
            Assert.Same(hit, Assert.Single(FromBus(DorvinoEvents.EntityDamaged)));
        }

        // Order: critical, then the incoming multipliers, then armour less piercing (never below 0), at least 1.
        [Theory]
        [InlineData(100f, 1f, 1f, 0f, 0f, false, 30f)]
        [InlineData(100f, 0.5f, 1f, 3f, 0f, false, 12f)]
        [InlineData(0f, 0.5f, 0.5f, 0f, 0f, true, 3.75f)]
        [InlineData(0f, 0.5f, 0.5f, 0f, 0f, false, 7.5f)]
        [InlineData(0f, 1f, 1f, 20f, 0f, false, 1f)]
        [InlineData(0f, 1f, 1f, 20f, 10f, false, 5f)]
        [InlineData(0f, 1f, 1f, 5f, 10f, false, 15f)]
        public void DamageGivenFollowsCriticalMultipliersAndArmour(float critChance, float incoming, float incomingMelee,
            float armour, float piercing, bool melee, float expected)
        {
            var (bandit, wolf) = Duel();
            // AddStatMod takes an id, a stat, a multiplier and then an added amount, as the axe
            // numbers further down show; here critChance is simply added to the bandit's critical
            // chance.
            bandit.AddStatMod("lucky_charm", Stat.CriticalChance, 1f, critChance);
            wolf.AddStatMod("hide", Stat.IncomingDamageMultiplier, incoming, 0f);
            wolf.AddStatMod("thick_hide", Stat.IncomingMeleeDamageMultiplier, incomingMelee, 0f);
            wolf.AddStatMod("fur", Stat.Resistance, 1f, armour);
            // One frame lets all four mods reach the stats before the strike.
            EngineLoop.RunFrame();
            var wolfHeard = Listen(wolf);

            // Rows traced from 15: a crit doubles it to 30; halved to 15, then armour 3 gives 12;
            // melee halves it twice to 3.75, non-melee once to 7.5; armour 20 would go below zero,
            // so the floor of 1 applies; piercing 10 cuts armour 20 to 10, giving 5; piercing 10
            // against armour 5 leaves 0 armour, so 15 stays.
            Strike(bandit, wolf, melee, adjust: v => v.ArmorPiercing = piercing);

            var hit = (HitResultsEventArgs)Assert.Single(wolfHeard, e => e.id == DorvinoEvents.Hit).args;
            // Compared to three decimal places.
            Assert.Equal(expected, hit.DamageGiven, 3);
            Assert.Equal(critChance > 0f, hit.IsCritical);
            // Willpower falls from 60 by exactly the damage given.
            Assert.Equal(60f - expected, wolf.CurrentWillpower, 3);
        }

        // Hits that never land post nothing; hits on an untouchable defender are posted with nothing taken.
        [Theory]
        [InlineData("dodges", false, 0f, 60f)]
        [InlineData("is dead", false, 0f, 60f)]
        [InlineData("gets a zero-damage hit", false, 0f, 60f)]
        [InlineData("ignores damage", true, 0f, 60f)]
        [InlineData("has its hurtbox off", true, 0f, 60f)]
        [InlineData("has its hurtbox off, hit forced", true, 15f, 45f)]
        [InlineData("is in god mode at 10", true, 9f, 1f)]
        public void HitThatIsDodgedOrBlockedTakesNothing(string defender, bool hitPosted, float taken, float healthLeft)
        {
            var (bandit, wolf) = Duel();
            bool force = false;
            // The default matches the bandit's own 15, so in each row only the chosen case changes
            // the outcome.
            float damage = 15f;
            switch (defender)
            {
                // Adding 100 to the dodge chance makes every hit miss.
                case "dodges": wolf.AddStatMod("evasion", Stat.DodgeHitChance, 1f, 100f); break;
                case "is dead": wolf.Entity.IsDead = true; break;
                case "gets a zero-damage hit": damage = 0f; break;
                case "ignores damage": wolf.IgnoreDamage = true; break;
                case "has its hurtbox off": wolf.IsHurtboxDisabled = true; break;
                case "has its hurtbox off, hit forced": wolf.IsHurtboxDisabled = true; force = true; break;
                // In this row a 15-point hit against 10 willpower is recorded as 9 taken and
                // leaves 1.
                case "is in god mode at 10": wolf.GodMode = true; wolf.CurrentWillpower = 10f; break;
            }
            EngineLoop.RunFrame();
            var wolfHeard = Listen(wolf);

            // Force is set only in the forced row. There the hit lands despite the disabled
            // hurtbox and takes the full 15.
            Strike(bandit, wolf, force: force, adjust: v => v.ComputedDamage = damage);

            Assert.Equal(hitPosted, wolfHeard.Exists(e => e.id == DorvinoEvents.Hit));
            // The bus posting follows the self event: one EntityDamaged when the hit is posted,
            // none when it is not.
            Assert.Equal(hitPosted, FromBus(DorvinoEvents.EntityDamaged).Count == 1);
            if (hitPosted)
            {
                Assert.Equal(taken, ((HitResultsEventArgs)wolfHeard.Find(e => e.id == DorvinoEvents.Hit).args).DamageTaken);
            }
            Assert.Equal(healthLeft, wolf.CurrentWillpower);
            // No row may destroy the wolf, the god-mode row at 1 willpower included.
            Assert.DoesNotContain(wolfHeard, e => e.id == DorvinoEvents.Destroyed);
        }

        // Zaldezo's shield: stamina soaks a hit from within 90 degrees of his facing, the rest reaches willpower.
        [Theory]
        [InlineData(1f, 15f, 0f, 15f)]
        [InlineData(1f, 40f, 10f, 40f)]
        [InlineData(-1f, 15f, 15f, 15f)]
        public void RaisedShieldSoaksFrontalHitsWithStamina(float attackerX, float damage, float willpowerLost, float taken)
        {
            // The tags shield and zaldezo switch on the shield rule, and MovementData supplies the
            // Facing it compares against.
            var (bandit, wolf) = Duel("shield zaldezo", typeof(MovementData));
            wolf.GetComponent<MovementData>().Facing = Vector2.right;
            // The wolf stays at the origin facing right, so an attacker at x = 1 is straight
            // ahead. At x = -1 the attacker is behind, 180 degrees off, outside the 90-degree
            // cone.
            bandit.transform.position = new Vector3(attackerX, 0f, 0f);
            var wolfHeard = Listen(wolf);

            // Rows: 15 from the front is soaked whole, leaving stamina 15; 40 from the front
            // spends all 30 stamina and sends 10 on to willpower, leaving 50; 15 from behind all
            // reaches willpower, leaving 45, and stamina stays at 30.
            Strike(bandit, wolf, adjust: v => v.ComputedDamage = damage);

            Assert.Equal(60f - willpowerLost, wolf.CurrentWillpower);
            // The wolf starts with 30 stamina (Body 1). The soaked part comes off it, and it never
            // goes below 0.
            Assert.Equal(Math.Max(0f, 30f - (damage - willpowerLost)), wolf.CurrentStamina);
            // DamageTaken counts the whole hit, the soaked part included.
            Assert.Equal(taken, ((HitResultsEventArgs)wolfHeard.Find(e => e.id == DorvinoEvents.Hit).args).DamageTaken);
        }

        // A killing blow: the defender dies (its CharacterState marks the entity dead), the death goes on the bus,
        // and the attacker hears of the kill (of an enemy too when the defender is tagged "enemy").
        [Theory]
        [InlineData("enemy", true, true)]
        [InlineData("", true, false)]
        [InlineData("enemy", false, false)]
        public void KillingBlowKillsTheDefenderAndTellsTheKiller(string wolfTags, bool byBandit, bool enemyKill)
        {
            // CharacterState is added because it is what marks the dying entity dead.
            var (bandit, wolf) = Duel(wolfTags, typeof(CharacterState));
            // At 10 willpower a 15-point strike or 15 points of pure damage both kill.
            wolf.CurrentWillpower = 10f;
            var banditHeard = Listen(bandit);
            var wolfHeard = Listen(wolf);

            if (byBandit)
            {
                Strike(bandit, wolf);
            }
            else
            {
                // Pure damage has no attacker, so the recorded killer is null and the bandit hears
                // nothing.
                CombatRules.DealPureDamage(wolf.Entity, 15f);
            }

            Entity killer = byBandit ? bandit.Entity : null;
            Assert.Equal(0f, wolf.CurrentWillpower);
            Assert.True(wolf.Entity.IsDead);
            Assert.Same(killer, ((EntityKilledEventArgs)Assert.Single(wolfHeard, e => e.id == DorvinoEvents.Destroyed).args).Killer);
            var death = (EntityKilledEventArgs)Assert.Single(FromBus(DorvinoEvents.EntityKilled));
            Assert.Equal((wolf.Entity, killer), (death.Entity, death.Killer));
            Assert.Equal(byBandit, banditHeard.Exists(e => e.id == DorvinoEvents.HasKilledOther));
            // The enemy-kill event needs both the bandit's own blow and the defender's "enemy"
            // tag.
            Assert.Equal(enemyKill, banditHeard.Exists(e => e.id == DorvinoEvents.HasKilledEnemy));

            wolfHeard.Clear();
            // A dead defender posts nothing at all when struck again.
            Strike(bandit, wolf);
            Assert.Empty(wolfHeard);
        }

        // The gold-health blessing lets the player's coins soak part of the player's own damage, never an enemy's.
        [Fact]
        public void GoldHealthBlessingLeavesTheCoinsAloneWhenAnEnemyIsHit()
        {
            var (bandit, wolf) = Duel();
            // The blessing is granted through the active save's charm data, and the coins sit on
            // the session's player.
            DorvinoGame.CurrentGame.GetSaveData().CharacterData.Charms.Blessings.Add("blessing_witch_gold_health");
            DorvinoGame.CurrentGame.Player.NrOfCoins = 100;

            for (int i = 0; i < 3; i++)
            {
                // Three 15-point strikes take the wolf from 60 to 15, and no coin is spent, since
                // the one hit is not the player.
                Strike(bandit, wolf);
            }

            Assert.Equal(100, DorvinoGame.CurrentGame.Player.NrOfCoins);
            Assert.Equal(15f, wolf.CurrentWillpower);
        }

        // A combat move as an AI or the player starts it: the animation's hit event spawns the move's damager,
        // which hits the enemy in reach; the move ends with its animation and cools down.
        [Fact]
        public void CombatMoveSpawnsItsDamagerOnTheHitEventAndTheDamagerWoundsTheEnemyInReach()
        {
            // The pack must be registered in Resources before SwordsmanAndWolf builds the world
            // with the "combat" pack, or there is nothing to load.
            CombatFixture.CombatPack();
            var (bandit, wolf) = SwordsmanAndWolf(1f);
            CombatMoves moves = bandit.GetComponent<CombatMoves>();
            var banditHeard = Listen(bandit);
            var wolfHeard = Listen(wolf);

            // 1 << 9 is the bit of layer 9, which SwordsmanAndWolf names Enemy and puts the wolf
            // on. The move counts as active as soon as this call returns.
            moves.ExecuteCombatMove("Slash", "attack", 1 << 9);
            Assert.True(moves.HasActiveMove("Slash"));
            // 120 frames is 2 s; the attack animation lasts 0.5 s with its hit event at 0.2 s, so
            // the move ends well inside that.
            EngineLoop.RunUntil(() => !moves.HasActiveMove(), 120);

            Assert.False(moves.HasActiveMove());
            // The circle of radius 1.5 spawned at the bandit reaches the wolf at x = 1 and deals
            // the bandit's 15.
            Assert.Equal(45f, wolf.CurrentWillpower);
            var hit = (HitResultsEventArgs)Assert.Single(wolfHeard, e => e.id == DorvinoEvents.Hit).args;
            Assert.Same(bandit.Entity, hit.Attacker);
            // CombatPack sets Slash as a melee attack, and the hit reports it as melee.
            Assert.True(hit.IsMelee);
            Assert.Contains(banditHeard, e => e.id == DorvinoEvents.HasHitOther);
            Assert.Contains(banditHeard, e => e.id == DorvinoEvents.CombatMoveEnded);
            Assert.True(moves.IsCombatMoveInCooldown("Slash"));
            // During the cooldown a second call starts no move.
            moves.ExecuteCombatMove("Slash", "attack", 1 << 9);
            Assert.False(moves.HasActiveMove());
        }

        // A move that ends before its own finish puts back what it changed on its fighter: hiding gives back the
        // pushback states, and the debuff's chant takes away its area indicator.
        [Theory]
        [InlineData("Hide")]
        [InlineData("Debuff")]
        public void MoveCutShortPutsBackWhatItChanged(string move)
        {
            // The pack, its extra moves and the area prefab are all set up before World, so the
            // content library picks them up when it loads the "combat" bundle.
            ContentLibraryPack pack = CombatFixture.CombatPack();
            GameObject area = EngineLoop.Prefab(new GameObject("debuff_area"));
            area.AddComponent<MeshRenderer>();
            MovePrefab(pack, "Hide", "CM_Hide");
            ((CM_Debuff)MovePrefab(pack, "Debuff", "CM_Debuff")).VFXEffectArea = area;
            CombatFixture.World(null, "combat");
            // Loading runs over frames; 60 frames, one second, is the limit.
            Assert.True(EngineLoop.RunUntil(() => Globals.Content.IsContentLoaded(), 60));
            CharacterStats bandit = CombatFixture.Swordsman("bandit");
            CharacterState state = bandit.GetComponent<CharacterState>();
            // Both pushback flags are granted and checked together as one mask.
            LifecycleState pushback = LifecycleState.PushedBack | LifecycleState.FocusedPushback;
            // The states are granted first, so Hide has something to take away.
            state.AvailableStates |= pushback;
            EngineLoop.RunFrame();
            CombatMoves moves = bandit.GetComponent<CombatMoves>();

            moves.ExecuteCombatMove(move, "attack");
            // Two frames let the move make its changes before they are checked.
            EngineLoop.RunFrames(2);
            // Hide must take the pushback states away. Debuff must add exactly one child, its area
            // indicator, to the fighter.
            Assert.Equal(move == "Hide", !state.HasAvailableState(pushback));
            Assert.Equal(move == "Debuff", Children(bandit.transform).Count == 1);
            // Cancelling cuts the move short instead of letting its animation finish.
            moves.ForceCancelActiveMove();
            EngineLoop.RunFrame();

            // After the cancel and one frame, the states are back and the area indicator is gone,
            // whichever move ran.
            Assert.True(state.HasAvailableState(pushback));
            Assert.Empty(Children(bandit.transform));
        }

        // The area attack lands its damager where the target stood when the move began, also when the move has no
        // area mark to show: the wolf 3 units away is hit.
        [Fact]
        public void AreaMoveLandsItsDamagerOnTheTarget()
        {
            ContentLibraryPack pack = CombatFixture.CombatPack();
            // Splash gets a damager whose numbers match slash_circle: radius 1.5, lifetime 0.2 s,
            // and it does not go when its growth ends.
            var splash = (CM_VodnikAOE)MovePrefab(pack, "Splash", "CM_VodnikAOE");
            splash.AnimationEvent = "hit";
            Damager data = CombatFixture.Add<Damager>(splash.gameObject);
            data.DamagerName = "slash_circle";
            data.DamagerData.CircleRadius = 1.5f;
            data.DamagerData.CircleLifetime = 0.2f;
            data.DamagerData.DestroyAfterGrowth = false;
            // With the bandit at the origin, a circle of radius 1.5 centred on him would fall 1.5
            // short of the wolf at x = 3. A hit therefore shows the damager was placed at the
            // target.
            var (bandit, wolf) = SwordsmanAndWolf(3f);
            CombatMoves moves = bandit.GetComponent<CombatMoves>();

            // The wolf's transform is passed as the move's target.
            moves.ExecuteCombatMove("Splash", "attack", 1 << 9, wolf.transform);
            EngineLoop.RunUntil(() => !moves.HasActiveMove(), 120);

            // The full 15 lands: 60 down to 45.
            Assert.Equal(45f, wolf.CurrentWillpower);
        }

        // The corrupted bandit's death leaves an explosion (the circular damager) that grows for the bandit's
        // grow duration, 0.6 s, and then goes, whatever its lifetime (0.1 s) says.
        [Fact]
        public void CorruptedBanditDeathExplosionLastsItsGrowDuration()
        {
            ContentLibraryPack pack = CombatFixture.CombatPack();
            // A second library id, Circular, resolves to the same circular damager prefab as
            // slash_circle.
            pack.Damagers.Items.Add(new LibraryItem { Id = "Circular", AssetPath = "Assets/Combat/slash_circle.prefab" });
            CombatFixture.World(null, "combat");
            Assert.True(EngineLoop.RunUntil(() => Globals.Content.IsContentLoaded(), 60));
            SkeletonData skeleton = new SkeletonData { name = "corrupted_bandit" };
            skeleton.AddAnimation("idle", 1f);
            skeleton.AddAnimation("death", 0.2f);
            GameObject go = new GameObject("corrupted_bandit");
            go.SetActive(false);
            CombatFixture.Add<Entity>(go);
            CharacterStats bandit = CombatFixture.Add<CharacterStats>(go);
            CombatFixture.Add<SkeletonAnimation>(go).skeletonDataAsset = SkeletonDataAsset.CreateRuntimeInstance(skeleton);
            CombatFixture.Add<MovementData>(go);
            CombatFixture.Add<CharacterState>(go);
            CombatFixture.Add<AnimationPlayback>(go);
            CombatFixture.Add<Damager>(go);
            var corrupted = CombatFixture.Add<CorruptedBanditBehaviour>(go);
            // The lifetime is set shorter than the grow duration, so the checks can tell which of
            // the two ends the explosion.
            corrupted.CircleLifetime = 0.1f;
            corrupted.CircleGrowDuration = 0.6f;
            go.SetActive(true);
            EngineLoop.RunFrame();

            // Killing the bandit starts its 0.2 s death animation, after which the explosion
            // appears.
            bandit.ForceKillEnemy();
            Assert.True(EngineLoop.RunUntil(() => Explosions() == 1, 60)); // after the death animation and 0.1 s
            EngineLoop.RunFrames(18); // 0.3 s on, past the lifetime
            // Counted 0.3 s after the explosion appeared, past its 0.1 s lifetime: it must still
            // be there.
            int growing = Explosions();
            EngineLoop.RunFrames(24); // 0.7 s on, past the grow duration

            // One explosion at 0.3 s and none at 0.7 s, so the 0.6 s grow duration decides when it
            // goes.
            Assert.Equal((1, 0), (growing, Explosions()));
        }

        /// <summary>
        /// Counts live DamagerAttackScript components anywhere in the scene; the death explosion
        /// shows up as one.
        /// </summary>
        private static int Explosions() => UnityEngine.Object.FindObjectsOfType<DamagerAttackScript>().Length;

        // The combat pack loaded, a swordsman, and a wolf on the Enemy layer the given distance to his right.
        private static (CharacterStats bandit, CharacterStats wolf) SwordsmanAndWolf(float wolfX)
        {
            CombatFixture.World(null, "combat");
            Assert.True(EngineLoop.RunUntil(() => Globals.Content.IsContentLoaded(), 60));
            // The layer gets its name before the wolf is placed on it.
            LayerMask.SetLayerName(9, "Enemy");
            CharacterStats bandit = CombatFixture.Swordsman("bandit");
            // The CircleCollider2D gives the wolf a collider for a damager's circle to find.
            CharacterStats wolf = CombatFixture.Fighter("wolf", 1, 1, 0, "enemy", typeof(CircleCollider2D));
            // Layer 9 matches the 1 << 9 mask the move tests pass.
            wolf.gameObject.layer = 9;
            wolf.transform.position = new Vector3(wolfX, 0f, 0f);
            EngineLoop.RunFrame();
            return (bandit, wolf);
        }

        // A move prefab of the content pack, as the combat pack holds its moves: one move script, no target needed.
        private static CombatMoveScript MovePrefab(ContentLibraryPack pack, string id, string script)
        {
            // The lowercased id serves as prefab name, resource path and asset file name alike, so
            // the library entry and the Resources registration agree.
            GameObject prefab = EngineLoop.Prefab(new GameObject(id.ToLowerInvariant()));
            // The script type is looked up by name in the game's assembly with throwing on, so a
            // misspelled name fails the test at once.
            var moveScript = (CombatMoveScript)CombatFixture.Add(prefab, typeof(CombatMove).Assembly.GetType("dorvino.code.game.combat.moves." + script, true));
            CombatMove move = CombatFixture.Add<CombatMove>(prefab);
            move.Settings.Name = id;
            move.Settings.NeedsTarget = false;
            Resources.Register("combat/" + prefab.name, move);
            pack.CombatMoves.Items.Add(new LibraryItem { Id = id, AssetPath = "Assets/Combat/" + prefab.name + ".prefab" });
            return moveScript;
        }

        // ---- (2) CharacterStats ----

        [Fact]
        public void StatModsChangeTheStatsTheRulesReadFromTheNextFrame()
        {
            CombatFixture.World();
            CharacterStats bandit = CombatFixture.Fighter("bandit", 2, 1, 0);
            EngineLoop.RunFrame();
            // Body 2 and Mind 1 give damage 5 + 10 = 15, stamina 50 and willpower 30 + 50 = 80.
            // Current willpower and stamina start full.
            Assert.Equal((15f, 50f, 80f), (bandit[Stat.Damage], bandit[Stat.MaxStamina], bandit[Stat.MaxWillpower]));
            Assert.Equal((80f, 50f), (bandit.CurrentWillpower, bandit.CurrentStamina));

            bandit.AddStatMod("axe", Stat.Damage, 2f, 3f);
            bandit.AddStatMod("bear_ring", Stat.Body, 1f, 1f);
            // A second mod under an id already in use is dropped, so only the first axe counts.
            bandit.AddStatMod("axe", Stat.Damage, 10f, 0f); // same id: ignored
            EngineLoop.RunFrame();

            // Body 3: damage (5 + 15) * 2 + 3, stamina 10 + 60, willpower 30 + 70.
            Assert.Equal((43f, 70f, 100f), (bandit[Stat.Damage], bandit[Stat.MaxStamina], bandit[Stat.MaxWillpower]));
            // Attack values read the same Damage stat the indexer shows.
            Assert.Equal(43f, CombatRules.ComputeAttackValues(bandit.Entity, null).ComputedDamage);

            bandit.RemoveStatMod("axe");
            bandit.RemoveStatMod("bear_ring");
            EngineLoop.RunFrame();
            // Removing by id takes each mod away whole: back to 15 and 80.
            Assert.Equal((15f, 80f), (bandit[Stat.Damage], bandit[Stat.MaxWillpower]));
        }

        // The player's attributes take the save's bonuses (none here) and +2 Body and Mind in story mode;
        // other characters hit softer and move slower in story mode.
        [Theory]
        [InlineData(DifficultyMode.Default, false, 15f, 3.3333f, 1f)]
        [InlineData(DifficultyMode.StoryMode, false, 6f, 1.8333f, 0.75f)]
        [InlineData(DifficultyMode.HardcoreMode, false, 15f, 3.3333f, 1.25f)]
        [InlineData(DifficultyMode.Default, true, 15f, 3.9333f, 1f)]
        [InlineData(DifficultyMode.StoryMode, true, 25f, 4.6f, 0.75f)]
        public void DifficultyAndPlayerShapeTheDerivedStats(DifficultyMode mode, bool player, float damage, float speed, float luckCost)
        {
            CombatFixture.World();
            // Difficulty is set before the fighter wakes, so its first stats already reflect it.
            DorvinoGame.CurrentGame.Difficulty = mode;
            // PlayerReference is what makes this fighter the player.
            CharacterStats fighter = player
                ? CombatFixture.Fighter("zaldezo", 2, 1, 0, "", typeof(PlayerReference))
                : CombatFixture.Fighter("bandit", 2, 1, 0);
            EngineLoop.RunFrame();

            // In story mode a non-player's 15 drops to 6, while the player's +2 Body makes Body 4
            // and damage 5 + 20 = 25.
            Assert.Equal(damage, fighter[Stat.Damage], 3);
            Assert.Equal(speed, fighter[Stat.Speed], 3);
            // The luck cost multiplier is 0.75 in story mode and 1.25 in hardcore, for the player
            // and others alike.
            Assert.Equal(luckCost, fighter[Stat.LuckCostMultiplier], 3);
        }

        // The player (human, max willpower 30) is spared: a killing blow from 15% up leaves 1,
        // and below 10% a hit does 30% of its damage.
        [Theory]
        [InlineData(30f, 100f, 1f)]
        [InlineData(30f, 10f, 20f)]
        [InlineData(2f, 5f, 0.5f)]
        [InlineData(2f, 10f, 0f)]
        [InlineData(4f, 10f, 0f)]
        public void PlayerIsSparedFromOneShotsAndSoftenedWhenLow(float willpower, float damage, float left)
        {
            CombatFixture.World();
            CharacterStats bandit = CombatFixture.Fighter("bandit", 2, 1, 0);
            CharacterStats zaldezo = CombatFixture.Fighter("zaldezo", 1, 1, 0, "", typeof(PlayerReference));
            // Body 1 and Mind 1 for a human player give 30 max willpower, so 15% is 4.5 and 10% is
            // 3.
            zaldezo.isHumanPlayer = true;
            EngineLoop.RunFrame();
            zaldezo.CurrentWillpower = willpower;
            var heard = Listen(zaldezo);

            // Rows: 30 against 100 is spared at 1; 30 against 10 leaves 20; at 2 (below 10%) a 5
            // shrinks to 1.5, leaving 0.5; at 2 a 10 shrinks to 3 and kills; at 4, between 10% and
            // 15%, neither rule applies and the 10 kills.
            Strike(bandit, zaldezo, adjust: v => v.ComputedDamage = damage);

            Assert.Equal(left, zaldezo.CurrentWillpower, 3);
            // The Destroyed event comes only when willpower reaches 0.
            Assert.Equal(left == 0f, heard.Exists(e => e.id == DorvinoEvents.Destroyed));
        }

        // The player's bad luck (kept in the save, 5 at start) costs more in hardcore and less in story mode, stays
        // between 1 and 25 + 25 * Fate, and takes 5 per full bar off the critical chance (1.5 * Fate); turning
        // unlucky shows a hint.
        [Theory]
        [InlineData(DifficultyMode.Default, 32.5f, 37.5f, 0.5f, false)]
        [InlineData(DifficultyMode.StoryMode, 32.5f, 29.375f, 1.0417f, false)]
        [InlineData(DifficultyMode.HardcoreMode, 32.5f, 45.625f, 0f, false)]
        [InlineData(DifficultyMode.Default, 100f, 75f, 0f, true)]
        [InlineData(DifficultyMode.Default, -100f, 1f, 2.9333f, false)]
        public void BadLuckCostsByDifficultyAndLowersTheCriticalChance(DifficultyMode mode, float change, float badLuck, float crit, bool hint)
        {
            CombatFixture.World();
            DorvinoGame.CurrentGame.Difficulty = mode;
            // Fate 2 sets the bad-luck cap to 25 + 50 = 75 and the base critical chance to 3.
            CharacterStats zaldezo = CombatFixture.Fighter("zaldezo", 1, 1, 2, "", typeof(PlayerReference));
            EngineLoop.RunFrame();
            var heard = Listen(zaldezo);

            if (change > 0f)
            {
                // From 5: 32.5 adds 32.5 (37.5), 24.375 in story (29.375), 40.625 in hardcore
                // (45.625); 100 stops at the cap of 75; removing 100 stops at the floor of 1.
                zaldezo.IncreaseBadLuck(change);
            }
            else
            {
                zaldezo.DecreaseBadLuck(-change);
            }

            // Bad luck is kept on the session's player data, not on the stats.
            Assert.Equal(badLuck, DorvinoGame.CurrentGame.Player.BadLuck, 3);
            Assert.Contains(heard, e => e.id == DorvinoEvents.BadLuckChanged);
            // Only the row that reaches the cap posts the tip on the bus.
            Assert.Equal(hint, FromBus(DorvinoEvents.ShowGameTip).Count == 1);
            EngineLoop.RunFrames(61); // bad luck lives outside the stats, which pick it up within a second
            // With one bar being the full 75, crit is 3 - 5 * badLuck / 75: 37.5 gives 0.5, 29.375
            // gives 1.0417, 1 gives 2.9333. The hardcore row (3.04 off) and the capped row (5 off)
            // both expect 0.
            Assert.Equal(crit, zaldezo[Stat.CriticalChance], 3);
        }

        // Regeneration heals willpower; what overflows goes to stamina; the dead are not healed.
        [Theory]
        [InlineData(60f, 20f, 10f, 70f, 20f)]
        [InlineData(70f, 20f, 30f, 80f, 40f)]
        [InlineData(0f, 20f, 30f, 0f, 20f)]
        public void RegenerationHealsWillpowerThenStamina(float willpower, float stamina, float amount, float willpowerAfter, float staminaAfter)
        {
            CombatFixture.World();
            CharacterStats bandit = CombatFixture.Fighter("bandit", 2, 1, 0);
            EngineLoop.RunFrame();
            bandit.CurrentWillpower = willpower;
            bandit.CurrentStamina = stamina;

            // Healing arrives as a self event and is applied before PostSelfEvent returns.
            bandit.Entity.PostSelfEvent(DorvinoEvents.EntityHealthRegeneration, new HealthRegenerationEventArgs { HealthRegenerated = amount });

            // Rows: 60 + 10 = 70 of 80; 70 + 30 fills willpower to 80 and the 20 over raises
            // stamina from 20 to 40; at 0 willpower nothing changes.
            Assert.Equal((willpowerAfter, staminaAfter), (bandit.CurrentWillpower, bandit.CurrentStamina));
        }

        // Stamina is spent only when there is enough, or at least 1 with residual use (which drains what is left);
        // the cost multiplier counts once, for the check and the charge alike.
        [Theory]
        [InlineData(30f, 10f, false, true, 20f, 1f)]
        [InlineData(5f, 10f, false, false, 5f, 1f)]
        [InlineData(5f, 10f, true, true, 0f, 1f)]
        [InlineData(0.5f, 10f, true, false, 0.5f, 1f)]
        [InlineData(30f, 10f, false, true, 10f, 2f)]
        public void StaminaIsSpentOnlyWhenThereIsEnough(float stamina, float cost, bool residual, bool spent, float left, float multiplier)
        {
            CombatFixture.World();
            CharacterStats bandit = CombatFixture.Fighter("bandit", 2, 1, 0);
            // In most rows the multiplier is 1 and changes nothing; in the last it doubles the
            // cost.
            bandit.AddStatMod("heavy_armour", Stat.StaminaCostMultiplier, multiplier, 0f);
            EngineLoop.RunFrame();
            bandit.CurrentStamina = stamina;
            var heard = Listen(bandit);

            // Rows: 30 pays 10 and keeps 20; 5 cannot pay 10; with residual use 5 is drained to 0;
            // 0.5 is below the minimum of 1 and is refused; at multiplier 2 the charge is 20, so
            // 10 is left.
            Assert.Equal(spent, bandit.TryUseStamina(cost, residual));

            Assert.Equal(left, bandit.CurrentStamina);
            // StaminaUsed is posted only when stamina is actually spent.
            Assert.Equal(spent, heard.Exists(e => e.id == DorvinoEvents.StaminaUsed));
        }

        // ---- (3) buffs ----

        private static (CharacterStats fighter, BuffHolder holder) Buffed(string tags = "")
        {
            CombatFixture.World();
            // BuffHolder goes on the fighter before it wakes, as one of its prefab's components.
            CharacterStats fighter = CombatFixture.Fighter("bandit", 2, 1, 0, tags, typeof(BuffHolder));
            EngineLoop.RunFrame();
            return (fighter, fighter.GetComponent<BuffHolder>());
        }

        [Fact]
        public void TemporaryBuffRaisesAStatUntilItsLifetimeRunsOut()
        {
            var (bandit, holder) = Buffed();
            // The buff adds 10 to Damage, lasts 0.5 s and comes from the source "potion".
            Buff prefab = CombatFixture.BuffPrefab("rage", 0.5f, "StatModifierBuff", "AppliesTo", Stat.Damage, "Bonus", 10f);

            Buff rage = holder.AddBuff(prefab, "potion");
            // Two frames let the buff apply and the stats recompute: 15 + 10 = 25.
            EngineLoop.RunFrames(2);

            Assert.True(holder.HasBuff("rage"));
            Assert.Equal(25f, bandit[Stat.Damage]);

            EngineLoop.RunFrames(30); // 32 frames of 1/60 s: past the half-second lifetime
            Assert.False(holder.HasBuff("rage"));
            Assert.Equal(15f, bandit[Stat.Damage]);
            // Unity's overloaded null check: the expired buff instance has been destroyed.
            Assert.True(rage == null);
        }

        // A buff that modifies a stat for 0.25 s when its event comes: the holder turns the fight's hit,
        // has-hit and kill events into buff events; CheckForEnemyTag wants the other fighter to be an enemy.
        [Theory]
        [InlineData(BuffEvent.WasHit, false, 15f, "enemy", true)]
        [InlineData(BuffEvent.HasHitOther, true, 15f, "enemy", true)]
        [InlineData(BuffEvent.HasHitOther, true, 15f, "", false)]
        [InlineData(BuffEvent.HasKilledOther, true, 100f, "enemy", true)]
        [InlineData(BuffEvent.HasKilledOther, true, 15f, "enemy", false)]
        [InlineData(BuffEvent.HasKilledEnemy, true, 100f, "enemy", true)]
        public void BuffReactsToTheFightEventItWaitsFor(BuffEvent trigger, bool holderAttacks, float damage, string otherTags, bool reacts)
        {
            var (holderStats, holder) = Buffed();
            CharacterStats other = CombatFixture.Fighter("wolf", 1, 1, 0, otherTags);
            // The buff adds 4 to Weight for 0.25 s each time its event comes. CheckForEnemyTag
            // requires the other fighter to carry the "enemy" tag.
            holder.AddBuff(CombatFixture.BuffPrefab("battle_fury", 0f, "StatModifyOnEvent", "AppliesTo", Stat.Weight,
                "Bonus", 4f, "Duration", 0.25f, "BuffEvent", trigger, "CheckForEnemyTag", true));
            EngineLoop.RunFrames(2);
            // The baseline is read once the buff is in place, so only the event's raise shows
            // later.
            float weight = holderStats[Stat.Weight];

            if (holderAttacks)
            {
                // A 100-point hit kills the wolf (60 willpower) and so raises the kill events; 15
                // does not.
                Strike(holderStats, other, adjust: v => v.ComputedDamage = damage);
            }
            else
            {
                Strike(other, holderStats, adjust: v => v.ComputedDamage = damage);
            }
            EngineLoop.RunFrame();

            // The raise shows one frame after the strike in reacting rows only.
            Assert.Equal(weight + (reacts ? 4f : 0f), holderStats[Stat.Weight]);
            // Twenty frames is 0.33 s, past the 0.25 s duration, so weight is back to its
            // baseline.
            EngineLoop.RunFrames(20);
            Assert.Equal(weight, holderStats[Stat.Weight]);
        }

        [Theory]
        [InlineData(true, 1, 25f)]
        [InlineData(false, 2, 35f)]
        public void ReaddedBuffStacksOnlyWhenNotSingleInstance(bool singleInstance, int active, float damage)
        {
            var (bandit, holder) = Buffed();
            Buff prefab = CombatFixture.BuffPrefab("rage", 0f, "StatModifierBuff", "AppliesTo", Stat.Damage, "Bonus", 10f);
            prefab.SingleInstanceBuff = singleInstance;

            holder.AddBuff(prefab);
            EngineLoop.RunFrame();
            Buff again = holder.AddBuff(prefab);
            EngineLoop.RunFrames(2);

            // A refused single-instance buff comes back as null.
            Assert.Equal(singleInstance, again == null);
            Assert.Equal(active, holder.GetActiveBuffs().Count);
            // Either one copy, 15 + 10 = 25, or two stacked copies, 15 + 20 = 35.
            Assert.Equal(damage, bandit[Stat.Damage]);
        }

        [Theory]
        [InlineData("by id", EffectType.EffectTypeTemporary, true)]
        [InlineData("by source", EffectType.EffectTypeTemporary, true)]
        [InlineData("all", EffectType.EffectTypeTemporary, true)]
        [InlineData("all", EffectType.EffectTypePermanent, false)]
        public void RemovedBuffTakesItsStatModWithIt(string how, EffectType type, bool removed)
        {
            var (bandit, holder) = Buffed();
            Buff prefab = CombatFixture.BuffPrefab("rage", 0f, "StatModifierBuff", "AppliesTo", Stat.Damage, "Bonus", 10f);
            // EffectType decides whether RemoveAllActiveBuffs may remove the buff.
            prefab.EffectType = type;
            Buff rage = holder.AddBuff(prefab, "charm_of_rage");
            EngineLoop.RunFrames(2);

            switch (how)
            {
                case "by id": holder.RemoveBuff("rage"); break;
                case "by source": holder.RemoveBuffsFromSource("charm_of_rage"); break;
                case "all": holder.RemoveAllActiveBuffs(); break;
            }
            EngineLoop.RunFrames(2);

            Assert.Equal(!removed, holder.HasBuff("rage"));
            // A removed buff takes its 10 back (15); the permanent one survives the remove-all and
            // keeps damage at 25.
            Assert.Equal(removed ? 15f : 25f, bandit[Stat.Damage]);
            Assert.Equal(removed, rage == null);
        }

        // A buff that raises damage by its holder's standing (being unlucky; 10 points of righteous reputation)
        // takes the raise with it when it ends.
        [Theory]
        [InlineData("StatModifiedWhenUnlucky", "Bonus", 10f)]
        [InlineData("RighteousChanceToAvoidDamage", "IncrementPerRighteous", 1f)]
        public void BuffRaisingAStatByTheHoldersStandingTakesTheRaiseWithIt(string effect, string field, float value)
        {
            CombatFixture.World();
            CharacterStats zaldezo = CombatFixture.Fighter("zaldezo", 2, 1, 0, "", typeof(PlayerReference), typeof(BuffHolder));
            BuffHolder holder = zaldezo.GetComponent<BuffHolder>();
            EngineLoop.RunFrame();
            // With Fate 0 the cap is 25, so adding 100 fills bad luck and makes the player
            // unlucky.
            zaldezo.IncreaseBadLuck(100f);
            // With 10 righteous points at 1 per point, damage rises by 10.
            DorvinoGame.CurrentGame.Player.Reputation.GetReputationData("righteous").Value = 10;
            holder.AddBuff(CombatFixture.BuffPrefab("blessing", 0f, effect, "AppliesTo", Stat.Damage, field, value));
            EngineLoop.RunFrames(2);
            float raised = zaldezo[Stat.Damage];

            holder.RemoveBuff("blessing");
            EngineLoop.RunFrames(2);

            // Both effects raise 15 to 25 and drop back to 15 once the buff is removed.
            Assert.Equal((25f, 15f), (raised, zaldezo[Stat.Damage]));
        }

        // The luck restoring hit effect is one asset shared by every attack that holds it; each hit lowers the bad
        // luck of the attacker at hand, here the player after a bandit used it first.
        [Fact]
        public void LuckRestoringHitLowersTheBadLuckOfTheAttackerAtHand()
        {
            CombatFixture.World();
            CharacterStats bandit = CombatFixture.Fighter("bandit", 2, 1, 0);
            CharacterStats zaldezo = CombatFixture.Fighter("zaldezo", 1, 1, 0, "", typeof(PlayerReference));
            EngineLoop.RunFrame();
            // The player's bad luck is raised first, so there is room to lower it.
            zaldezo.IncreaseBadLuck(10f);
            float before = DorvinoGame.CurrentGame.Player.BadLuck;
            // One effect instance serves both attacks, as one asset would.
            var effect = ScriptableObject.CreateInstance<DamagerReduceBadLuckOnHitOther>();

            foreach (var (attacker, target) in new[] { (bandit, zaldezo), (zaldezo, bandit) })
            {
                // Each pass gives its attacker a fresh AttackData naming it as the source.
                AttackData attack = attacker.gameObject.AddComponent<AttackData>();
                attack.SourceEntity = attacker.Entity;
                effect.Apply(target.Entity, attack, Vector2.right, new AttackValues(), null);
            }

            // Only the player's own hit lowers the player's bad luck, by 1; the bandit's hit with
            // the same asset leaves it alone.
            Assert.Equal(before - 1f, DorvinoGame.CurrentGame.Player.BadLuck);
        }

        // ---- (4) the object pool ----

        // Globals pools five target indicators; a targeted enemy shows one, and gives it back after the highlight.
        [Fact]
        public void TargetHighlightTakesItsIndicatorFromThePoolAndGivesItBack()
        {
            GameObject indicatorPrefab = EngineLoop.Prefab(new GameObject("target_indicator"));
            // The tweak edits the asset before Globals copies it, so the pool is built with this
            // prefab and a 0.1 s highlight.
            CombatFixture.World(feel =>
            {
                feel.TargetIndicatorPrefab = indicatorPrefab;
                feel.CombatTargetHighlightDuration = 0.1f;
            });
            CharacterStats wolf = CombatFixture.Fighter("wolf", 1, 1, 0, "enemy", typeof(CombatTargetHighlight));
            EngineLoop.RunFrame();

            wolf.Entity.PostSelfEvent(DorvinoEvents.Targeted);
            // The indicator is parented to the wolf at its local origin and active.
            GameObject indicator = Assert.Single(Children(wolf.transform));
            Assert.True(indicator.activeInHierarchy);
            Assert.Equal(Vector3.zero, indicator.transform.localPosition);

            // Ten frames is about 0.167 s, past the 0.1 s highlight.
            EngineLoop.RunFrames(10);
            Assert.Empty(Children(wolf.transform));
            // The indicator was deactivated, not destroyed.
            Assert.True(indicator != null && !indicator.activeSelf);
            // It is back under the pool's parent among the five pooled indicators.
            Assert.Equal(5, indicator.transform.parent.childCount);

            wolf.Entity.PostSelfEvent(DorvinoEvents.Targeted);
            // The next highlight reuses that same object.
            Assert.Same(indicator, Assert.Single(Children(wolf.transform)));
            Assert.True(indicator.activeInHierarchy);
        }

        // Recycled copies of a pooled prefab wait to be spawned again; those of a prefab with no pool are destroyed.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RecycledCopyIsReusedOnlyWhenItsPrefabHasAPool(bool pooled)
        {
            GameObject prefab = EngineLoop.Prefab(new GameObject("spark"));
            if (pooled)
            {
                // A pool of one copy.
                prefab.CreatePool(1);
            }
            GameObject first = prefab.Spawn(new Vector3(2f, 3f, 0f));
            Assert.True(first.activeInHierarchy);
            Assert.Equal(new Vector3(2f, 3f, 0f), first.transform.position);

            // Recycle takes the copy out of play. After a frame it still exists only when a pool
            // holds it.
            first.Recycle();
            EngineLoop.RunFrame();
            Assert.Equal(pooled, first != null);

            GameObject parent = new GameObject("wolf");
            parent.transform.position = new Vector3(10f, 0f, 0f);
            // Spawned under a parent at x = 10 with local offset up, it lands at (10, 1, 0).
            GameObject second = prefab.Spawn(parent.transform, Vector3.up);
            // A pooled prefab hands back the recycled copy; without a pool a new object is made.
            Assert.Equal(pooled, ReferenceEquals(first, second));
            Assert.True(second.activeInHierarchy);
            Assert.Equal(new Vector3(10f, 1f, 0f), second.transform.position);
        }

        /// <summary>
        /// Direct children only; grandchildren are not listed.
        /// </summary>
        private static List<GameObject> Children(Transform t)
        {
            var list = new List<GameObject>();
            for (int i = 0; i < t.childCount; i++)
            {
                list.Add(t.GetChild(i).gameObject);
            }
            return list;
        }
    }
}
