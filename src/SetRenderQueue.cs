/*
 * At start, sets render queues on this renderer's shared materials, so the change reaches every
 * renderer using those materials.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer)), AddComponentMenu("Effects/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour
{
  public int[] queues;
  public int queue = 1;

  protected void Start()
  {

    if (!renderer || !renderer.sharedMaterial || queues == null)
    {
      Debug.Log("??" + renderer);
      return;
    }
    renderer.sharedMaterial.renderQueue = queue;
    Debug.Log(renderer.sharedMaterials.Length.ToString());
    for (int i = 0; i < queues.Length && i < renderer.sharedMaterials.Length; ++i)
    {
      // Example: queues {1, 5} gives 3001 and 3005, and entry 0 replaces the value just set from
      // queue.
      renderer.sharedMaterials[i].renderQueue = queues[i] + 3000;
    }
  }
}
