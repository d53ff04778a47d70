/*
 * Marks a spot where a creature is spawned later. The creature comes from DirectLink, from a
 * template preloaded in Awake, or from a template loaded on demand, picked by tag filter from the
 * content creatures. DoSpawn is called on the first Update when SpawnOnFirstUpdate is set, or by
 * any caller. It runs a coroutine that may first show a pooled VFX, then rolls SpawnProbability
 * and instantiates. The spawned object is moved to the placeholder's parent and position and
 * customised by the placeholder's CustomizeEntity components; the placeholder is then destroyed or
 * deactivated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.game.content;
using dorvino.code.game.entityconfig;
using dorvino.code.game.map_generation;
using dorvino.code.game.components;
using dorvino.code.engine;

namespace dorvino.code.game.utils
{
	public class EntityPlaceholder : MonoBehaviour
	{
		public GameObject Vfx;
		public float MaxSpawnOffset = 0.5f;

		public bool DestroyAfterSpawning = true;
		
		[Range(0f, 1f)]
		public float SpawnProbability = 1.0f;

		public bool drawGizmos = true;
		public Color gizmoColor = Color.red;
		public float gizmoSize = 0.5f;

		public TagFilter EntityTags;

		public GameObject DirectLink;
		public bool SpawnOnFirstUpdate = false;
		[HideInInspector] public bool hasSpawned = false;

		private string exploding = "exploding";
		private string[] environmentTags = { "swamp", "creepy_forest", "forest", "farms", "winter" };

		/// <summary>
		/// Static, so every placeholder fills and reads the same list; the first Awake creates it.
		/// </summary>
		private static List<DorvinoContent> prefabs;
		private GameObject cachedTemplate;
		private GameObject spawnedObject;
		private float timelapse = 0f;
		private Coroutine spawnCoroutine = null;

		private void Awake()
		{
			if(prefabs == null)
			{
				prefabs = new List<DorvinoContent>();
			}
			
			hasSpawned = false;

			// Exploding placeholders have their required tags rewritten to match the quest
			// environment before any asset lookup uses them.
			if (EntityTags.RequiredTags.HasTag(exploding))
			{
				MatchExplodingToEnvironment();
			}

			if (Vfx != null)
			{
				Vfx.PreloadInObjectPool(5);
			}
			
			// With SpawnOnFirstUpdate set the preload is skipped. SpawnObject then falls through
			// to loading a template on demand, unless DirectLink is set.
			if (!SpawnOnFirstUpdate)
			{
				PreloadAndCacheTemplate();
			}
		}

		private void Update()
		{
			if (SpawnOnFirstUpdate && !hasSpawned)
			{
				DoSpawn();
				// This is set after DoSpawn, which clears it, so the first-update spawn runs once.
				hasSpawned = true;
			}
		}

		[ContextMenu("SpawnPlaceholder")]
		public void DoSpawn()
		{
			spawnCoroutine = StartCoroutine(SpawnRoutine());
			hasSpawned = false;
		}
		
		private IEnumerator SpawnRoutine()
		{
			if (Vfx)
			{
				// A random delay of up to MaxSpawnOffset comes first; the creature then appears
				// 0.3 s after the VFX.
				float waitOffset = Random.Range(0f, MaxSpawnOffset);
				yield return new WaitForSeconds(waitOffset);

				GameObject vfxGO = ObjectPoolExtensions.Spawn(Vfx);

				vfxGO.transform.position = this.transform.position;
				yield return new WaitForSeconds(0.3f);
			}

			SpawnObject();
		}

		private void PreloadAndCacheTemplate()
		{
			if (Globals.Content == null)
			{
				return;
			}

			Globals.Content.Creatures.GetAssetsList(prefabs, EntityTags.RequiredTags, EntityTags.ExcludedTags, Rarity.VeryCommon, Rarity.VeryRare);
			if (prefabs.Count <= 0)
			{
				return;
			}

			// The int overload of Random.Range excludes its upper bound, so the index always falls
			// within the list.
			DorvinoContent selectedContent = prefabs[Random.Range(0, prefabs.Count)];
			// The load completes later. If SpawnObject runs before then, cachedTemplate is still
			// null and the on-demand path is used.
			selectedContent.LoadTemplateAsync((loadedTemplate) =>
			{
				if (loadedTemplate == null)
				{
					return;
				}

				cachedTemplate = loadedTemplate;
			});
		}
		private void SpawnObject()
		{
			float probability = Random.Range(0f, 1f);
			// A roll above SpawnProbability returns before ProcessSpawnedObject, so the
			// placeholder stays active. With SpawnProbability 0.25, a roll of 0.6 spawns nothing.
			if (probability > SpawnProbability)
				return;

			spawnedObject = null;

			// Directly instantiate the prefab for testing.
			if (DirectLink != null)
			{
				spawnedObject = GameObject.Instantiate(DirectLink);

				ProcessSpawnedObject(spawnedObject);

				return;
			}

			// Directly instantiate the loaded template if available.
			if (cachedTemplate != null)
			{
				spawnedObject = GameObject.Instantiate(cachedTemplate);

				ProcessSpawnedObject(spawnedObject);
				return;
			}

			// We hope this code doesn't run often.
			Globals.Content.Creatures.GetAssetsList(prefabs, EntityTags.RequiredTags, EntityTags.ExcludedTags, Rarity.VeryCommon, Rarity.VeryRare);
			if (prefabs.Count <= 0)
			{
				return;
			}

			DorvinoContent selectedContent = prefabs[Random.Range(0, prefabs.Count)];
			// Instancing, and the placeholder's destroy or deactivate, happen in this callback
			// after the load completes, and not at all if the template is null.
			selectedContent.LoadTemplateAsync((loadedTemplate) =>
			{
				if (loadedTemplate == null)
				{
					return;
				}

				spawnedObject = GameObject.Instantiate(loadedTemplate);
				ProcessSpawnedObject(spawnedObject);
			});
		}

		private void ProcessSpawnedObject(GameObject spawnedObject)
		{
			// Set some object spawning details.
			if (spawnedObject != null)
			{
				// Parenting to the placeholder's parent keeps the creature in the same part of the
				// hierarchy after the placeholder is removed.
				spawnedObject.transform.SetParent(this.transform.parent);
				spawnedObject.transform.position = this.transform.position;
				ApplyConfigs(spawnedObject);
			}

			// Tell the spawned creature to move in a random direction.
			Entity entity = spawnedObject.GetComponent<Entity>();
			if (entity && entity.HasTag("enemy"))
			{
				MovementData movementData = spawnedObject.GetComponent<MovementData>();
				if (movementData)
				{
					// Only a horizontal x in [-1, 1] is set; y stays 0.
					movementData.Facing = new Vector2(Random.Range(-1f, 1f), 0f);
				}
			}

			if (DestroyAfterSpawning)
			{
				Destroy(this.gameObject);
			}
			else
			{
				this.gameObject.SetActive(false);
			}
		}

		private void ApplyConfigs(GameObject obj)
		{
			// The customisation components sit on the placeholder itself and are applied to the
			// spawned object in component order.
			CustomizeEntity[] configs = GetComponents<CustomizeEntity>();
			foreach (CustomizeEntity config in configs)
			{
				config.Customize(obj);
			}
		}

		private void MatchExplodingToEnvironment()
		{
			if (GetComponentInParent<DorvinoQuest>() == null)
			{
				return;
			}

			TagList questTags = GetComponentInParent<DorvinoQuest>().QuestTags;
			// The required tags are replaced, not extended. A quest tagged forest and winter gives
			// exploding, forest and winter.
			EntityTags.RequiredTags = new TagList(exploding);
			for (int i = 0; i < environmentTags.Length; i++)
			{
				if (questTags.HasTag(environmentTags[i]))
				{
					EntityTags.RequiredTags.AddTag(environmentTags[i]);
				}
			}
		}
	}
}
