/*
 * Returns the device country code by calling a static method on an Android Java class, which is
 * opened once when the singleton is first read. The current language comes from
 * Language.CurrentLanguage.
 */
using UnityEngine;

public class LocaleManager
{
	#region Member Fields
	private const string LOCALE_CLASS_NAME = "net.obmelor.locale.ObmeLorLocale";
	private const string COUNTRY_CODE_METHOD_NAME = "GetCountryCode";

	private static LocaleManager _instance;

	private AndroidJavaClass _localeClass;
	#endregion



	#region Constructors and Singleton Access
	private LocaleManager()
	{
		_localeClass = new AndroidJavaClass(LOCALE_CLASS_NAME);
	}

	public static LocaleManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new LocaleManager();
			}
			return _instance;
		}
	}
	#endregion



	public string GetCountryCode()
	{
		string code = string.Empty;

		code = _localeClass.CallStatic<string>(COUNTRY_CODE_METHOD_NAME);

		// A null result from the Java call becomes an empty string, so callers never get null.
		if (code == null)
		{
			code = string.Empty;
		}

		return code;
	}

	public string GetLanguage()
	{
		return Language.CurrentLanguage().ToString();
	}
}
