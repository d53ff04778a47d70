// Builds what the combat code looks up: the global systems (Globals with its DorvinoBusSystem and
// EntityStore, the game session DorvinoGame) and fighters (Entity + CharacterStats), built inactive
// and woken together as a scene load does, with the values Unity's serializer would leave.
using System;
using System.Collections.Generic;
using System.Reflection;
using dorvino.code.engine;
using dorvino.code.engine.audio;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.buffs;
using dorvino.code.game.entitysystems;
using dorvino.code.game.gameplay;
using dorvino.code.game.scriptable_objects.narrative;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.user_data;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;
using UnityEngine;

namespace Dorvino.Tests
{
    public static class CombatFixture
    {
        // The global systems and the game session; tweak edits the GameFeelTweakables asset before Globals copies it.
        public static Globals World(Action<GameFeelTweakables> tweak = null)
        {
            GameObject globals = new GameObject("globals");
            globals.SetActive(false);
            globals.AddComponent<DorvinoBusSystem>();
            Globals g = Add<Globals>(globals);
            GameFeelTweakables feel = Asset<GameFeelTweakables>();
            tweak?.Invoke(feel);
            Set(g, "contentLibraryPrefab", Asset<ContentLibrary>());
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

        public static T Add<T>(GameObject go) where T : Component => (T)Add(go, typeof(T));

        public static Component Add(GameObject go, Type type)
        {
            Component c = go.GetComponent(type) ?? go.AddComponent(type);
            Defaults(c, 0);
            return c;
        }

        public static void Set(object target, string field, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        private static T Asset<T>() where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            Defaults(asset, 0);
            return asset;
        }

        // Unity's serializer never leaves a serialized string, list, array or [Serializable] game class null.
        private static void Defaults(object target, int depth)
        {
            if (target == null || depth > 7)
            {
                return;
            }
            for (Type t = target.GetType(); t != null && t.Assembly == typeof(Globals).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)))
                    {
                        continue;
                    }
                    object value = f.GetValue(target) ?? Empty(f.FieldType);
                    if (value == null)
                    {
                        continue;
                    }
                    f.SetValue(target, value);
                    if (IsGameClass(f.FieldType))
                    {
                        Defaults(value, depth + 1);
                    }
                }
            }
        }

        private static object Empty(Type type)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (IsGameClass(type) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return null;
        }

        private static bool IsGameClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && type.Assembly == typeof(Globals).Assembly
                && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false);
        }
    }
}
