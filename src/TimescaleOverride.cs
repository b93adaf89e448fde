/*
 * An inspector component that holds only whether time should be logged.
 */
using UnityEngine;

public class TimescaleOverride : MonoBehaviour
{
    public bool ShouldLogTime;
}
