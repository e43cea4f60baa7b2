/*
 * When enabled, copies this component's fog settings into the global RenderSettings, so the last
 * enabled instance wins.
 */
using UnityEngine;

public class SettingFog : MonoBehaviour
{
  public bool fog = true;
  public FogMode fogMode = FogMode.Linear;
  public ColorPreset fogColor = new ColorPreset();
  public float fogDensity = 0.0f;
  public float linearFogStart = 0.0f;
  public float linearFogEnd = 0.0f;
  void OnEnable()
  {
    RenderSettings.fog = fog;
    RenderSettings.fogColor = fogColor.clrStageBG;
    RenderSettings.fogMode = fogMode;
    RenderSettings.fogDensity = fogDensity;
    RenderSettings.fogStartDistance = linearFogStart;
    RenderSettings.fogEndDistance = linearFogEnd;
  }
  /// <summary>
  /// Only the fog flag is reset. Mode, colour, density and distances stay as last set, and
  /// disabling any instance turns fog off.
  /// </summary>
  void OnDisable()
  {
    RenderSettings.fog = false;
  }
}
