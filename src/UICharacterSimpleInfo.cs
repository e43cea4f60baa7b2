/*
 * Fills a character summary from its ID, covering portrait, DataActor description and stats, and
 * skips each part that is not assigned.
 */
using UnityEngine;

public class UICharacterSimpleInfo : MonoBehaviour
{
	public UICharacterFrameMid frame;
	public UILabel labelDesc;
	public UIStatInfo stat;

	void Start () {
		
	}
	
	void Update () {
		
	}

	public void Setup( uint charID )
	{
		DataActor actor = DataActor.GetByID( charID );

		if( frame != null )
		{
			frame.SetCharacterID( ( int )charID );
		}

		if( labelDesc != null )
		{
			labelDesc.text = actor.GetDESC();
		}

		if( stat != null )
		{
			stat.Setup( charID );
		}
	}
}
