using UnityEngine;
using System;

/// <summary>
/// NGUI 언어 처리 관련
/// </summary>
[RequireComponent (typeof (UILabel))]
public class NGUILocalization : MonoBehaviour
{
    /// <summary>
    /// The table and font are shared by every label. They are filled once by the intro screen and
    /// stay null until then.
    /// </summary>
    [HideInInspector]
	public static LanguageScriptObject.Key_Language languageDictionary;

	[HideInInspector]
	public static Font font;

	public string key = "";
	UILabel uiLabel;

	void Start ()
	{
		uiLabel = gameObject.GetComponent <UILabel> ();
		// The font is assigned even when the key is empty.
		uiLabel.trueTypeFont = font;
	
		// An empty key leaves the label text as authored in the scene.
		if (!"".Equals(key))
		{
			if ((languageDictionary != null) && languageDictionary.ContainsKey (key))
			{
				uiLabel.text = languageDictionary [key];
			}
			else
			{
				Debug.Log ("==> [" + key + "] key 가 존재 하지 않습니다. (Hierarchy : " + GetParentName (transform));
			}
		}
    }

	/// <summary>
	/// key 값을 이용해서 그에 해당하는 Value 값 리턴
	/// </summary>
	/// <returns>The value.</returns>
	/// <param name="key">Key.</param>
	public static string GetValue (string key)
	{
		if ((languageDictionary != null) && languageDictionary.ContainsKey (key))
		{
			return languageDictionary [key];
		}
		else
		{
			Debug.Log ("==> [" + key + "] key 가 존재 하지 않습니다.");
		}

		// Returns an empty string when the table is not loaded or the key is absent, after logging
		// the key.
		return "";
	}

	/// <summary>
	/// 상속된 부모의 전체 이름 리턴
	/// </summary>
	/// <returns>The parent name.</returns>
	/// <param name="c">The transform.</param>
	string GetParentName (Transform c)
	{
		// The root's own name is left out: root > Panel > Label gives "/Panel/Label".
		if (c.parent == null)
			return "";

		return GetParentName (c.parent) + "/" + c.name;
	}
}
