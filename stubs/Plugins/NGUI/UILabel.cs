// Stand-in for NGUI's UILabel, UIFont, BMFont and BMGlyph (the UI kit is not available here).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// A text widget: keeps its text and colour and measures the printed size with its font
/// (one unit per character without one), wrapping at lineWidth.
/// </summary>
public class UILabel : UIWidget
{
	public UIFont font;
	public int lineWidth = 0;
	public bool supportEncoding = true;
	public UIFont.SymbolStyle symbolStyle = UIFont.SymbolStyle.None;
	public string localKey = "";

	[SerializeField] string mText = "";
	bool mChanged = true;
	Vector2 mSize = Vector2.zero;
	float mMaxWidth = 0f;
	BMFont mFont;
	bool mEncoding = true;

	public string text
	{
		get { return mText; }
		set
		{
			string v = value ?? "";
			if (v == mText) return;
			mText = v;
			mChanged = true;
		}
	}

	public override Vector2 relativeSize
	{
		get
		{
			float maxWidth = 0f;
			float scaleX = cachedTransform.localScale.x;
			if (lineWidth > 0 && scaleX > 0f) maxWidth = lineWidth / scaleX;
			BMFont bm = font != null ? font.bmFont : null;
			if (mChanged || maxWidth != mMaxWidth || bm != mFont || supportEncoding != mEncoding)
			{
				mChanged = false;
				mMaxWidth = maxWidth;
				mFont = bm;
				mEncoding = supportEncoding;
				mSize = UIFont.Measure(bm, mText, supportEncoding, maxWidth);
			}
			return mSize;
		}
	}

	/// <summary>
	/// Width of the printed text in pixels.
	/// </summary>
	public float GetLabelWidth()
	{
		return relativeSize.x * cachedTransform.localScale.x;
	}

	/// <summary>
	/// Applies the font again: the text is measured anew on the next read.
	/// </summary>
	public void RefreshFont()
	{
		mChanged = true;
	}
}

/// <summary>
/// A bitmap font: its glyph table and the text measure.
/// </summary>
public class UIFont : MonoBehaviour
{
	public enum SymbolStyle
	{
		None,
		Uncolored,
		Colored,
	}

	public BMFont bmFont = new BMFont();

	/// <summary>
	/// Printed size in units of the font size; symbolStyle only changes how emoticons are
	/// tinted, not their size.
	/// </summary>
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		return Measure(bmFont, text, encoding, 0f);
	}

	/// <summary>
	/// Width of the longest line and the number of lines. A glyph advances by its advance over
	/// the font's char size; a character the font lacks (or any, with no font) by one unit.
	/// Lines longer than maxWidth (when above 0) wrap.
	/// </summary>
	public static Vector2 Measure(BMFont font, string text, bool encoding, float maxWidth)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		if (encoding) text = StripEncoding(text);

		float width = 0f;
		float lines = 0f;
		foreach (string line in text.Split('\n'))
		{
			float w = 0f;
			for (int i = 0; i < line.Length; ++i)
			{
				BMGlyph g = font != null ? font.GetGlyph(line[i]) : null;
				w += g != null && font.charSize > 0 ? (float)g.advance / font.charSize : 1f;
			}
			if (maxWidth > 0f && w > maxWidth)
			{
				lines += Mathf.Ceil(w / maxWidth);
				w = maxWidth;
			}
			else lines += 1f;
			if (w > width) width = w;
		}
		return new Vector2(width, lines);
	}

	/// <summary>
	/// Drops colour codes: [rrggbb] and [-].
	/// </summary>
	static string StripEncoding(string text)
	{
		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; ++i)
		{
			if (text[i] == '[')
			{
				if (i + 2 < text.Length && text[i + 1] == '-' && text[i + 2] == ']')
				{
					i += 2;
					continue;
				}
				if (i + 7 < text.Length && text[i + 7] == ']' && IsHex(text, i + 1, 6))
				{
					i += 7;
					continue;
				}
			}
			sb.Append(text[i]);
		}
		return sb.ToString();
	}

	static bool IsHex(string s, int start, int count)
	{
		for (int i = start; i < start + count; ++i)
		{
			if (!System.Uri.IsHexDigit(s[i])) return false;
		}
		return true;
	}
}

/// <summary>
/// The glyph table of a bitmap font.
/// </summary>
[System.Serializable]
public class BMFont
{
	public int charSize = 0;
	public List<BMGlyph> glyphs = new List<BMGlyph>();

	/// <summary>
	/// The glyph for a character code, or null when the font lacks it.
	/// </summary>
	public BMGlyph GetGlyph(int index)
	{
		for (int i = 0, imax = glyphs.Count; i < imax; ++i)
		{
			if (glyphs[i] != null && glyphs[i].index == index) return glyphs[i];
		}
		return null;
	}
}

[System.Serializable]
public class BMGlyph
{
	public int index;
	public int advance;
}
