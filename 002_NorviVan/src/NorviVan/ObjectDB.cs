/*
 * Generic asset holding an items array with a lazily built id-to-item dictionary for lookups by
 * ID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NorviVan
{
    public class ObjectDB<T> : ScriptableObject where T : IObjectWithId
    {
        public T[] items;

        Dictionary<string, T> itemMapping;

        public Dictionary<string, T> MakeMapping()
        {
            var mapping = new Dictionary<string, T>();
            // Dictionary.Add throws on a duplicate or null ID, so ids must be unique and set.
            foreach (T item in items)
                mapping.Add(item.ID, item);
            return mapping;
        }

        [HideInInspector]
        public Dictionary<string, T> Mapping
        {
            get
            {
                // Rebuilt only when missing or the counts differ; editing an entry in place
                // without changing the array length keeps the old mapping.
                if (itemMapping == null ||
                    itemMapping.Count != items.Length)
                    itemMapping = MakeMapping();
                return itemMapping;
            }
        }

        public T ItemById(string id)
        {
            T item;
            // Missing ids give default(T), null for reference types.
            Mapping.TryGetValue(id, out item);
            return item;
        }
    }
}
