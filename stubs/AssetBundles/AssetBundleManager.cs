// Stand-in for the AssetBundleManager sample (AssetBundles): bundles are names, loaded at once; an
// asset is what the host registered with UnityEngine.Resources as "bundle/asset" or "asset" (the file
// extension optional); levels load through UnityEngine.SceneManagement.SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    public class LoadedAssetBundle
    {
        public readonly string m_Name;

        internal LoadedAssetBundle(string name)
        {
            m_Name = name;
        }
    }

    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current => null;

        public bool MoveNext() => !IsDone();

        public void Reset()
        {
        }

        public abstract bool IsDone();
    }

    public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        private readonly UnityEngine.Object asset;

        internal AssetBundleLoadAssetOperation(UnityEngine.Object asset)
        {
            this.asset = asset;
        }

        // Called at once when the operation is already done, as the asset is loaded before it is returned.
        public event Action<AssetBundleLoadAssetOperation> completed
        {
            add
            {
                value?.Invoke(this);
            }
            remove
            {
            }
        }

        public override bool IsDone() => true;

        public T GetAsset<T>() where T : UnityEngine.Object => asset as T;
    }

    public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        private readonly AsyncOperation operation;

        internal AssetBundleLoadLevelOperation(AsyncOperation operation)
        {
            this.operation = operation;
        }

        public override bool IsDone() => operation == null || operation.isDone;
    }

    internal sealed class AssetBundleDoneOperation : AssetBundleLoadOperation
    {
        public override bool IsDone() => true;
    }

    public static class AssetBundleManager
    {
        private static readonly Dictionary<string, LoadedAssetBundle> loaded = new Dictionary<string, LoadedAssetBundle>();

        static AssetBundleManager()
        {
            EngineLoop.ResetHandlers += loaded.Clear;
        }

        private static string sourceDirectory = string.Empty;

        public static void SetSourceAssetBundleDirectory(string relativePath)
        {
            sourceDirectory = relativePath;
        }

        /// <summary>
        /// Returns an operation that is already done. The AssetBundleManager sample's Initialize
        /// instead starts loading the manifest bundle and is done only once it has arrived.
        /// </summary>
        public static AssetBundleLoadOperation Initialize()
        {
            return new AssetBundleDoneOperation();
        }

        /// <summary>
        /// Only records the name: nothing is downloaded or read, and no dependencies are loaded.
        /// The sample instead starts downloading the bundle and its dependencies here.
        /// </summary>
        public static void LoadAssetBundle(string assetBundleName)
        {
            if (!string.IsNullOrEmpty(assetBundleName) && !loaded.ContainsKey(assetBundleName))
            {
                loaded[assetBundleName] = new LoadedAssetBundle(assetBundleName);
            }
        }

        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            if (assetBundleName != null && loaded.TryGetValue(assetBundleName, out LoadedAssetBundle bundle))
            {
                error = null;
                return bundle;
            }
            error = "Asset bundle " + assetBundleName + " is not loaded from " + sourceDirectory;
            return null;
        }

        public static T LoadAsset<T>(string assetBundleName, string assetName, out string error) where T : UnityEngine.Object
        {
            LoadAssetBundle(assetBundleName);
            T asset = Find(assetBundleName, assetName, typeof(T)) as T;
            error = asset == null ? "There is no asset with name \"" + assetName + "\" in " + assetBundleName : null;
            return asset;
        }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            LoadAssetBundle(assetBundleName);
            // The asset is looked up before the operation is made, so the operation is finished on
            // return. Outside simulation mode, the sample's operation finishes only after the
            // bundle has downloaded and the asset has loaded.
            return new AssetBundleLoadAssetOperation(Find(assetBundleName, assetName, type));
        }

        public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive, bool allowSceneActivation = true)
        {
            LoadAssetBundle(assetBundleName);
            return new AssetBundleLoadLevelOperation(LoadScene(levelName, isAdditive, allowSceneActivation));
        }

        public static AsyncOperation LoadSceneAsync(string assetBundleName, string levelName, bool isAdditive, bool allowSceneActivation = true)
        {
            LoadAssetBundle(assetBundleName);
            return LoadScene(levelName, isAdditive, allowSceneActivation);
        }

        private static AsyncOperation LoadScene(string levelName, bool isAdditive, bool allowSceneActivation)
        {
            AsyncOperation operation = SceneManager.LoadSceneAsync(levelName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            if (operation != null)
            {
                operation.allowSceneActivation = allowSceneActivation;
            }
            return operation;
        }

        private static UnityEngine.Object Find(string assetBundleName, string assetName, Type type)
        {
            if (string.IsNullOrEmpty(assetName))
            {
                return null;
            }
            type = type ?? typeof(UnityEngine.Object);
            string bare = Path.GetFileNameWithoutExtension(assetName);
            foreach (string path in new[] { assetBundleName + "/" + assetName, assetBundleName + "/" + bare, assetName, bare })
            {
                UnityEngine.Object asset = Resources.Load(path, type);
                if (asset != null)
                {
                    return asset;
                }
            }
            return null;
        }
    }
}
