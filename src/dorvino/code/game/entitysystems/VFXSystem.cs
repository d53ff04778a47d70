/*
 * Spawns pooled visual effects on entities in response to bus events for hits, kills, new and
 * removed status effects, parries and blood-spill intensity. Each frame OnUpdate drains six
 * persistent event queues into their handlers, then ticks the timed effects. SpawnRandomEffect
 * picks a random prefab matching a name and material through GetEffect, finds the entity's Spine
 * bones whose names contain a derived bone name, and spawns one instance per bone. Status effects
 * are also tagged on the entity and tracked as TimedVFXEffect entries that follow their bone until
 * they expire, then are destroyed and untagged.
 */
using System.Collections.Generic;
using System.Linq;
using Spine;
using Spine.Unity;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.utils;
using Random = UnityEngine.Random;

namespace dorvino.code.game.entitysystems {
    public class VFXSystem : DorvinoSystem {
        public List<VFXEffect> Effects;
        /// <summary>
        /// Per-hit spill multiplier: SpawnHitSpill multiplies each hit's intensity by it, and
        /// BloodSpillIntensity events add to it.
        /// </summary>
        public int DefaultBloodSpill = 1;

        /// <summary>
        /// Status effects spawned with addToTimedEffects; each entry owns one spawned instance and
        /// the tag it put on its entity.
        /// </summary>
        private List<TimedVFXEffect> activeEffects;
        /// <summary>
        /// Delegates are cached once in OnStart so every frame hands the same delegate instances to
        /// ProcessPersistentEvents.
        /// </summary>
        private DorvinoBusSystem.FrameEventCallback OnEntityDamaged_call;
        private DorvinoBusSystem.FrameEventCallback OnNewStatusEffect_call;
        private DorvinoBusSystem.FrameEventCallback OnEntityKilled_call;
        private DorvinoBusSystem.FrameEventCallback OnParryEffect_call;
        private DorvinoBusSystem.FrameEventCallback RemoveStatusEffect_call;
        private DorvinoBusSystem.FrameEventCallback OnBloodSpillIntensity_call;
        private const string UniqueName = "vfx_system";


        /// <summary>
        /// Warms the object pool with three instances of every configured prefab, skipping entries
        /// that have none.
        /// </summary>
        public void Preload() {
            foreach ( var effect in Effects )
                if ( effect.Effect != null )
                    effect.Effect.PreloadInObjectPool(3);
        }

        protected override void OnStart() {
            OnEntityDamaged_call = OnEntityDamaged;
            OnNewStatusEffect_call = OnNewStatusEffect;
            OnEntityKilled_call = OnEntityKilled;
            OnParryEffect_call = OnParryEffect;
            RemoveStatusEffect_call = RemoveStatusEffect;
            OnBloodSpillIntensity_call = OnBloodSpillIntensity;
            base.OnStart();
            // activeEffects must exist before the first OnUpdate, which iterates it.
            activeEffects = new List<TimedVFXEffect>();
            Preload();
        }

        protected override void OnUpdate() {
            base.OnUpdate();
            const uint type1 = DorvinoEvents.EntityDamaged;
            Globals.Instance.Events.ProcessPersistentEvents(type1, UniqueName, OnEntityDamaged_call);
            const uint type2 = DorvinoEvents.NewStatusEffect;
            Globals.Instance.Events.ProcessPersistentEvents(type2, UniqueName, OnNewStatusEffect_call);
            const uint type3 = DorvinoEvents.EntityKilled;
            Globals.Instance.Events.ProcessPersistentEvents(type3, UniqueName, OnEntityKilled_call);
            const uint type4 = DorvinoEvents.ParryEffect;
            Globals.Instance.Events.ProcessPersistentEvents(type4, UniqueName, OnParryEffect_call);
            const uint type5 = DorvinoEvents.RemoveStatusEffect;
            Globals.Instance.Events.ProcessPersistentEvents(type5, UniqueName, RemoveStatusEffect_call);
            const uint type6 = DorvinoEvents.BloodSpillIntensity;
            Globals.Instance.Events.ProcessPersistentEvents(type6, UniqueName, OnBloodSpillIntensity_call);

            // Walks backwards so RemoveAt does not shift entries not yet visited. Since events run
            // first, effects expired by this frame's handlers are destroyed and untagged in this
            // same call.
            for ( var i = activeEffects.Count - 1; i >= 0; i-- ) {
                var vfx = activeEffects[i];
                vfx.Update();
                if ( !vfx.Expired ) continue;
                vfx.Destroy();
                activeEffects[i].Entity.RemoveTag(activeEffects[i].EffectName);
                activeEffects.RemoveAt(i);
            }
        }

