/*
 * Static tables that describe each cell type for editor display, plus the box sizes and tags the
 * solver uses. The static constructor fills CellInfos, both box size lists and BoxTags before any
 * member is first used, and the lookup methods search CellInfos by id or by position.
 * GetBrushNames and GetBrushIcons return arrays in CellInfos order, so brush index i matches
 * GetCellId(i).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace dorvino.code.game.map_generation
{
    public class MapGridResources
    {
        /// <summary>
        /// Display data for one cell type: its id, label, tint and optional icon.
        /// </summary>
        [Serializable]
        public class CellInfo
        {
            public MapCellType id;
            public string name;
            public Color color;
            public Texture icon;

            /// <summary>
            /// Parses an HTML color string through ColorUtility; when parsing fails the color falls
            /// back to half-transparent mid grey.
            /// </summary>
            public CellInfo(MapCellType id, string name, string hexColor, Texture icon = null)
            {
                this.id = id;
                this.name = name;
                if (!ColorUtility.TryParseHtmlString(hexColor, out this.color))
                {
                    this.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                }

                this.icon = icon;
            }

            public CellInfo(MapCellType id, string name, Color color, Texture icon = null)
            {
                this.id = id;
                this.name = name;
                this.color = color;
                this.icon = icon;
            }
        }

        /// <summary>
        /// Border cells in MapGridSolver may use the big size list only while fewer than this many
        /// boxes of side 8 or more have been placed.
        /// </summary>
        public static int MaxLandmarkBoxes = 3;
        public static List<CellInfo> CellInfos;
        /// <summary>
        /// Kept in ascending order: MapGridSolver.GetLargestBox keeps the last size that fits, so
        /// ascending order makes that the largest.
        /// </summary>
        public static List<int> AllowedBoxSizes;
        /// <summary>
        /// Same as AllowedBoxSizes plus 8; each placed box of side 8 counts toward MaxLandmarkBoxes
        /// in the solver.
        /// </summary>
        public static List<int> AllowedBoxSizesBig;
        /// <summary>
        /// Holds the empty tag and "low", the tag that MapGridSolver.ComputeAdditionalTags assigns.
        /// </summary>
        public static List<string> BoxTags;

        public static string[] GetBrushNames()
        {
            var values = new string[CellInfos.Count];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = CellInfos[i].name;
            }

            return values;
        }

        public static Texture[] GetBrushIcons()
        {
            var values = new Texture[CellInfos.Count];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = CellInfos[i].icon;
            }

            return values;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for an index outside CellInfos, as the List indexer
        /// does.
        /// </summary>
        public static MapCellType GetCellId(int index)
        {
            return CellInfos[index].id;
        }

        /// <summary>
        /// Linear search by id in which the first matching entry wins; types with no entry, such as
        /// WalkableClean, get white.
        /// </summary>
        public static Color GetCellColor(MapCellType id)
        {
            var cell = CellInfos.Find(x => x.id == id);
            if (cell == null)
            {
                return Color.white;
            }

            return cell.color;
        }

        /// <summary>
        /// Types with no entry get an empty string; the two BorderSpread types return the labels
        /// Border0 and Border2 set below.
        /// </summary>
        public static string GetCellName(MapCellType id)
        {
            var cell = CellInfos.Find(x => x.id == id);
            if (cell == null)
            {
                return string.Empty;
            }

            return cell.name;
        }

        /// <summary>
        /// Returns null both for a missing entry and for an entry without an icon; each entry built
        /// in the static constructor has a null icon.
        /// </summary>
        public static Texture GetCellIcon(MapCellType id)
        {
            var cell = CellInfos.Find(x => x.id == id);
            if (cell == null)
            {
                return null;
            }

            return cell.icon;
        }

        /// <summary>
        /// Fills the lists before any static member of the class is first used.
        /// </summary>
        static MapGridResources()
        {
            AllowedBoxSizes = new List<int>
            {
                1,
                2,
                4
            };

            AllowedBoxSizesBig = new List<int>
            {
                1,
                2,
                4,
                8
            };

            BoxTags = new List<string>
            {
                string.Empty,
                "low"
            };

            // One entry per brush type, with colors as #RRGGBBAA strings parsed by CellInfo;
            // WalkableClean has no entry.
            CellInfos = new List<CellInfo>
            {
                new CellInfo(MapCellType.Empty, "Empty", "#FFFFFF10", null),
                new CellInfo(MapCellType.Walkable, "Walkable", "#FFFFFF20", null),
                new CellInfo(MapCellType.Interior, "Interior", "#FFFFBB20", null),
                new CellInfo(MapCellType.Border, "Border", "#FFFF0080", null),
                new CellInfo(MapCellType.Wall, "Wall", hexColor: "#ffbf0080", null),
                new CellInfo(MapCellType.Wall_50, "Wall_50", hexColor: "#ffbf0060", null),
                new CellInfo(MapCellType.Hole, "Hole", hexColor: "#00bfff80", null),
                new CellInfo(MapCellType.Hole_50, "Hole_50", hexColor: "#00bfff60", null),
                new CellInfo(MapCellType.Spike, "Spike", hexColor: "#8000ff80", null),
                new CellInfo(MapCellType.Spike_50, "Spike_50", hexColor: "#8000ff60", null),
                new CellInfo(MapCellType.Decoration, "Decoration", hexColor: "#00ff4080", null),
                new CellInfo(MapCellType.Boxed, "Boxed", hexColor: "#00000030", null),

                new CellInfo(MapCellType.BorderSpread, "Border0", hexColor: "#bfff0080", null),
                new CellInfo(MapCellType.BorderSpreadMustFill, "Border2",
                    hexColor: "#FFFF007a", null)
            };
        }

        /// <summary>
        /// Maps each size to its width and height in cells; the Vector3 values convert to Vector2
        /// on return, and an unlisted size gives zero.
        /// </summary>
        public static Vector2 GetPlaceholderSize(MapPlaceholderSize size)
        {
            switch (size)
            {
                case MapPlaceholderSize.Size_1x1:
                    return new Vector3(1, 1);
                case MapPlaceholderSize.Size_1x2:
                    return new Vector3(1, 2);
                case MapPlaceholderSize.Size_2x1:
                    return new Vector3(2, 1);
                case MapPlaceholderSize.Size_2x2:
                    return new Vector3(2, 2);
                case MapPlaceholderSize.Size_1x4:
                    return new Vector3(1, 4);
                case MapPlaceholderSize.Size_4x1:
                    return new Vector3(4, 1);
                case MapPlaceholderSize.Size_4x4:
                    return new Vector3(4, 4);
            }

            return Vector2.zero;
        }

        /// <summary>
        /// None and any unlisted type fall through to white.
        /// </summary>
        public static Color GetPlaceholderColor(MapPlaceholderType type)
        {
            switch (type)
            {
                case MapPlaceholderType.None:
                    break;
                case MapPlaceholderType.Blocker:
                    return new Color(1, 1, 0, 1);
                case MapPlaceholderType.Destructible:
                    return new Color(0, 1, 0, 1);
                case MapPlaceholderType.Hole:
                    return new Color(0, 0.75f, 1, 1);
            }

            return Color.white;
        }
    }
}
