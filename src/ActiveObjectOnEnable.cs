/*
 * When enabled, each activeMessages entry starts a coroutine that waits its delay, then sets its
 * target's active state; when disabled, each messages entry is applied at once with no delay.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Renvanix/ActiveObjectOnEnable")]
public class ActiveObjectOnEnable : MonoBehaviour{
	
	public bool ignoreTimeScale = false;
	
	[SerializeField]
	public ActiveMessage[] messages;
	
	[SerializeField]
	public ActiveMessage[] activeMessages;

	void Start () {
	}
	
	void Update () {
	}
	
	private void SetDeactiveMessage(){
		foreach(ActiveMessage message in messages){
			if(message.target != null)
				message.target.gameObject.SetActive(message.active);
		}
	}
	
	public IEnumerator SetActiveMessage(ActiveMessage message){
		if(!ignoreTimeScale){
			// WaitForSeconds follows Time.timeScale, so a zero delay still yields one frame.
			yield return new WaitForSeconds(message.delay);
		}else{
			yield return TimeHelper.WaitForRealSeconds(message.delay);
		}
		
		// Checked after the wait, so a target missing by then is skipped.
		if(message.target != null)
			message.target.gameObject.SetActive(message.active);		
	}

	void OnEnable(){
		foreach(ActiveMessage message in activeMessages){
			StartCoroutine(SetActiveMessage(message));
		}			
	}

	void OnDisable(){
		SetDeactiveMessage();
	}
	
	[System.Serializable]
	public class ActiveMessage{
		public Transform target;
		public bool active = false;
		public float delay = 0f;
	}

	
}
