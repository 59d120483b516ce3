using UnityEngine;

public class Revealer : MonoBehaviour
{
    /// <summary>
    /// Must stay at least 1 to unveil anything beyond the unit.
    /// </summary>
    public int sight = 1;//how far away things will be unveiled

}
