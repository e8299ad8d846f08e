using UnityEngine;
using AssetLib.DesignData;
using System;

public class ThemeRepository : DataDefinition
{
	public Theme[] themes;
	
	public Theme GetThemeByName(string themeName)
	{
		foreach (var theme in themes) {
			// Case-insensitive match; returns null when no theme matches.
			if (theme.themeName.ToLower() == themeName.ToLower())
				return theme;
		}
		
		return null;
	}
	
	public string CheckNewThemeAvailable()
	{
		var yearValue = DateTime.Today.Year;
				
		// if we're not including seasonal themes, don't even bother checking
		if (!Singleton<SettingsRepo>.Instance.SeasonalThemes)
			return string.Empty;
		
		// handle various logic requirements for whether a new theme should be available or not
		foreach (var theme in themes) {
			// The stored value is the last year announced, so each seasonal theme qualifies once
			// per year. The first match wins.
			if (theme.IsSeasonal && theme.IsAvailable
					&& PlayerPrefs.GetInt("theme-announced-" + theme.themeName.ToLower(), 0) < yearValue)
				return theme.themeName.ToLower();
		}
		
		return string.Empty;
	}
}
