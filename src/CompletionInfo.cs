/*
 * Stores one completion entry's progress (key, id, count, reward state) and answers its display
 * and reward queries, preferring the DataCompletion table row for its id and falling back to
 * values kept on the instance when no row exists. The table dictionary is captured once per
 * instance, and every derived property looks the row up again on each access. updateCompletion
 * decides completion from the id range and the row's COUNT. The hot-time members parse a string
 * array that RefreshHotTime builds from rewardValue, so RefreshHotTime must run before HotTimeRate
 * or HotTimeIcon return anything but their defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class CompletionInfo 
{	
	/// <summary>
	/// Every one of the four keys must be present and parse, or the Hashtable's indexer or the
	/// Parse call throws; the stored count and rewardState are taken as given, not clamped the way
	/// updateCompletion clamps them.
	/// </summary>
	public CompletionInfo(Hashtable data)
	{
		key		= uint.Parse(data["completionKey"].ToString());
        id      = uint.Parse(data["completionID"].ToString());
		count  	= int.Parse(data["count"].ToString());
		rewardState   = int.Parse (data["rewardState"].ToString ());
	}

	/// <summary>
	/// Goes through updateCompletion, so the passed count is normalised at once; for an id below
	/// 1100000 count becomes 1 whatever _count was.
	/// </summary>
	public CompletionInfo(uint _id, int _count = 0)
	{
		key		= 0;
		id		= _id;
		updateCompletion (key, _count);
	}
	
	/// <summary>
	/// This is the only constructor that sets _type and _category, so RefreshHotTime and the
	/// fallbacks in type and category depend on it; the other constructors leave both at their enum
	/// defaults.
	/// </summary>
	public CompletionInfo(uint _id, ECompletionType _type)
	{
		key	= 0;
		id		= _id;
		count	= 0;
		rewardState = 0;
		this._type	= _type;
		_category = ECompletionCategory.Event;
	}
	
	private ECompletionCategory _category;
	private ECompletionType _type;
    public uint key { get; set; }
    public uint id { get; set; }
    public int count { get; set; }
	public int rewardState { get; set; }
	/// <summary>
	/// Field initializers run before constructor bodies, so dic is already filled when the second
	/// constructor calls updateCompletion.
	/// </summary>
	private Dictionary<uint, DataCompletion> dic = DataCompletion.GetDicDataCompletion ();
	public HashSet<uint> _targetIDs = new HashSet<uint>();
	/// <summary>
	/// Replaces the whole set: "3,x,5,3" yields {3,5}, because unparsable entries are skipped and
	/// the duplicate collapses; an empty string leaves the set empty.
	/// </summary>
	public string parsingTargetIDs {
		set{
			_targetIDs.Clear();
			var arr = value.Split(new string[]{","}, StringSplitOptions.None);
			for(int i = 0, n = arr.Length; i < n; ++i) {
				uint _v = 0;
				if (uint.TryParse (arr[i], out _v)) {
					_targetIDs.Add(_v);
				}
			}
		}
	}
	/// <summary>
	/// Returns whichever element the HashSet enumerates first, or 0 when the set is empty.
	/// </summary>
	public uint targetID{ get {
			var e = _targetIDs.GetEnumerator();
			if(e.MoveNext()) return e.Current;
			return 0u;
		} }
	public bool isExsitTargetID(uint id)
	{
		return _targetIDs.Contains (id);
	}
	/// <summary>
	/// Half-open range: 1100000 counts as tutorial, 1110000 does not.
	/// </summary>
	public static bool IsTutorial(uint _id)
	{
		return (1100000 <= _id) && (_id < 1110000);
	}
	
	public DataCompletion dataCompletion
	{
		get { 
			DataCompletion _data = null;
			if (dic.TryGetValue(id, out _data))
				return _data;
			return null;
		}
	}
    /// <summary>
    /// A table row overrides _category; the field is consulted only when no row exists for id. type
    /// below follows the same rule with _type.
    /// </summary>
    public int category
    {

        get
        {
            if (dataCompletion != null)
                return (int)dataCompletion.GetCATEGORY();
			return (int)_category;
        }
    }
	public int termType
	{
		get
		{
			if (dataCompletion != null)
				return (int)dataCompletion.GetTERM_TYPE();
			return 0;
		}
	}
    public int type
    {

        get
        {
            if (dataCompletion != null)
                return (int)dataCompletion.GetTYPE();
			return (int)_type;
        }
    }
	EGoodsType _rewardType;
	public EGoodsType rewardType {
		get {
			if (dataCompletion != null)
				return (EGoodsType)(int)dataCompletion.GetREWARD_TYPE();
			return _rewardType;
		}
		set{
			_rewardType = value;
		}
	}
	string _rewarValue = string.Empty;
	public string rewardValue {
		get {
			if (dataCompletion != null){
				int _v = 0;
				// Round-tripping through int normalises numeric text, so "007" comes back as "7";
				// anything that is not an int, such as "5,200", is returned unchanged.
				if(int.TryParse(dataCompletion.GetREWARD_VALUE(), out _v)){
					return _v.ToString();
				}
				return dataCompletion.GetREWARD_VALUE();
			}
			return _rewarValue;
		}
		set{
			_rewarValue = value;
		}
	}
	public int rewardUserExp {
		get { 
			if (dataCompletion != null)
				return dataCompletion.GetUSER_EXP();
			return 0;
		}
	}
	string _title = string.Empty;
    public string title {

        get
        {
            if (dataCompletion != null)
                return dataCompletion.GetNAME();
			return _title;
        }
        set{
			_title = value;
		}
    }

	public DateTime endDateTime {
		get; set;
	}
	/// <summary>
	/// True only while server time is strictly before endDateTime; at the exact end instant it is
	/// already false.
	/// </summary>
	public bool isValidHotTime {
		get { return DateTime.Compare(TimeHelper.GetServerCurrentTime(), endDateTime) < 0; }
	}
	public string[] _HotTimeValue { get; private set; }
	/// <summary>
	/// Reads the second comma field of the first entry: for "5,200" the rate is 200; a missing or
	/// non-integer field gives 0.
	/// </summary>
	public int HotTimeRate {
		get {						
			if (_HotTimeValue != null && 0 < _HotTimeValue.Length) {
				var _rslt = _HotTimeValue[0].Split(new char[]{ ','});
				int _value = 0;
				if(1 < _rslt.Length && int.TryParse(_rslt[1], out _value)) return _value;
			}
			return 0;
		}
	}
	/// <summary>
	/// Treats the first comma field of the first entry as an actor ID and returns that actor's icon
	/// name, or an empty string when it does not parse or has no actor row.
	/// </summary>
	public string HotTimeIcon {
		get { 
			if (_HotTimeValue != null && 0 < _HotTimeValue.Length) {
				var _rslt = _HotTimeValue[0].Split(new char[]{ ','});
				uint _value = 0;
				if(0 < _rslt.Length && uint.TryParse(_rslt[0], out _value)) {
					DataActor _charData = DataActor.GetByID(_value);
					if( _charData != null ) return _charData.GetICON_NAME();
				}
			}
			return string.Empty;
		}
	}
	
	/// <summary>
	/// BuffBonusCharacterGacha leaves _HotTimeValue untouched; the ratio-up type splits rewardValue
	/// into ';' entries, and any other type becomes a single "type,rewardValue" entry.
	/// </summary>
	public void RefreshHotTime() {
		if(_type != ECompletionType.BuffBonusCharacterGacha) {
			if(_type == ECompletionType.BuffCharacterGachaRatioUp) {
				_HotTimeValue = rewardValue.Split(new char[]{ ';'});
			} else {
				_HotTimeValue = new string[] { string.Format("{0},{1}", _type.ToString(), rewardValue ) };
			}
		}
	}
    /// <summary>
    /// rewardState is reset to 0 first, then set to 1 only when the entry counts as done. Ids below
    /// 1100000 are always done with count 1. Otherwise, with a row whose COUNT is 10, a count of 12
    /// is clamped to 10 and rewardState becomes 1, while 7 stays 7 with rewardState 0; without a
    /// row, count is kept and rewardState stays 0.
    /// </summary>
    public void updateCompletion(uint _key, int _count)
    {
        key = _key;
		count = _count;
        rewardState = 0;
		if (id < 1100000) {			
            count = 1;
            rewardState = 1;
		}
		else if (dataCompletion != null) {
			if (count >= dataCompletion.GetCOUNT ()) {
				count = dataCompletion.GetCOUNT ();
				rewardState = 1;
			} 
		} 
	}
}
