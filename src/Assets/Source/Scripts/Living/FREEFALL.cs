/*
 * A static debug switch, a host check and logging calls. The host check returns false, and the
 * one-argument log passes "1" as the value.
 */
using UnityEngine;
using System.Security.Cryptography;

public static class FREEFALL
{
	public static bool DEBUG = false;

	public static bool IsServerHost
	{
		get
		{
			return false;
		}
	}

	public static void Log(string action)
	{
		Log (action, "1");	
	}

	public static void Log (string action, string value)
	{
		
	}
}