        private void OnKnockedOut(DorvinoEventArgs eventArgs) {
            var args = eventArgs as EntityKilledEventArgs;
            RemoveExistingEffects(args.Entity);
            SpawnRandomEffect("knocked_out", string.Empty, args.Entity, Vector2.zero, false);
        }

        private void OnEntityKilled(DorvinoEventArgs eventArgs) {
            var args = eventArgs as EntityKilledEventArgs;

            RemoveExistingEffects(args.Entity);
            // The death effect reuses the powershot entries for the entity's material, spawned
            // untimed at bone positions.
            SpawnRandomEffect("powershot", args.Entity.Material, args.Entity, Vector2.zero, false);
        }

        private void RemoveExistingEffects(Entity targetEntity) {
            var toRemove = activeEffects.FindAll(x => x.Entity == targetEntity);

            foreach ( var vfx in toRemove )
                vfx.SetExpired();
        }

        private void OnNewStatusEffect(DorvinoEventArgs eventArgs) {
            var args = eventArgs as StatusEffectEventArgs;
            var target = args.Entity;
            var duration = args.Duration;
            var sourceId = args.SourceID;
            // A repeated status on the same entity only restarts the elapsed time of the existing
            // instances; the duration stored at first spawn is kept and no new instance is
            // spawned.
            var others = activeEffects.FindAll(x => x.Entity == target && x.EffectName == args.EffectName);

            if ( others != null && others.Count > 0 )
                foreach ( var t in others )
                    t.Reset();
            else
                SpawnRandomEffect(args.EffectName, string.Empty, target, Vector2.zero, true, duration, new Vector2(), sourceId);
        }


        private void RemoveStatusEffect(DorvinoEventArgs eventArgs) {
            var args = eventArgs as RemoveStatusEffectEventArgs;
            // Every effect matching entity, name and source is expired, including the ones on the
            // other bones spawned for that same status.
            foreach ( var value in activeEffects.FindAll(x => x.Entity == args.Entity && x.EffectName == args.EffectName && x.SourceID == args.SourceID) )
                value.SetExpired();
        }

        private void OnEntityDamaged(DorvinoEventArgs eventArgs) {
            var args = eventArgs as HitResultsEventArgs;
            var defender = args.Defender;
            var hitPoint = args.PointOfContact;
            var attackerDir = args.DirectionOfAttack;

            if ( defender == null )
                return;

            // Shield impacts show on_hit, looked up with the material key hit_effect, even at zero
            // damage; everything after this needs positive damage.
            if ( args.DamageTaken > 0 || args.IsShieldImpact )
                SpawnRandomEffect("on_hit", "hit_effect", defender, attackerDir, false, 0.0f, hitPoint);

            if ( args.DamageTaken <= 0 )
                return;

            if ( args.Powershot )
                SpawnRandomEffect("powershot", defender.Material, defender, attackerDir, false);

            if ( args.IsCritical )
                SpawnRandomEffect("critical", defender.Material, defender, attackerDir, false);

            SpawnHitSpill(defender, attackerDir, args.BloodSpillIntensity);
        }

        private void OnParryEffect(DorvinoEventArgs eventArgs) {
            var args = eventArgs as ParryEffectArgs;
            // Parries use a random critical/meat entry, which GetEffect swaps to dust when blood
            // is off.
            var parryEffect = GetEffect("critical", "meat");
            if ( parryEffect == null )
                return;
            var vfx = parryEffect.Effect.Spawn();
            // Placed at the midpoint of the two transforms, raised 0.8, then pushed 0.5 toward the
            // target: source (0,0), target (2,0) gives (1.5, 0.8). The instance is neither
            // parented nor tracked.
            var spot = (args.Source.position + args.Target.position) / 2;
            spot.y += 0.8f;
            var dirA = (args.Target.position - args.Source.position).normalized;
            spot = spot + dirA * 0.5f;
            vfx.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            vfx.transform.position = spot;
        }

