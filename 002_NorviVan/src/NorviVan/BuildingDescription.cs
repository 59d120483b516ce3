/*
 * Data asset for one placeable building: its prefab, id, cost, layer and category, plus optional
 * sprites. The sprite getters fall back from override to prefab, so menus and placement previews
 * can show a building without spawning it.
 */
using UnityEngine;
using UnityEngine.Events;

namespace NorviVan
{
    [CreateAssetMenu(fileName = "BuildingDescription", menuName = "ScriptableObjects/BuildingDescription")]
    public sealed class BuildingDescription : ScriptableObject, IObjectWithId
    {
        public enum Category
        {
            Water,
            Tree,
            Misc,
        }

        public Building prefab;
        public string id;
        public int cost;
        public Sprite spriteOverride;
        public Sprite menuSpriteOverride;
        public BuildingLayer layer;
        public Category category;
        public IntRange yRandomization;

        /// <summary>
        /// Serves as the lookup key when the asset is listed in an ObjectDB.
        /// </summary>
        public string ID { get { return id; } }

        public Sprite PreviewSprite
        {
            get
            {
                // Without an override the sprite comes from the prefab's SpriteRenderer;
                // SpawnUnaligned assigns the same override to spawned copies, so preview and
                // instance match.
                if (spriteOverride != null)
                    return spriteOverride;
                var sr = prefab.GetComponent<SpriteRenderer>();
                return sr?.sprite;
            }
        }

        public Sprite MenuSprite
        {
            get
            {
                if (menuSpriteOverride != null)
                    return menuSpriteOverride;
                return PreviewSprite;
            }
        }
    }
}
