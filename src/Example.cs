/*
 * Switches the localization language to English when it is Russian, and to Russian from any other
 * language.
 */
using UnityEngine;
using UnityEngine.UI;
using Dordevel;

public class Example : MonoBehaviour
{
	public void ToggleLanguage()
	{
		if( Localizator.GetLanguage() == SystemLanguage.Russian )
		{
			Localizator.LocalizatorSetEnglish();
		} 
		else
		{
			Localizator.LocalizatorSetRussian();
		}
	}
}
