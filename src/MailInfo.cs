/*
 * Builds one mail entry from a server Hashtable, parsing numbers and the send time from each
 * field's ToString text. Sender key 0 gets a localized, color-tagged nickname, and material goods
 * split their value into an id and a count. The static notConfirmCount is shared by all mails. The
 * constructor writes _confirm directly, so building a mail never changes that counter.
 */
using System;

public class MailInfo
{
	/*************************************************************************************/
	// property
	/*************************************************************************************/
	
	public uint key { get; private set; }
	public uint sendUserKey { get; private set; }
	public string sendUserNick { get; private set; }
	public string title { get; private set; }
	public string message { get; private set; }
	public DateTime receiveDate { get; private set; }
	public int mainType { get; private set; }
	public int subType { get; private set; }
	public int value { get; private set; }
	public int validDays { get; private set; }
	public int count { get; private set; }
	private EMailConfirmType _confirm;
	public EMailConfirmType confirm 
	{ 
		get { return _confirm; } 
		// The counter drops only when the value changes to one above zero. For example, 0 to 1
		// decrements, 1 to 1 does not, and 1 to 2 decrements again; resetting to 0 leaves it as
		// is.
		set 
		{
			// 확인했을때 - 카운트 감소.
			if( value != this._confirm && value > 0 ) MailInfo.notConfirmCount--;
			this._confirm = value;
		}
	}

	// static
	public static int notConfirmCount = 0;

	/*************************************************************************************/
	// constructor
	/*************************************************************************************/

	public MailInfo( System.Collections.Hashtable data )
	{
		this.key = uint.Parse( data[ "mailKey" ].ToString() );
		this.sendUserKey = uint.Parse( data[ "sendUserKey" ].ToString() );

		// With sender key 0, the nickname field is used as a localization key, and the result is
		// wrapped in color markup.
		if( this.sendUserKey == 0 )
		{
			this.sendUserNick = "[ff0000]" + DatabaseHelper.OnLocalization( Localization.instance.Get( data[ "sendNickName" ].ToString() ) ) + "[-]";
		}
		else
		{
			this.sendUserNick = data[ "sendNickName" ].ToString();
		}

		this.mainType = int.Parse( data[ "mainType" ].ToString() );
		this.subType = int.Parse( data[ "subType" ].ToString() );
		this.title = data[ "mailTitle" ].ToString();
		// 추천 이벤트 전달 우편. 
		if( this.mainType == (int)EMailType.Recommendation ) this.message = string.Format( DatabaseHelper.OnLocalization( Localization.instance.Get( "RECOMMENDATION_EVENT_MESSAGE" ) ), data[ "message" ].ToString() );
		// 추천 이벤트 수령 보상 우편.
		else if( this.mainType == (int)EMailType.GetRecommendation ) this.message = string.Format( DatabaseHelper.OnLocalization( Localization.instance.Get( "GET_RECOMMENDATION_EVENT_MESSAGE" ) ), data[ "message" ].ToString() );
		else this.message = data[ "message" ].ToString();
		this.receiveDate = DateTime.Parse( data[ "sendDateTime" ].ToString() );
		// The value here is a comma pair, so "1001,5" gives value 1001 and count 5. Other goods
		// leave count at 0.
		if( this.subType == (int)EGoodsType.Material )
		{
			string[] graveCard = ( (string)data[ "value" ] ).Split( new char[]{','} );
			this.value = int.Parse( graveCard[0] );
			this.count = int.Parse( graveCard[1] );
		}
		else
		{
			this.value = int.Parse( data[ "value" ].ToString() );
		}
		this.validDays = int.Parse( data[ "validDays" ].ToString() );
		this._confirm = (EMailConfirmType)int.Parse( data[ "confirm" ].ToString() );
	}
}
