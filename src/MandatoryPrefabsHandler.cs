/*
 * Keeps one handler flagged original that instantiates shared prefabs and bundle content, and
 * funnels later handlers' lists into it. On its first Update a handler checks for an original. If
 * there is none, it takes the flag and loads its slim, regular and bundle lists at once. Otherwise
 * it destroys the non-original handlers, itself included, and queues its lists on the original,
 * which loads them one per frame. Prefabs are tracked by instance ID so each spawns once.
 * UnloadDependencies later destroys tracked children except slim ones.
 */
using System;
using System.Collections.Generic;
using AssetBundles;
using dorvino.code.engine;
using System.Collections;
using UnityEngine;
using dorvino.code.game;
using dorvino.code.engine.systems;

public class MandatoryPrefabsHandler : MonoBehaviour
{
	/// <summary>
	/// Either an asset to load from a bundle, or, when assetBundleDependency is empty, just the
	/// bundle itself.
	/// </summary>
	[System.Serializable]
	public struct AssetBundleDependency {
		public string assetBundleName;
		public string assetBundleDependency;
	}

	public AssetBundleDependency[] AssetBundleDependencies;

	public GameObject[] SlimDependencies;

	public GameObject[] Dependencies;

	public GameObject[] ToRemove;

	/// <summary>
	/// Shared by all handlers: Start runs the bundle manager's initialization only once, and bundle
	/// loads wait until this turns true.
	/// </summary>
	public static bool AssetBundlesInitialized{ get; private set; }
	static bool assetBundlesInitializing = false;

	/// <summary>
	/// Set on the handler that does the loading; the others hand their lists to it and destroy
	/// themselves.
	/// </summary>
	bool original = false;
	/// <summary>
	/// Lets InitializePrefabs run once, on the first Update, after the scene's handlers have all
	/// run Awake.
	/// </summary>
	bool isInitialized = false;

	Queue<GameObject> dependencyQueue;
	/// <summary>
	/// Instance IDs of prefabs already spawned; instancePrefabMap maps each spawned child back to
	/// that ID so UnloadDependencies can spare slim ones.
	/// </summary>
	HashSet<int> loadedPrefabIds;
	Dictionary<GameObject, int> instancePrefabMap;

	Queue<AssetBundleDependency> assetBundleDependencyQueue;
	List<AssetBundleDependency> loadedAssetBundleDependencies;

	public void Awake()
	{
		isInitialized = false;
		transform.position = Vector3.zero;

		loadedPrefabIds = new HashSet<int>();
		instancePrefabMap = new Dictionary<GameObject, int>();

		loadedAssetBundleDependencies = new List<AssetBundleDependency>();
	}

	public IEnumerator Start()
	{
		// Initiliaze Asset Bundles
		if(!AssetBundlesInitialized && !assetBundlesInitializing)
		{
			assetBundlesInitializing = true;

			AssetBundleManager.SetSourceAssetBundleDirectory("AssetBundles");
			yield return AssetBundleManager.Initialize();

			assetBundlesInitializing = false;
			AssetBundlesInitialized = true;
		}
	}

	public void Update()
	{
		if(!isInitialized)
		{
			isInitialized = true;

			InitializePrefabs();
		}
	}

	void AddDependenciesToQueue(GameObject[] dependencies)
	{
		if(dependencyQueue == null)
			dependencyQueue = new Queue<GameObject>();

		foreach(GameObject dependency in dependencies)
		{
			dependencyQueue.Enqueue(dependency);
		}
	}

	void AddDependenciesToQueue(AssetBundleDependency[] dependencies)
	{
		if(assetBundleDependencyQueue == null)
			assetBundleDependencyQueue = new Queue<AssetBundleDependency>();

		foreach(AssetBundleDependency dependency in dependencies)
		{
			assetBundleDependencyQueue.Enqueue(dependency);
		}
	}

