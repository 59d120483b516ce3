/*
 * Defines a serializable character entry holding a portrait, talk sounds and an id, plus an asset
 * type that stores a database of such entries.
 */
using UnityEngine;

namespace NorviVan
{
    [System.Serializable]
    public class CharacterDescription : IObjectWithId
    {
        public Sprite portrait;
        public string id;

        public AudioClip[] talkSounds;
        public string ID => id;
    }

    [CreateAssetMenu(fileName = "CharacterDescriptions", menuName = "ScriptableObjects/CharacterDescriptions")]
    public class CharacterDescriptions : ObjectDB<CharacterDescription> {}
}
