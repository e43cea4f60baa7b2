/*
 * Checks a label's text against its bitmap font on enable, and when no character of the text has a
 * glyph in that font, rewrites the text as letters derived from the character codes.
 */
using UnityEngine;

public class UINotMatchingLabel : MonoBehaviour {


	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}
	
	/// <summary>
	/// Returns false as soon as any character has a glyph, so only text made entirely of
	/// unsupported characters counts.
	/// </summary>
	bool isNotMatchingText(BMFont bmFont ,string text)
	{
		for(int i=0 ; i < text.Length ; i ++)
		{
			char arg0 = text[i];
			BMGlyph bmGlyph = bmFont.GetGlyph((int)arg0);
			if(bmGlyph != null)
			{
				return false;
			}
		}

		return true;
	}


	string changeMatchingText(string text)
	{
		System.Text.StringBuilder sbbb=new System.Text.StringBuilder();
		for(int i=0 ; i < text.Length ; i ++)
		{

			char ccc = text[i];
			// Each character becomes 'A' plus its code modulo 57. For example, 'a' (97) gives 40,
			// which is 'i'. Inserting at i appends, so the order is kept.
			sbbb.Insert(i, (char)('A' + ((int)ccc) % 57));
		}

		return sbbb.ToString();
	}


	void OnEnable()
	{
		CheckNotMatchingText();
	}
	public void CheckNotMatchingText()
	{
		UILabel lb = this.GetComponent<UILabel>();

		if(lb == null)
			return;

		if( lb.text.Length <= 0)
			return;



		if(isNotMatchingText( lb.font.bmFont  ,lb.text) )
		{
			string ss = changeMatchingText(lb.text);

			lb.text = ss;
		}

	}


}