        /// <summary>
        /// Returns without spawning when no prefab matches, the entity is null, has no
        /// SkeletonAnimation, or has a disabled MeshRenderer. A duration of 0 means a timed effect
        /// ends only through SetExpired or its entity dying.
        /// </summary>
        private void SpawnRandomEffect(string effectName, string entityMaterial, Entity hitEntity, Vector2 attackDir, bool addToTimedEffects, float duration = 0.0f, Vector2 spawnPos = new Vector2(), int sourceID = 0) {
            var prefabEffect = GetEffect(effectName, entityMaterial);

            if ( prefabEffect == null )
                return;

            if ( hitEntity == null )
                return;

            var skeleton = hitEntity.GetComponent<SkeletonAnimation>();

            if ( skeleton == null )
                return;

            var mesh = hitEntity.GetComponent<MeshRenderer>();

            if ( mesh != null && !mesh.enabled )
                return;

            // The bone name defaults to vfx_ plus the effect name; the checks below remap listed
            // effects onto shared bones, e.g. frozen uses bones containing vfx_bleeding.
            var boneName = "vfx_" + effectName;

            if ( effectName == "knocked_out" )
                boneName = "vfx_stunned";

            if ( effectName == "frozen" ) boneName = "vfx_bleeding";
            if ( effectName == "slowed" ) boneName = "vfx_bleeding";
            if ( effectName == "fast" ) boneName = "vfx_bleeding";
            if ( effectName == "damage_increased" ) boneName = "vfx_enraged";
            if ( effectName == "hastened_hits" ) boneName = "vfx_enraged";
            if ( effectName == "protection_from_unclean" ) boneName = "vfx_protection_from_unclean";
            if ( effectName == "blinded" ) boneName = "vfx_stunned";
            if ( effectName == "invincible" ) boneName = "vfx_crippled";
            if ( effectName == "infinite_stamina" ) boneName = "vfx_vulnerable";
            if ( effectName == "swift" ) boneName = "vfx_bleeding";
            if ( effectName == "reckless" ) boneName = "vfx_bleeding";
            // Matching is by substring, so one effect can land on several bones. With no match,
            // bones containing vfx_burning are used instead, and if those are missing too nothing
            // spawns.
            var bones = skeleton.skeleton.bones.FindAll(x => x.data.name.Contains(boneName));

            if ( bones.Count == 0 ) {
                boneName = "vfx_burning";
                bones = skeleton.skeleton.bones.FindAll(x => x.data.name.Contains(boneName));
            }
            // Decided once before the loop: a zero spawnPos means each bone supplies its own world
            // position, while any other value is shared by all instances. Each instance's scale is
            // its bone's scaleX.
            var autoPosition = spawnPos == new Vector2();
            foreach ( var bone in bones ) {
                var scale = bone.scaleX;

                if ( autoPosition )
                    spawnPos = bone.GetWorldPosition(hitEntity.transform);

                var newEffect = ConfigureAndSpawnEffect(prefabEffect.Effect, hitEntity, prefabEffect.Orientation, attackDir, scale, spawnPos);

                // Each bone's instance is tracked separately, and each removes the effect's tag
                // when it expires.
                if ( addToTimedEffects ) {
                    hitEntity.AddTag(effectName);
                    activeEffects.Add(new TimedVFXEffect(hitEntity, newEffect, effectName, bone, duration, sourceID));
                }
            }
        }

        private VFXEffect GetEffect(string effectName, string entityMaterial) {
            // With blood disabled, meat lookups fall back to dust entries. Name and material must
            // match exactly; no match returns null, otherwise the integer Random.Range excludes
            // its upper bound, giving a uniform pick among the matches.
            if ( entityMaterial.Equals("meat") && !DorvinoGame.MetaData.Settings.IsBloodEnabled )
                entityMaterial = "dust";

            var candidates = Effects.Where(x => x.Name == effectName && x.EntityMaterial == entityMaterial);

            if ( candidates.Count() == 0 )
                return null;

            var randomEffect = candidates.ElementAt(Random.Range(0, candidates.Count()));
            return randomEffect;
        }

        private GameObject ConfigureAndSpawnEffect(GameObject effectPrefab, Entity hitEntity, VFXOrientation orientation, Vector2 attackDir, float scale, Vector2 spawnPos) {
            var effectInstance = effectPrefab.Spawn(spawnPos);

            effectInstance.transform.SetParent(hitEntity.transform);
            switch ( orientation ) {
                case VFXOrientation.Full360:
                    // Full360 rotates the effect to the attack direction's angle: (0,1) gives 90
                    // degrees, (-1,0) gives 180.
                    var angle = Mathf.Atan2(attackDir.y, attackDir.x);
                    angle *= Mathf.Rad2Deg;
                    effectInstance.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
                    break;
                case VFXOrientation.LeftRight:
                    if ( attackDir.x < 0 )
                        effectInstance.transform.localScale = new Vector3(-effectInstance.transform.localScale.x, effectInstance.transform.localScale.y, effectInstance.transform.localScale.z);
                    break;
                case VFXOrientation.Random:
                    break;
                default: break;
            }

            // Local scale becomes the bone scale, with x signed to the entity's facing: bone scale
            // 1.2 on an entity with negative x scale gives (-1.2, 1.2, 1.2).
            var xDir = Mathf.Sign(hitEntity.transform.localScale.x);
            var scaling = Vector3.one;
            scaling.x *= xDir;
            scaling *= scale;
            effectInstance.transform.localScale = scaling;

            // Effects carrying an IsometricObject get the entity's transform as their Target.
            var depthSorter = effectInstance.GetComponent<IsometricObject>();

            if ( depthSorter )
                depthSorter.Target = hitEntity.transform;

            return effectInstance;
        }

