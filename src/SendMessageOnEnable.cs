/*
 * When enabled, sends the named message with this component as argument, either to the target or
 * to this GameObject if no target is set.
 */
using UnityEngine;

public class SendMessageOnEnable : MonoBehaviour
{
  public GameObject target = null;
  public string functionName = string.Empty;
  public bool disableAtFinish = false;
  void Start()
  {

  }

  void Update()
  {

  }
  void OnEnable()
  {
    if (target != null)
    {
      target.SendMessage(functionName, this);
    }
    else
    {
      gameObject.SendMessage(functionName, this);
    }
    if(disableAtFinish)
    {
      // Deactivating here means the message fires once on each activation.
      this.gameObject.SetActive(false);
    }
  }
}
