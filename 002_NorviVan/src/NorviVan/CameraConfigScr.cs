using UnityEngine;

/*
 * Use this scriptable object so designers can define different camera configurations
 * for each level
 */

namespace NorviVan
{
    /// <summary>
    /// Holds one CameraConfig as an asset.
    /// </summary>
    [CreateAssetMenu(fileName = "ItemDB", menuName = "ScriptableObjects/CameraConfigScr")]
    public class CameraConfigScr : ScriptableObject
    {
        public CameraConfig value;
    }
}
