/*
 * Loads the UI localization CSV from Resources on Awake and sets Korean as the language; the
 * instance is found lazily in the scene.
 */
using UnityEngine;

public class LocalizationManager : MonoBehaviour
{
	private static LocalizationManager instance;

	public static LocalizationManager Instance
	{
		get
		{
			if ((bool)instance)
			{
				return instance;
			}
			instance = Object.FindObjectOfType<LocalizationManager>();
			if ((bool)instance)
			{
				return instance;
			}
			Debug.Log("LocalizationManager 찾을 수 없음");
			return instance;
		}
	}

	private void Awake()
	{
		Localization.LoadCSV(Resources.Load<TextAsset>("Localization/LocalizationData_UI"), false);
		SetLanguage("Korean");
	}

	public void SetLanguage(string _language)
	{
		Localization.language = _language;
	}
}
