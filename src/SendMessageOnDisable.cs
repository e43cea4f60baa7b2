/*
 * When disabled, sends the named message to the target with this component as argument; with no
 * target, nothing is sent.
 */
using UnityEngine;

public class SendMessageOnDisable : MonoBehaviour
{
  public GameObject target = null;
  public string functionName = string.Empty;
  void Start()
  {

  }

  void Update()
  {

  }
  void OnDisable()
  {
    if (target != null)
    {
      target.SendMessage(functionName, this);
    }
  }
}
