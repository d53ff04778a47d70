/*
 * Static helpers that spawn environment content under a root transform: floor tiles covering given
 * bounds, box objects taken from a queue, and placeholder assets chosen by tags. Each helper picks
 * an asset from an EnvironmentAssetsLibrarySet and loads its template asynchronously, and spawning
 * happens inside the load callback. The objects can therefore appear after the method returns, at
 * positions worked out from values captured when the method was called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.content;
using dorvino.code.game.scriptableobjects;
using dorvino.code.game.user_data.data;
using dorvino.code.game.utils;

namespace dorvino.code.game.map_generation
{
    public class MapObjects : MonoBehaviour
    {
        public static List<DorvinoContent> prefabList = new List<DorvinoContent>();

        public static void CreateFloor(EnvironmentAssetsLibrarySet library, Transform rootTransform, Bounds bounds, float borderOffset = 0) {

            var floorRoot = new GameObject("floor");
            floorRoot.transform.SetParent(rootTransform);

            // If the library has no ground_tile asset, the method returns and the empty floor
            // object stays under the root.
            var ygFloorPrefab = library.GetRandomAsset("ground_tile");

            if (ygFloorPrefab == null) return;

            ygFloorPrefab.LoadTemplateAsync((GameObject floorPrefab) => {
                if (floorPrefab == null) return;

                // The tile step is the sprite bounds of the loaded template, so tiles sit edge to
                // edge.
                var tileSize = floorPrefab.GetComponent<SpriteRenderer>().bounds.size;

                var xBase = bounds.min.x + tileSize.x/2 - borderOffset/2;
                var yBase = bounds.min.y + tileSize.y/2 - borderOffset/2;
                // The tile counts round up so that the tiles cover the bounds plus the border. For
                // example, with width 10, border 1 and tile width 2, ceil(11 / 2) gives 6 columns,
                // with the first tile center at min.x + 1 - 0.5.
                var xTileCount = (int)Mathf.Ceil((bounds.size.x + borderOffset) / tileSize.x);
                var yTileCount = (int)Mathf.Ceil((bounds.size.y + borderOffset) / tileSize.y);

                for (var i = 0; i < xTileCount; i++)
                {
                    for (var j = 0; j < yTileCount; j++)
                    {
                        var pos = new Vector2((xBase + i * tileSize.x), (yBase + j * tileSize.y));
                        floorPrefab.Spawn(floorRoot.transform, pos);
                    }
                }
            });
        }

        private static Transform FindOrCreate(Transform root, string name)
        {
            // Reuses an existing child with this name, so repeated calls share one container; a
            // new container is moved to the root's position before parenting.
            var trans = root.Find(name);
            if (!trans)
            {
                var go = new GameObject(name);
                trans = go.transform;
                trans.position = root.position;
                trans.SetParent(root);
            }
            return trans;
        }

        //pass in -1 if you want to use all of the boxes still
        public static void CreateBoxObjects(EnvironmentAssetsLibrarySet library, Transform rootTransform, Bounds bounds, List<MapBoxInstance> boxes , int count = -1) {
            // A count of -1 means every box in the list.
            if (count == -1) {
                count = boxes.Count;
            }

            Transform bordersRoot = FindOrCreate(rootTransform, "boxes");

            // Boxes are taken from the front of the caller's list and removed, so the boxes left
            // over remain for a later call.
            while (count > 0 && boxes.Count > 0) {
                MapBoxInstance box = boxes[0];
                boxes.RemoveAt(0);
                count--;
                
                // Box coordinates are offsets from bounds.min, shifted by half the side to the box
                // center. For example, a box at (2, 3) with side 2 and bounds.min (-10, -5) lands
                // at (-7, -1).
                Vector2 pos = new Vector2(box.x, box.y) + (Vector2)bounds.min + 0.5f*new Vector2(box.side, box.side) ;

                var contentBoxPrefab = library.GetBoxAsset(box.CellType, box.side, box.additionalTag);

                if (contentBoxPrefab != null) {
                    contentBoxPrefab.LoadTemplateAsync((GameObject template) => {
                        if (template != null) {
                            Instantiate(template, pos, Quaternion.identity, bordersRoot.transform);
                        }
                    });
                }
            }
        }

        public static void InstantiatePlaceholder(EnvironmentAssetsLibrarySet library, Transform rootTransform, Bounds bounds, MapGridPlaceholderData placeholder, string root_name) {

            var placeholdersRoot = rootTransform.Find(root_name);
            if (!placeholdersRoot) {
                var go = new GameObject(root_name);
                placeholdersRoot = go.transform;
                placeholdersRoot.transform.position = rootTransform.position;
                placeholdersRoot.SetParent(rootTransform);
            }

            // The lookup tags are the placeholder's own tags plus its type and size names in lower
            // case.
            TagList tags = new TagList();

            // union, to get a copy and not a reference
            tags = tags.Union(placeholder.Tags);
            tags.AddTag(placeholder.Type.ToString().ToLower());
            tags.AddTag(placeholder.Size.ToString().ToLower());

            DorvinoContent selectedPlaceholder = library.GetRandomAsset(tags);

            // safety, if we got a placeholder but we didnt find an asset, just at least do nothing?
            if (selectedPlaceholder != null) {
                selectedPlaceholder.LoadTemplateAsync((GameObject template) => {
                    if (template == null) return;

                    var size = ((Vector3)MapGridResources.GetPlaceholderSize(placeholder.Size));
                    // Grid positions are offsets from bounds.min, and half the placeholder size
                    // moves the spawn point to the placeholder's center.
                    var pos = bounds.min + (Vector3)placeholder.GridPosition + size*0.5f;

                    Instantiate(template, pos, Quaternion.identity, placeholdersRoot);
                });
            }
        }

    }
}
