// Stand-in for Unity Standard Assets' GrayscaleEffect image effect (not available here).
using UnityEngine;

/// <summary>
/// Draws nothing; the callers only switch it on and off.
/// </summary>
public class GrayscaleEffect : MonoBehaviour
{
}
