/*
 * Writes a number to the label and resizes the optional background sprite to the printed text
 * size, scaled by the label's transform plus that scale again as padding; the two-string Setup
 * fills both labels and refreshes their fonts.
 */
using UnityEngine;

public class PrintNumber : MonoBehaviour 
{
	public UISprite background;
	public UILabel label;
	public UILabel label2;
	
	public void Setup(int number)
	{
		label.text = number.ToString();
	
		Vector3 attrSize = label.font.CalculatePrintedSize(label.text, label.supportEncoding, label.symbolStyle);
		Vector3 size = new Vector3(attrSize.x * label.cachedTransform.localScale.x, attrSize.y * label.cachedTransform.localScale.y, 1.0f);
	    size.x += label.gameObject.transform.localScale.x;
    	size.y += label.gameObject.transform.localScale.y;
	
   		if (background != null)
   			background.cachedTransform.localScale = size;
	}
	 
	public void Setup(string label2text, string label1text)
	{
		label.text = label1text;
		label2.text = label2text;
		label.RefreshFont();
		label2.RefreshFont();
	}
}
