using UnityEngine;

/// <summary>
/// Marker: particle systems on this object or below it are left running when a window hides
/// the particles behind it (see UIWindow).
/// </summary>
public class DontCullingByWindow : MonoBehaviour
{
}
