// Stand-in for the UnityEngine.Tilemaps namespace (engine not available): a game file imports it and uses none of its types.
namespace UnityEngine.Tilemaps
{
    enum TilemapsUnused { }
}
