/*
 * Places buildings on a horizontal column grid per layer and tracks which columns are free.
 * BuildingSystem snaps a desired position to the grid, adds optional vertical jitter and
 * instantiates the prefab under the layer's root; GetGridUsage rebuilds occupancy from every
 * Building and BuildingRestriction found in the scene. GridUsage stores that occupancy as one slot
 * per column from firstColumn on, where null means free, the GridUsage itself means blocked and
 * any other value is the occupying object. Columns outside the stored span report the defaultEmpty
 * setting.
 */
using System.Linq;
using UnityEngine;

namespace NorviVan
{
    public class GridUsage<T>
    {
        /// <summary>
        /// Typed as object so the GridUsage instance can be stored as a blocked marker next to T
        /// values.
        /// </summary>
        object[] buildings;
        /// <summary>
        /// Answer IsEmpty gives for columns outside the stored span.
        /// </summary>
        bool defaultEmpty;
        int firstColumn;

        /// <summary>
        /// With defaultEmpty false every slot starts blocked, so only columns later cleared with
        /// SetValue(null) or given a building are free.
        /// </summary>
        public GridUsage(int firstColumn, bool defaultEmpty, int size)
        {
            this.firstColumn = firstColumn;
            this.defaultEmpty = defaultEmpty;
            buildings = new object[size];
            if(!defaultEmpty)
                for (long i = 0; i < buildings.Length; i++)
                    buildings[i] = this;
        }

        /// <summary>
        /// Copies the values as given; defaultEmpty only affects columns outside the array here.
        /// </summary>
        public GridUsage(int firstColumn, bool defaultEmpty, T[] initialValues)
        {
            this.firstColumn = firstColumn;
            this.defaultEmpty = defaultEmpty;
            buildings = new object[initialValues.Length];
            System.Array.Copy(initialValues, buildings, buildings.Length);
        }

        public void SetValue(int column, T value)
        {
            // Columns are absolute; e.g. firstColumn -2 puts column 0 in slot 2. Writes outside
            // the span are dropped silently.
            var normalizedColumn = column - firstColumn;
            if (normalizedColumn < 0 || normalizedColumn >= buildings.Length)
                return;
            buildings[normalizedColumn] = value;
        }

        public void SetValue(int left, int right, T value)
        {
            for (var column = left; column <= right; column++)
                SetValue(column, value);
        }

        /// <summary>
        /// Unlike SetValue, clamps the inclusive range to the stored span, so a range partly
        /// outside still blocks its overlapping columns.
        /// </summary>
        public void SetBlocked(int left, int right)
        {
            if (right < firstColumn
                || left >= firstColumn + buildings.Length)
                return;

            left = System.Math.Max(left - firstColumn, 0);
            right = System.Math.Min(right - firstColumn, buildings.Length - 1);
            for (var i = left; i <= right; i++)
                buildings[i] = this;
        }

        public bool IsEmpty(int pos)
        {
            pos -= firstColumn;
            if (pos < 0 || pos >= buildings.Length)
                return defaultEmpty;

            return buildings[pos] == null;
        }

        public bool IsEmpty(int left, int right)
        {
            // Inclusive on both ends; a range with left greater than right has no columns and
            // counts as empty.
            for (int i = left; i <= right; ++i)
            {
                if (!IsEmpty(i))
                    return false;
            }
            return true;
        }

        public bool IsObject(int pos)
        {
            pos -= firstColumn;
            if (pos < 0 || pos >= buildings.Length)
                return false;

            var v = buildings[pos];
            // True only for a real object, not for a blocked or free slot.
            return v != null && v != this;
        }

        public T GetObject(int pos)
        {
            pos -= firstColumn;
            if (pos < 0 || pos >= buildings.Length)
                return default(T);

            var v = buildings[pos];
            // Blocked slots read as default(T) here just like free ones; IsEmpty is what tells
            // them apart.
            if (v == this)
                return default(T);
            else
                return (T)v;
        }
    }