        /// <summary>
        /// Spawns nrBloodSpills * DefaultBloodSpill hit_spill instances at the entity's position,
        /// parented to it, each randomly rotated and sized; zero or negative counts spawn nothing.
        /// </summary>
        private void SpawnHitSpill(Entity hitEntity, Vector2 direction, int nrBloodSpills) {
            // NUMBER SCALING
            var nrSpills = nrBloodSpills * DefaultBloodSpill;

            // SPILL POS
            var effectName = "hit_spill";
            var skeleton = hitEntity.GetComponent<SkeletonAnimation>();

            if ( !skeleton )
                return;

            var bone = skeleton.skeleton.FindBone("vfx_" + effectName);

            if ( bone == null )
                return;

// SIZE SCALING
            var sizeVariation = 0.5f * Mathf.Clamp(nrSpills * 20, 0, 160);
            var scale = bone.ScaleX;

            for ( var i = 0; i < nrSpills; i++ ) {
                // The prefab is drawn anew for each spill so variants mix; if none matches the
                // material, the whole loop stops.
                var bloodEffect = GetEffect("hit_spill", hitEntity.Material);

                if ( bloodEffect == null )
                    return;

                var vfxObject = bloodEffect.Effect.Spawn(hitEntity.transform.position);
                vfxObject.transform.SetParent(hitEntity.transform);

                // SCALE
                var size = Random.Range(0.9f, 1.05f) * scale;

                // ROTATED
                vfxObject.transform.localRotation = Quaternion.AngleAxis(Random.Range(-1f, 1f) * sizeVariation, Vector3.forward);

                // FLIPPED
                vfxObject.transform.localScale = new Vector3 {x = direction.x < 0 ? 1 : -1, y = 1, z = 1} * size;
            }
        }

        private void OnBloodSpillIntensity(DorvinoEventArgs eventArgs) {
            var args = eventArgs as BloodSpillIntensityEventArgs;
            // Nothing here resets it, so each event permanently shifts the multiplier used by
            // every later hit spill.
            DefaultBloodSpill += args.BloodSpillIntensity;
        }
    }

    [System.Serializable]
    public class VFXEffect {
        public GameObject Effect;
        [Strings.DorvinoProperty("dorvino.code.game.Strings+EntityMaterial.Values")] public string EntityMaterial;
        [Strings.DorvinoProperty("dorvino.code.game.Strings+VFXNames.Values")] public string Name;
        public VFXOrientation Orientation;
    }

    /// <summary>
    /// Tracks one spawned status-effect instance: elapsed game time for its entity, the bone it
    /// follows, and the entity, name and source keys that the lookups in VFXSystem match on.
    /// </summary>
    public class TimedVFXEffect {
        private GameObject effect;
        private float duration;
        private Bone bone;
        private bool expired;
        private float elapsed;
        private Entity entity;
        private string effectName;
        private int sourceID;
        public Entity Entity { get => entity; }
        public bool Expired => expired;
        public string EffectName => effectName;
        public int SourceID => sourceID;

        public TimedVFXEffect(Entity entity, GameObject effect, string effectName, Bone bone, float duration, int sourceID) {
            this.entity = entity;
            this.effect = effect;
            this.effectName = effectName;
            this.bone = bone;
            this.duration = duration;
            this.elapsed = 0.0f;
            this.expired = false;
            this.sourceID = sourceID;
        }


        /// <summary>
        /// A zero duration never times out; otherwise the effect expires once elapsed reaches
        /// duration. Live effects snap to the bone's world position each tick, and a dead entity
        /// expires the effect regardless of remaining time.
        /// </summary>
        public void Update() {
            elapsed += DorvinoTime.GetElapsedGameTime(entity);

            if ( duration != 0.0f && elapsed >= duration )
                expired = true;

            if ( !expired && bone != null && effect != null )
                effect.transform.position = bone.GetWorldPosition(entity.transform);

            if ( entity.IsDead )
                expired = true;
        }

        public void SetExpired() {
            expired = true;
        }

        public void Destroy() {
            Object.Destroy(effect);
        }

        public void Reset() {
            elapsed = 0.0f;
        }
    }
}