	void LoadDependenciesQueue(bool onePerFrame = false)
	{
		// ToRemove is destroyed on whichever handler loads, and only the original ever does.
		foreach(GameObject obj in ToRemove)
		{
			Destroy(obj);
		}

		if(onePerFrame)
		{
			StartCoroutine(LoadDependenciesRoutine());
		}
		else
		{
			LoadDependeciedTogether();
		}
	}

	IEnumerator LoadDependenciesRoutine()
	{
		// Waits one frame, by which time the calling non-original handlers have been destroyed.
		yield return null;

		while(dependencyQueue.Count > 0)
		{
			GameObject depend = dependencyQueue.Dequeue();

			InstantiateDependency(depend);

			yield return null;
		}

		yield return LoadAssetBundleDependencies();

		yield return null;
	}

	void LoadDependeciedTogether()
	{
		while(dependencyQueue.Count > 0)
		{
			GameObject depend = dependencyQueue.Dequeue();
			InstantiateDependency(depend);
		}

		StartCoroutine(LoadAssetBundleDependencies());
	}

	IEnumerator LoadAssetBundleDependencies()
	{
		if(assetBundleDependencyQueue == null)
			yield break;

		while(assetBundleDependencyQueue.Count > 0)
		{
			AssetBundleDependency depend = assetBundleDependencyQueue.Dequeue();
			yield return InstantiateDependency(depend);
		}
	}

	void InstantiateDependency(GameObject dependency)
	{
		if(dependency == null)
			return;

		int instanceId = dependency.GetInstanceID();

		if(loadedPrefabIds.Contains(instanceId))
			return;

		loadedPrefabIds.Add(instanceId);

		// to make sure it's a child
		GameObject obj = GameObject.Instantiate(dependency, this.transform);
		instancePrefabMap.Add(obj, instanceId);
	}

	IEnumerator InstantiateDependency(AssetBundleDependency dependency)
	{
		foreach(AssetBundleDependency loadedDependency in loadedAssetBundleDependencies)
		{
			if(loadedDependency.assetBundleName == dependency.assetBundleName && loadedDependency.assetBundleDependency == dependency.assetBundleDependency)
			{
				yield break;
			}
		}

		// Recorded before loading, so a repeat request while this one is still waiting is skipped,
		// and a failed load is not retried.
		loadedAssetBundleDependencies.Add(dependency);

		yield return null;

		// Some handler's Start flips this flag; until then the request waits frame by frame.
		while(!AssetBundlesInitialized)
		{
			yield return null;
		}

		if(!string.IsNullOrEmpty(dependency.assetBundleDependency))
		{
			AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(dependency.assetBundleName, dependency.assetBundleDependency, typeof(GameObject));

			yield return request;

			GameObject go = request.GetAsset<GameObject>();

			if (go != null)
			{
				var childMandtoryPrefabsHandler = go.GetComponent<MandatoryPrefabsHandler>();
				if (childMandtoryPrefabsHandler != null)
				{
					var handlers = GameObject.FindObjectsOfType<MandatoryPrefabsHandler>();
					if (handlers != null)
					{
						MandatoryPrefabsHandler originalHandler = null;
						foreach (MandatoryPrefabsHandler handler in handlers)
						{
							if (handler.original)
							{
								originalHandler = handler;
								break;
							}
						}

						if (originalHandler != null)
						{
							// Merges the original's slim list with the loaded prefab's, dropping
							// duplicates, e.g. [A, B] plus [B, C] gives [A, B, C].
							var newSlimDependencies = new List<GameObject>();
							if (originalHandler.SlimDependencies != null)
							{
								foreach (var slimDependency in originalHandler.SlimDependencies)
								{
									newSlimDependencies.Add(slimDependency);
								}
							}

							if (childMandtoryPrefabsHandler.SlimDependencies != null)
							{
								foreach (var childSlimDependency in childMandtoryPrefabsHandler.SlimDependencies)
								{
									if (!newSlimDependencies.Contains(childSlimDependency))
									{
										newSlimDependencies.Add(childSlimDependency);
									}
								}
							}

							originalHandler.SlimDependencies = newSlimDependencies.ToArray();
							// The whole merged list is queued; entries already spawned are skipped
							// by instance ID, and the rest wait for the queue's next processing.
							originalHandler.AddDependenciesToQueue(originalHandler.SlimDependencies);
						}
					}
				}
				// Spawned with no parent, so it is not tracked and UnloadDependencies leaves it
				// alone.
				GameObject.Instantiate(go);
			}
		}
		else
		{
			string error;
			LoadedAssetBundle loadedAssetBundle = AssetBundleManager.GetLoadedAssetBundle(dependency.assetBundleName, out error);
			
			if(loadedAssetBundle != null)
				yield break;

			// No asset name means only the bundle is loaded; this polls each frame until the
			// manager reports it loaded.
			AssetBundleManager.LoadAssetBundle(dependency.assetBundleName);

			yield return null;

			while(AssetBundleManager.GetLoadedAssetBundle(dependency.assetBundleName, out error) == null)
			{
				yield return null;
			}

		}

	}