    public class BuildingSystem : MonoBehaviour
    {
        [System.Serializable]
        public class LayerConfig
        {
            public BuildingLayer layer;
            public Transform root;
            /// <summary>
            /// When true, columns start blocked and only allowBuilding restrictions open them; see
            /// GetGridUsage.
            /// </summary>
            public bool needBase;
            public int gridSize;
            public IntRange yRandomization;
        }

        public LayerConfig[] layers;
        public BuildingDB buildings;

        LayerConfig GetLayerConfig(BuildingLayer layer)
        {
            // Returns null when no entry matches the layer; GridPosition and SpawnUnaligned
            // dereference the result, so every layer in use needs an entry.
            return layers.FirstOrDefault(config => config.layer == layer);
        }

        public LayerConfig GetLayer(BuildingDescription building)
        {
            return GetLayerConfig(building.layer);
        }

        public int Column(float pos, int gridSize)
        {
            // Floors rather than truncates, so negative positions land in negative columns: with
            // gridSize 16, pos 20 gives 1 and pos -1 gives -1.
            return Mathf.FloorToInt(pos / gridSize);
        }

        public float RoundToColumnLeft(float pos, int gridSize)
        {
            // Left edge of the column holding pos: with gridSize 16, 20 gives 16 and -1 gives -16.
            return Column(pos, gridSize) * gridSize;
        }

        public Vector3 GridPosition(BuildingDescription building, Vector3 desiredPosition)
        {
            var layer = GetLayerConfig(building.layer);
            // Adds the layer root's world position and the prefab's local offset before snapping
            // x; y and z pass through otherwise unchanged.
            var position = desiredPosition + layer.root.position + building.prefab.transform.localPosition;

            var column = Column(position.x, layer.gridSize);
            var roundedX = column * layer.gridSize;

            var sprite = building.PreviewSprite;
            var bounds = sprite.bounds;

            int size = (int)bounds.size.x;
            // columnCount is the sprite width in whole columns, rounded up: with gridSize 16 and
            // width 40, (40+15)/16 = 3.
            var columnCount = (size + layer.gridSize - 1) / layer.gridSize;
            // Centres the sprite over columnCount columns using integer arithmetic. For gridSize
            // 16 and width 40 the leftover (48-40)/2 is 4 and columnCount/2*16 is 16, so x =
            // roundedX + 4 + pivot.x - 16 and the sprite's left edge (x minus pivot.x) sits at
            // roundedX - 12.
            position.x = roundedX + ((columnCount * layer.gridSize - size) / 2) + sprite.pivot.x - columnCount / 2 * layer.gridSize;
            return position;
        }

        public Building SpawnUnaligned(BuildingDescription config, Vector3 pos)
        {
            var layer = GetLayerConfig(config.layer);
            var building = Instantiate(config.prefab, pos, Quaternion.identity, layer.root);
            building.dynamic = true;
            // Keeps the spawned renderer in line with PreviewSprite, which GridPosition and
            // BuildingColumnBounds measure.
            if (config.spriteOverride)
                building.GetComponent<SpriteRenderer>().sprite = config.spriteOverride;
            building.description = config;
            return building;
        }

        public void DestroyBuilding(Building building)
        {
            // Unity's object bool check also treats an already destroyed building as missing.
            if (!building)
                return;
            Destroy(building.gameObject);
        }

        /// <summary>
        /// spawn a building with room for the layer randomness.
        /// do not spawn thin air with large margin
        /// </summary>
        public Building SpawnBuilding(BuildingDescription config, Vector3 position)
        {
            var pos = GridPosition(config, position);
            var layer = GetLayerConfig(config.layer);
            // A building's own yRandomization takes priority unless its length is exactly 1; only
            // then is the layer's range used. Lengths below 1 on the building give no jitter at
            // all.
            if (config.yRandomization.LengthInclusive != 1)
            {
                if (config.yRandomization.LengthInclusive > 1)
                {
                    // Random.Range with ints excludes the upper bound, hence the +1: a range 0..3
                    // gives 0, 1, 2 or 3.
                    int desired = UnityEngine.Random.Range(config.yRandomization.left, (int)config.yRandomization.right + 1);
                    pos.y += desired;
                }
            }
            else if (layer.yRandomization.LengthInclusive > 1)
            {
                int desired = UnityEngine.Random.Range(layer.yRandomization.left, (int)layer.yRandomization.right + 1);
                pos.y += desired;
            }
            var building = SpawnUnaligned(config, pos);
            return building;
        }

