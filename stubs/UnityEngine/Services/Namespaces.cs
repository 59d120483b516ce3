// Stand-in for UnityEngine namespaces the games import but use no type from (engine not available).
namespace UnityEngine.Assertions { static class NamespaceMarker { } }

namespace UnityEngine.Networking { static class NamespaceMarker { } }

namespace UnityEngine.Serialization { static class NamespaceMarker { } }

namespace UnityEngine.Tilemaps { static class NamespaceMarker { } }
