// Builds what the combat code looks up: the global systems (Globals with its DorvinoBusSystem and
// EntityStore, the game session DorvinoGame) and fighters (Entity + CharacterStats), built inactive
// and woken together as a scene load does, with the values Unity's serializer would leave (the start
// example's Serialized.Defaults).
using System;
using System.Reflection;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.combat;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.gameplay;
using dorvino.code.game.scriptable_objects.narrative;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.user_data;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;
using Spine;
using Spine.Unity;
using Start;
using static Start.StartScenes;
using UnityEngine;

namespace Dorvino.Tests
{
    public static class CombatFixture
    {
        // The global systems and the game session; tweak edits the GameFeelTweakables asset before Globals copies it.
        // With content packs, the content library loads them from their bundles (MandatoryPrefabsHandler starts the
        // bundle system) over the first frames.
        public static Globals World(Action<GameFeelTweakables> tweak = null, params string[] contentPacks)
        {
            GameObject globals = new GameObject("globals");
            globals.SetActive(false);
            globals.AddComponent<DorvinoBusSystem>();
            Globals g = Add<Globals>(globals);
            GameFeelTweakables feel = Asset<GameFeelTweakables>();
            tweak?.Invoke(feel);
            ContentLibrary content = Asset<ContentLibrary>();
            content.AssetPacks.AddRange(contentPacks);
            Set(g, "contentLibraryPrefab", content);
            Set(g, "gameFeelTweakablesPrefab", feel);
            Set(g, "promptAssetsLibraryPrefab", Asset<PromptAssetsLibrary>());
            Set(g, "uiPrefabsLibraryPrefab", Asset<UIPrefabsLibrary>());
            Set(g, "deathOptionsDataPrefab", Asset<DeathOptionsData>());
            Set(g, "personalitiesCharmsDataPrefab", Asset<PersonalitiesCharmsData>());
            Set(g, "costIconDataPrefab", Asset<CostIconData>());
            Add<EntityStore>(globals);
            Add<TargetSelection>(globals);
            Add<PostProcessingEffects>(globals);
            Add<GameActions>(globals);
            foreach (string tag in new[] { "MainCamera", "InGameCamera", "UICamera" })
            {
                GameObject cam = new GameObject(tag);
                cam.transform.SetParent(globals.transform, false);
                cam.tag = tag;
                cam.AddComponent<Camera>();
            }

            GameObject game = new GameObject("dorvino_game");
            game.SetActive(false);
            Add<DorvinoData>(game).ActiveSaveSlotData = new GameSaveData();
            Add<DorvinoGame>(game);

            if (contentPacks.Length > 0)
            {
                Add<MandatoryPrefabsHandler>(globals);
            }
            globals.SetActive(true);
            game.SetActive(true);
            return g;
        }

        // A fighter as an enemy prefab holds it: Entity, CharacterStats with the given attributes, the given tags,
        // and any further components (woken with it).
        public static CharacterStats Fighter(string name, float body, float mind, float fate, string tags = "", params Type[] more)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            Entity entity = Add<Entity>(go);
            entity.Tags = new TagList(tags.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            CharacterStats stats = Add<CharacterStats>(go);
            stats.Body = body;
            stats.Mind = mind;
            stats.Fate = fate;
            foreach (Type t in more)
            {
                Add(go, t);
            }
            go.SetActive(true);
            return stats;
        }

        // A buff prefab (asset outside the scene) with one effect of the game's internal effect classes, named
        // by type as a prefab file does, its serialized fields set from pairs (name, value).
        public static Buff BuffPrefab(string id, float lifetime, string effectType, params object[] fields)
        {
            GameObject go = EngineLoop.Prefab(new GameObject(id));
            Buff buff = Add<Buff>(go);
            buff.Id = id;
            buff.Lifetime = lifetime;
            Component effect = Add(go, typeof(Buff).Assembly.GetType("dorvino.code.game.buffs." + effectType, true));
            for (int i = 0; i < fields.Length; i += 2)
            {
                Set(effect, (string)fields[i], fields[i + 1]);
            }
            return buff;
        }

        // A content pack (the bundle "combat") holding one melee move: "Slash" plays the attack animation, whose
        // "hit" event spawns the circular damager "slash_circle" (radius 1.5, for 0.2 s) at its fighter.
        public static ContentLibraryPack CombatPack()
        {
            GameObject damager = EngineLoop.Prefab(new GameObject("slash_circle"));
            Add<DamagerID>(damager).DamagerName = "slash_circle";
            Add(damager, typeof(Damager).Assembly.GetType("dorvino.code.game.combat.damagers.DMG_Circular", true));
            GameObject move = EngineLoop.Prefab(new GameObject("slash"));
            Damager data = Add<Damager>(move);
            data.DamagerName = "slash_circle";
            data.DamagerData.CircleRadius = 1.5f;
            data.DamagerData.CircleLifetime = 0.2f;
            data.DamagerData.DestroyAfterGrowth = false;
            Set(Add(move, typeof(Damager).Assembly.GetType("dorvino.code.game.combat.moves.CM_ZaldezoSpawnDamagerOnEvent", true)), "AnimationEvent", "hit");
            CombatMove slash = Add<CombatMove>(move);
            slash.Settings.Name = "Slash";
            slash.Settings.MeleeAttack = true;
            slash.Settings.NeedsTarget = false;
            Resources.Register("combat/slash", slash);
            Resources.Register("combat/slash_circle", damager.GetComponent<DamagerID>());

            ContentLibraryPack pack = Asset<ContentLibraryPack>();
            pack.CombatMoves.Items.Add(new LibraryItem { Id = "Slash", AssetPath = "Assets/Combat/slash.prefab" });
            pack.Damagers.Items.Add(new LibraryItem { Id = "slash_circle", AssetPath = "Assets/Combat/slash_circle.prefab" });
            Resources.Register("combat/combat", pack);
            return pack;
        }

        // A fighter (Body 2, Mind 1) with combat moves played through its Spine animations: idle, and attack
        // (0.5 s) with its "hit" event at 0.2 s.
        public static CharacterStats Swordsman(string name)
        {
            SkeletonData skeleton = new SkeletonData { name = name };
            skeleton.AddAnimation("idle", 1f);
            skeleton.AddAnimation("attack", 0.5f, new Spine.Event(0.2f, skeleton.AddEvent("hit")));
            GameObject go = new GameObject(name);
            go.SetActive(false);
            Add<Entity>(go);
            CharacterStats stats = Add<CharacterStats>(go);
            stats.Body = 2;
            stats.Mind = 1;
            Add<SkeletonAnimation>(go).skeletonDataAsset = SkeletonDataAsset.CreateRuntimeInstance(skeleton);
            Add<MovementData>(go);
            Add<CharacterState>(go);
            Add<AnimationPlayback>(go);
            Add<CombatMoves>(go);
            go.SetActive(true);
            return stats;
        }

        public static T Add<T>(GameObject go) where T : Component => (T)Add(go, typeof(T));

        public static Component Add(GameObject go, Type type)
        {
            Component c = go.GetComponent(type) ?? go.AddComponent(type);
            Serialized.Defaults(c);
            return c;
        }

        private static T Asset<T>() where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            Serialized.Defaults(asset);
            return asset;
        }
    }
}