        public long BuildingCost(BuildingDescription config)
        {
            return config.cost;
        }

        public Building[] GetBuildings()
        {
            return FindObjectsOfType<Building>();
        }

        public IntRange BuildingColumnBounds(Vector3 position, BuildingDescription building, LayerConfig layer)
        {
            var sprite = building.PreviewSprite;
            var spriteBounds = sprite.bounds;
            int size = (int)spriteBounds.size.x;

            // Edges use the pivot as the building's anchor: left = x - pivot.x and right = left +
            // sprite width.
            float left = position.x - sprite.pivot.x;
            float right = position.x + size - sprite.pivot.x;
            int column = Column(left, layer.gridSize);
            // > 1 when over two columns
            int secondColumn = Column(right - 1, layer.gridSize);
            return new IntRange(column, secondColumn);
        }

        public IntRange BuildingColumnBounds(Building building, LayerConfig layer)
        {
            return BuildingColumnBounds(building.transform.position, building.description, layer);
        }

        public IntRange RestrictionRange(BuildingRestriction restriction, LayerConfig layer)
        {
            var bounds = restriction.Range;
            int gridSize = layer.gridSize;
            // Allowing restrictions keep only columns lying fully inside the range; blocking ones
            // cover every column they touch. With gridSize 16 and bounds 10..70, allow gives
            // columns 1..3 (16..64) and block gives 0..4.
            if (restriction.allowBuilding)
            {
                // strict inequalities
                return new IntRange(Column(bounds.left + gridSize - 1, gridSize),
                    Column(bounds.right - gridSize, gridSize));
            }
            else
            {
                // strict inequalities
                return new IntRange(Column(bounds.left, gridSize),
                    Column(bounds.right - 1, gridSize));
            }
        }

        public GridUsage<Building> GetGridUsage(LayerConfig layer)
        {
            Building[] buildings = GetBuildings();
            BuildingRestriction[] restrictions = FindObjectsOfType<BuildingRestriction>();

            // determine size
            IntRange columns = new IntRange(0, 0);
            // The span starts at column 0 and is grown by each building and restriction on this
            // layer, so it always includes column 0.
            foreach (var building in buildings)
                if (building.description.layer == layer.layer)
                    columns.Expand(BuildingColumnBounds(building, layer));
            foreach (var restriction in restrictions)
                if (restriction.layer.Contains(layer.layer))
                    columns.Expand(RestrictionRange(restriction, layer));
            // needBase layers default to blocked both inside the span and for columns beyond it.
            var usage = new GridUsage<Building>(columns.left, !layer.needBase, columns.LengthInclusive);

            // Order matters: allowing ranges are freed first, blocking ranges then override them,
            // and buildings last override both, so a building inside a blocked range still shows
            // as its object.
            foreach (var restriction in restrictions)
                if (restriction.layer.Contains(layer.layer) && restriction.allowBuilding)
                {
                    var range = RestrictionRange(restriction, layer);
                    usage.SetValue(range.left, range.right, null);
                }
            foreach (var restriction in restrictions)
                if (restriction.layer.Contains(layer.layer) && !restriction.allowBuilding)
                {
                    var range = RestrictionRange(restriction, layer);
                    usage.SetBlocked(range.left, range.right);
                }
            foreach (var building in buildings)
                // this will also over-write any other forced buildings
                if (building.description.layer == layer.layer)
                {
                    var range = BuildingColumnBounds(building, layer);
                    usage.SetValue(range.left, range.right, building);
                }
            return usage;
        }
    }
}
