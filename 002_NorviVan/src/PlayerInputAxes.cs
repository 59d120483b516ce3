/*
 * Holds one shared constant, a dead-zone threshold of 0.1.
 */
using UnityEngine;

public class PlayerInputAxes
{
    public const float DEAD_ZONE = 0.1f;
}
