/*
 * Stores and fetches string settings as named values under one fixed key in the current user's
 * registry hive, reporting any failure in an error message box instead of throwing.
 */
using System;
using Microsoft.Win32;//for file storage i/o
using System.Windows;

namespace FourteenOneEngine {

    public static class RegistryUtil 
    {
	public static void SaveInRegistry(string valueName, String value) {
	    try {
		Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\Fourteen One Scoreboard", valueName, value);
	    } catch (Exception ex) {
		MessageBox.Show (String.Format("Failed to save '{0}' in registry. Exception: {1}", valueName, ex.Message), 
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
	    }
	}

	public static string ReadFromRegistry(String key, String defaultValue) {
	    try {
		// GetValue yields defaultValue when the name is missing and null when the key is absent.
		// The as-cast also turns a non-string value into null.
		return Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\Fourteen One Scoreboard", key, defaultValue) as string;
	    } catch (Exception ex) {
		MessageBox.Show (String.Format("Failed to retreive '{0}' in registry. Exception: {1}", key, ex.Message), 
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
		return null;
	    }
	}
    }
}
