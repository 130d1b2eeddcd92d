/*
 * Holds descriptive strings for one language, all set to empty strings rather than null.
 */
using System;

[Serializable]
public class LocalizationInfo {
	public string fileName;
	public string languageCode;
	public string version;
	public string name;
	public string changeLanguageQuestion;
	
	public LocalizationInfo(){
		fileName = string.Empty;
		languageCode = string.Empty;
		version = string.Empty;
		name = string.Empty;
		changeLanguageQuestion = string.Empty;
	}
}
