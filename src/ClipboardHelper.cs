/*
 * Gets and sets the system copy buffer through reflection on GUIUtility's non-public static
 * systemCopyBuffer property, looking the PropertyInfo up once and caching it for both accessors.
 */
using System;
using System.Reflection;
using UnityEngine;

public class ClipboardHelper
{
	static PropertyInfo m_systemCopyBufferProperty = null;
	
	private static PropertyInfo GetSystemCopyBufferProperty()
	{
		if (m_systemCopyBufferProperty == null) {
			Type t = typeof(GUIUtility);
			m_systemCopyBufferProperty = t.GetProperty("systemCopyBuffer",BindingFlags.Static | BindingFlags.NonPublic);
			// On failure the cache stays null, so every later access repeats the lookup and throws
			// again.
			if (m_systemCopyBufferProperty == null)
				throw new Exception("Can't access internal member 'GUIUtility.systemCopyBuffer' it may have been removed / renamed");
		}
		return m_systemCopyBufferProperty;
	}
	
	public static string clipBoard
	{
		get {
			PropertyInfo p = GetSystemCopyBufferProperty();
			return (string)p.GetValue(null, null);
		}
		set {
			PropertyInfo p = GetSystemCopyBufferProperty();
			p.SetValue(null, value, null);
		}
	}
}
