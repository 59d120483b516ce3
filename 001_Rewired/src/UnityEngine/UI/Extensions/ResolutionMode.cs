/*
 * Three resolution choices with explicit values 0, 1 and 2.
 */
namespace UnityEngine.UI.Extensions
{
    public enum ResolutionMode
    {
        None = 0,
        PerSegment = 1,
        PerLine = 2
    }
}
