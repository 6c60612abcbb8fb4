/*
 * Holds an inspector-assigned array of transforms used as sprite order positions; it has no
 * behaviour of its own.
 */
using UnityEngine;

public class DialougePanel : MonoBehaviour
{
    public Transform[] spriteOrderPositions;
}
