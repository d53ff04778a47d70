/*
 * A hammer extension that turns the first call of a thrown hammer into an attraction field. The
 * hammer entity's movement is disabled, and on each update the hammer pulls nearby entities on
 * CollisionLayer toward itself, unless they carry an excluded tag. The field ends after
 * AttractionDuration seconds of game time or on a second call. After that, further calls are
 * ignored until OnInit runs again. Because the asset is shared, per-hammer state lives in a
 * dictionary: each hook loads it into the working fields first and saves it back afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.behaviours;
using dorvino.code.game.combat.damagers;
using dorvino.code.game.utils;

namespace dorvino.code.game.combat.datatypes
{
    [CreateAssetMenu(menuName = "Dorvino/Crafting/HammerExtensions/AttractOnCall")]
    public class HE_PushbackOnCall : HammerExtension
    {
        public float AttractionDuration = 2f;
        //Distance to travel in the curve over the duration
        public float AttractionScale = 2f;
        //How far the hammer can affect the surroundings
        public float AttractionRadius = 2f;
        //How does the hammer affect the surroundings (1 is at the hammer and 0 is at the outer limit of the Radius)
        public AnimationCurve AttractionCurve;

        public GameObject OnGroundVFX;
        public LayerMask CollisionLayer;
        public TagList ExcludeObjectsWithTags;

        /// <summary>
        /// These flags are kept per hammer, so two hammers with this extension at once do not
        /// share them.
        /// </summary>
        private float timelapse;
        private bool attract;
        private bool shot;

        private GameObject OnGroundVFXInstance;
        /// <summary>
        /// Maps each hammer to its tuple of elapsed time, attract flag, shot flag and spawned
        /// effect instance.
        /// </summary>
        private readonly Dictionary<DMG_FlyingHammer, (float, bool, bool, GameObject)> perHammer = new Dictionary<DMG_FlyingHammer, (float, bool, bool, GameObject)>();

        private void Load(DMG_FlyingHammer hammer)
        {
            // For a hammer with no entry yet, TryGetValue yields the default tuple: zero time,
            // both flags false and no effect instance.
            perHammer.TryGetValue(hammer, out var s);
            (timelapse, attract, shot, OnGroundVFXInstance) = s;
        }

        private void Save(DMG_FlyingHammer hammer)
        {
            perHammer[hammer] = (timelapse, attract, shot, OnGroundVFXInstance);
        }

        public override void OnInit(DMG_FlyingHammer hammer)
        {
            base.OnInit(hammer);
            attract = false;
            shot = false;
            timelapse = 0f;
            // Saving here clears the timer and flags left over from the hammer's previous throw.
            Save(hammer);
        }

        public override void OnHammerUpdate(DMG_FlyingHammer hammer)
        {
            base.OnHammerUpdate(hammer);
            Load(hammer);
            if (attract)
            {
                Collider2D[] hits = Physics2D.OverlapCircleAll(hammer.transform.position,
                    AttractionRadius,
                    CollisionLayer);

                if (hits.Length > 0)
                {
                    foreach (var other in hits)
                    {
                        Entity otherEntity = other.GetComponent<Entity>();
                        if (!otherEntity.Tags.HasAny(ExcludeObjectsWithTags))
                        {
                            ApplyTornadoEffect(hammer, otherEntity);
                        }
                    }
                }

                // Time accumulates only while the field is attracting. With AttractionDuration 2,
                // the field ends after two seconds of the hammer's game time.
                timelapse += DorvinoTime.GetElapsedGameTime(hammer.Entity);
                if (timelapse >= AttractionDuration)
                {
                    ReturnHammer(hammer);
                }
            }
            Save(hammer);
        }

        private void ApplyTornadoEffect(DMG_FlyingHammer hammer, Entity touchedEntity)
        {
            float currentDistance = Vector2.Distance(hammer.transform.position, touchedEntity.transform.position);
            // Entities at or beyond the rim, or within 0.1 units of the hammer, are left alone;
            // the inner limit also avoids normalizing a near-zero vector.
            if (currentDistance < AttractionRadius && currentDistance > 0.1f)
            {
                // The curve input is 1 at the hammer and 0 at the radius. With radius 2 and an
                // entity 0.5 away, the input is 0.75. A curve value of 0.5 with AttractionScale 2
                // then gives a pull of 1 unit per second, scaled below by the entity's elapsed
                // game time.
                float appliedDistance = AttractionCurve.Evaluate((AttractionRadius - currentDistance) / AttractionRadius) * AttractionScale;
                Vector2 appliedDirAndDist = (hammer.transform.position - touchedEntity.transform.position).normalized * appliedDistance;
                
                touchedEntity.transform.position += (Vector3)appliedDirAndDist * DorvinoTime.GetElapsedGameTime(touchedEntity);
            }
        }

        public override void OnHammerCall(DMG_FlyingHammer hammer)
        {
            Load(hammer);
            // Once a field has ended, calls are ignored until OnInit resets the flags.
            if (shot)
            {
                return;
            }

            // A second call while the field is active ends it early.
            if (attract)
            {
                ReturnHammer(hammer);
            }
            else
            {
                attract = true;
                PayBadLuckCost(hammer);
                // Bad luck is paid once per field, when the field starts.
                hammer.Entity.MovementEnable(false);

                if (OnGroundVFX)
                {
                    OnGroundVFXInstance = OnGroundVFX.Spawn(hammer.transform.position);
                }
            }
            Save(hammer);
        }

        public override void OnHammerReturned(DMG_FlyingHammer hammer)
        {
            // Destroys the ground effect if it is still present when the hammer comes back.
            Load(hammer);
            if (OnGroundVFXInstance)
            {
                Object.DestroyImmediate(OnGroundVFXInstance);
            }
        }

        private void ReturnHammer(DMG_FlyingHammer hammer)
        {
            // ReturnHammer changes only the working fields and re-enables movement; each caller
            // saves the fields afterwards.
            timelapse = 0f;
            shot = true;
            attract = false;
            hammer.Entity.MovementEnable(true);

            if (OnGroundVFXInstance)
            {
                Object.DestroyImmediate(OnGroundVFXInstance);
            }
        }
    }
}
