using System;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace NorviVan
{
    [ExecuteInEditMode]
    public class UniqueId : MonoBehaviour
    {
        public string id;

        private bool HasManualId()
        {
            return id != null && id.StartsWith("manual");
        }

        private void OnEnable()
        {
        }

        public string GetIdInternal()
        {
            return id;
        }
    }
}
