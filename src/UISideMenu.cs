using UnityEngine;

public class UISideMenu : MonoBehaviour
{
    private enum Type
    {
        Event,
        CollectionBook,
        Raid
    }

    public UIButtonActivate[] btnActives = new UIButtonActivate[0];
        

    // Use this for initialization
    void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	    
	}
}