	/// <summary>
	/// Destroys the original's tracked children whose prefab is not a slim dependency, one per
	/// frame, and forgets their IDs so a later load can spawn them again.
	/// </summary>
	public static IEnumerator UnloadDependencies()
	{
		var handlers = GameObject.FindObjectsOfType<MandatoryPrefabsHandler>();

		MandatoryPrefabsHandler originalHandler = null;
		foreach(MandatoryPrefabsHandler handler in handlers)
		{
			if(handler.original)
			{
				originalHandler = handler;
				break;
			}
		}

		if(originalHandler != null)
		{
			var originalHandlerTransform = originalHandler.transform;
			List<int> prefabInstancesToRemove = new List<int>();
			List<GameObject> childrenToRemove = new List<GameObject>();

			for(int i = 0; i < originalHandlerTransform.childCount; i++)
			{
				GameObject go = originalHandlerTransform.GetChild(i).gameObject;
				if(originalHandler.instancePrefabMap.ContainsKey(go))
				{
					int prefabInstance = originalHandler.instancePrefabMap[go];

					bool isSlimDependency = false;
					foreach(var dependency in originalHandler.SlimDependencies)
					{
						if(prefabInstance == dependency.GetInstanceID())
						{
							isSlimDependency = true;
							break;
						}
					}

					if(!isSlimDependency)
					{
						prefabInstancesToRemove.Add(prefabInstance);
						childrenToRemove.Add(go);
					}
				}
			}

			for(int i = 0; i < childrenToRemove.Count; i++)
			{
				originalHandler.instancePrefabMap.Remove(childrenToRemove[i]);
				originalHandler.loadedPrefabIds.Remove(prefabInstancesToRemove[i]);
				GameObject.Destroy(childrenToRemove[i]);
				yield return null;
			}
		}
	}

	void InitializePrefabs()
	{
		// Find existing Handlers
		var handlers = GameObject.FindObjectsOfType<MandatoryPrefabsHandler>();

		// if we're the first one spawning
		if(handlers.Length == 1 || !Array.Exists(handlers, h => h.original))
		{
			original = true;

			AddDependenciesToQueue(SlimDependencies);
			AddDependenciesToQueue(Dependencies);
			AddDependenciesToQueue(AssetBundleDependencies);

			LoadDependenciesQueue();
		}
		else
		{
			MandatoryPrefabsHandler originalHandler = null;

			// find the original Handler
			foreach(MandatoryPrefabsHandler handler in handlers)
			{
				// Destroys every non-original handler, this one included; Destroy takes effect at
				// the end of the frame, so this handler's arrays are still read below.
				if(!handler.original)
				{
					GameObject.Destroy(handler.gameObject);

				}
				else
				{
					originalHandler = handler;
				}
			}

			// add our dependencies to that one's queue
			if(originalHandler != null)
			{
				originalHandler.AddDependenciesToQueue(Dependencies);
				originalHandler.AddDependenciesToQueue(AssetBundleDependencies);

				originalHandler.LoadDependenciesQueue(true);
			}
		}
	}
}
