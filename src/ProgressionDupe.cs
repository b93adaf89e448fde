/*
 * Holds glass, crack sprite and explosion parent references; no behavior of its own.
 */
using UnityEngine;
using BrataRen.MergeDragons.Core;

public class ProgressionDupe : MonoBehaviour
{
    public SpriteRenderer glass;
    public SpriteRenderer cracks;

    public GameObject explosionParent;
}
