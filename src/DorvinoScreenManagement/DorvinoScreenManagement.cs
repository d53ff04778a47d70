/*
 * Keeps a stack of screens registered by id, with the last entry being the one shown. Opening a
 * screen over a menu hides the menu and records it under the new screen's id, so removing the new
 * screen shows the menu again; scenes are not menus and stay beneath. LoadScreenAsync is a
 * separate path that clears pools and events, loads a level and waits for the new-level flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AssetBundles;
using DG.Tweening;
using TMPro;
using dorvino.code.engine;
using dorvino.code.game;
using dorvino.code.game.behaviours;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DorvinoScreenManagement
{
    public class SceneScreen : IScreen
    {
        public SceneScreen(string sceneName, MonoBehaviour coroutines)
        {
            SceneName = sceneName;
        }

        public string SceneName
        {
            get; private set;
        }

        /// <summary>
        /// Not a menu, so TryHideCurrentScreen leaves a scene in place when another screen opens
        /// over it.
        /// </summary>
        public bool IsMenu => false;

        public YieldInstruction Add()
        {
            return Add(LoadSceneMode.Single);
        }

        public YieldInstruction Add(LoadSceneMode sceneMode)
        {
            // The scene name serves as both the bundle name and the scene name; the third argument
            // is true only for additive mode.
            return AssetBundleManager.LoadSceneAsync(SceneName, SceneName, sceneMode == LoadSceneMode.Additive, true);
        }

        private bool SceneWasLoaded(string sceneName)
        {
            var scene = SceneManager.GetSceneByName(sceneName);
            return scene.IsValid() && scene.isLoaded;
        }

        /// <summary>
        /// Unloads only a loaded scene of this name, in a coroutine; null is returned at once, so
        /// callers yielding on the result do not wait for the unload.
        /// </summary>
        public YieldInstruction Remove()
        {
            if (SceneWasLoaded(SceneName))
            {
                Globals.RoutinesHolder.StartCoroutine(ExecUnload());
            }
            return null;
        }

        private IEnumerator ExecUnload()
        {
            SceneManager.UnloadSceneAsync(SceneName);
            
            yield return null;
        }
    }

    /// <summary>
    /// A default instance holds null, which As&lt;T&gt; returns as null for reference types and
    /// throws on for value types.
    /// </summary>
    public struct ScreenParams
    {
        private object _paramz;
        public ScreenParams(object paramz)
        {
            _paramz = paramz;
        }

        public T As<T>()
        {
            return (T) _paramz;
        }
    }

    /// <summary>
    /// Compares by name, ordinal and case-sensitive; dictionaries keyed by ScreenId use this
    /// Equals, and a default instance's null name throws when hashed.
    /// </summary>
    public struct ScreenId : IEquatable<ScreenId>
    {
        private string _name;
        public ScreenId(string name)
        {
            _name = name;
        }

        public string Name => _name;

        public bool Equals(ScreenId other)
        {
            return _name.Equals(other._name);
        }

        public override int GetHashCode()
        {
            return _name.GetHashCode();
        }
    }


    public class ScreenStack
    {
        public delegate void ScreenActionHandler(string screenName);

        public event ScreenActionHandler ScreenAdded;
        public event ScreenActionHandler ScreenRemoved;
        public event ScreenActionHandler ScreenShown;
        public event ScreenActionHandler ScreenHidden;

        private Dictionary<ScreenId, IScreen> _screenMap;
        /// <summary>
        /// Maps a screen opened over a menu to the menu it hid.
        /// </summary>
        private Dictionary<ScreenId, ScreenId> _cachedScreens;
        private List<StackEntry> _screenStack;

        public ScreenStack()
        {
            _screenMap = new Dictionary<ScreenId, IScreen>();
            _cachedScreens = new Dictionary<ScreenId, ScreenId>();
            _screenStack = new List<StackEntry>();
        }

        public int Count => _screenStack.Count;

        /// <summary>
        /// Replaces any screen already registered under the id; entries already on the stack keep
        /// the screen object they were added with.
        /// </summary>
        public void Register(ScreenId id, IScreen screen)
        {
            if (_screenMap.ContainsKey(id))
            {
                _screenMap.Remove(id);
            }

            _screenMap.Add(id, screen);
        }

        /// <summary>
        /// The id must be registered, else KeyNotFoundException is thrown after the current menu is
        /// already hidden; the screen is pushed before its own Add runs.
        /// </summary>
        public YieldInstruction Add(ScreenId id, ScreenParams paramz = default(ScreenParams))
        {
            TryHideCurrentScreen(id);
            AddToStack(id, paramz);
            ScreenAdded?.Invoke(id.Name);
            return _screenMap[id].Add();
        }

        /// <summary>
        /// Example: stack [Game, Pause] with Pause a menu; adding Options removes and hides Pause
        /// and records it under Options, giving [Game, Options].
        /// </summary>
        private void TryHideCurrentScreen(ScreenId newScreenId)
        {
            if (_screenStack.Count == 0)
            {
                return;
            }

            var currScreenId = CurrentShownScreen();
            if (!_screenMap[currScreenId].IsMenu)
            {
                return;
            }
            Hide(currScreenId);

            _cachedScreens[newScreenId] = currScreenId;
        }

        /// <summary>
        /// Restores the menu recorded under the given id and drops the record; continuing the
        /// example, removing Options pushes Pause back, giving [Game, Pause].
        /// </summary>
        private void TryShowHiddenScreen(ScreenId currentScreenId)
        {
            if (!_cachedScreens.ContainsKey(currentScreenId))
            {
                return;
            }
            Show(_cachedScreens[currentScreenId]);
            _cachedScreens.Remove(currentScreenId);
        }

        private void Hide(ScreenId screenId)
        {
            var maybeEntry = RemoveFromStack(screenId);
            if (!maybeEntry.HasValue)
            {
                return; //already hidden
            }
            ScreenHidden?.Invoke(screenId.Name);
            maybeEntry.Value.Screen.Remove();
        }

        /// <summary>
        /// Pushes the currently registered screen with default parameters, so parameters given when
        /// the menu was first added are not restored.
        /// </summary>
        private void Show(ScreenId screenId)
        {
            AddToStack(screenId);
            ScreenShown?.Invoke(screenId.Name);
            _screenMap[screenId].Add();
        }

        public void ClearStack()
        {
        }

        public void AddSceneWithLoadingScreen(ScreenId sceneID)
        {
            Globals.RoutinesHolder.StartCoroutine(LoadScreenAsync(sceneID));
        }

        public IEnumerator LoadScreenAsync(ScreenId screenId)
        {
            ObjectPool.ClearPools();
            string sceneName = screenId.Name;
            if (Globals.Instance) //we are not clearing the event manager on level startup since it also resets startup events (like raltenex creation, in combat)
            {
                Globals.Instance.Events.FlushEventsRecords();
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.StartTransitionToNewScene, null);
                Globals.Instance.Events.PostPersistentEvent(DorvinoEvents.SilentlyCloseAllMenus, null);
            }
            // Reset before loading so the final wait only ends once the flag is set true again by
            // code outside this method.
            Globals.NewLevelLoaded = false;
            while (!Globals.Content.IsContentLoaded())
            {
                yield return null;
            }

            ContentLibrary.ClearTemplateCache();
            
            UnityEngine.Application.backgroundLoadingPriority = ThreadPriority.Low;
            AssetBundleLoadOperation loadOperation = AssetBundleManager.LoadLevelAsync(sceneName, sceneName, false, true);

            while (!loadOperation.IsDone())
            {
                yield return null;
            }
            DorvinoDebug.Log("Scene Loading Done!");
            
            DorvinoDebug.Log("Waiting for NewLevelLoaded Notification");
            while (!Globals.NewLevelLoaded)
            {
                yield return null;
            }
            
        }

        /// <summary>
        /// If found, any menu it covered is shown again before ScreenRemoved fires and the screen's
        /// Remove runs.
        /// </summary>
        public YieldInstruction Remove(ScreenId screenId)
        {
            var maybeEntry = RemoveFromStack(screenId);
            if (!maybeEntry.HasValue)
            {
                // A covered menu is already hidden: it is forgotten, so it does not come back when
                // the menu over it closes.
                foreach (var c in _cachedScreens.Where(p => p.Value.Equals(screenId)).Select(p => p.Key).ToList()) _cachedScreens.Remove(c);
                return null;
            }
            TryShowHiddenScreen(screenId);
            ScreenRemoved?.Invoke(maybeEntry.Value.Id.Name);
            return maybeEntry.Value.Screen.Remove();
         
        }

        private void AddToStack(ScreenId id, ScreenParams paramz = default(ScreenParams))
        {
            IScreen screen = _screenMap[id];
            StackEntry entry = new StackEntry(id, screen, paramz);
            _screenStack.Add(entry);
        }

        /// <summary>
        /// Removes the first entry with a matching id and returns it, or null when the id is not on
        /// the stack.
        /// </summary>
        private StackEntry? RemoveFromStack(ScreenId screenId)
        {
            var indexToRemove = _screenStack.FindIndex(x => x.Id.Equals(screenId));

            if (indexToRemove != -1)
            {
                var entryToReturn = _screenStack[indexToRemove];
                _screenStack.RemoveAt(indexToRemove);
                return entryToReturn;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Throws InvalidOperationException on an empty stack; TryHideCurrentScreen checks the
        /// count before calling it.
        /// </summary>
        public ScreenId CurrentShownScreen()
        {
            return _screenStack.Last().Id;
        }

        private struct StackEntry
        {
            public StackEntry(ScreenId id, IScreen screen, ScreenParams paramz)
            {
                // Assigning a fresh value first lets the constructor set the auto-properties,
                // because a struct constructor may not call setters before every field is
                // assigned.
                this = new StackEntry();
                Id = id;
                Screen = screen;
                Params = paramz;
            }

            public ScreenId Id { get; set; }
            public IScreen Screen { get; set; }
            public ScreenParams Params { get; set; }
        }
    }
}
