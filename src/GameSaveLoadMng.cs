/*
 * Stores and loads save files under a UserSaveData folder resolved by AppInfo, as text,
 * JSON-mapped objects or raw bytes. Text saves are first written to a parallel temp path and then
 * moved into place. The generic loader prefers a leftover temp file over the saved one.
 */
using UnityEngine;
using System.IO;
using LitJson;

public class GameSaveLoadMng	{

	public static string getSavePath(string fileName)
	{
		string path = AppInfo.Get().GetPath("UserSaveData/" + fileName);
		MyDebug.Log("Seve Path : " + path);
		return path;
	}

	public static string getTempPath(string fileName)
	{
		string tmpPath = AppInfo.Get().GetPath("UserSaveData/temp/" + fileName);
		MyDebug.Log("temp path = " + tmpPath);
		return tmpPath;
	}

	public static void saveStringToFile(string text, string fileName)
	{
		string tempPath = getTempPath(fileName);
		string tDir = Path.GetDirectoryName(tempPath);
		if(!Directory.Exists(tDir))
		{
			Directory.CreateDirectory(tDir);
		}
		File.WriteAllText(tempPath, text);

		fileName = getSavePath(fileName);
		tDir = Path.GetDirectoryName(fileName);
		if(!Directory.Exists(tDir))
		{
			Directory.CreateDirectory(tDir);
		}
		
		// File.Move throws when the destination exists, so the old save is removed first.
		if(File.Exists(fileName))
		{	
			File.Delete(fileName);
		}
		File.Move(tempPath, fileName);
		File.Delete(tempPath);
	}

	public static T loadStringFromFile<T>(string fileName, bool encrypt = false) where T : class
	{
		string tempPath = getTempPath(fileName);
		string savePath = getSavePath(fileName);
		// A temp file left by an interrupted save is tried first. If it parses, it replaces the
		// saved file. The finally block deletes it either way, and on a parse failure loading
		// falls back to the saved file.
		if(File.Exists(tempPath))
		{
            string result = File.ReadAllText(tempPath);
			try
			{
				T d = Utility.JsonToObject<T>(JsonMapper.ToObject(encrypt ? GameEncrypt.decrypt(result) : result));
				File.Copy(tempPath, savePath, true);
				return d;
				
			}
			catch(System.Exception e)
			{
				Debug.Log(e.Message);
			}
			finally
			{
				File.Delete(tempPath);
			}
		}
		
		if(File.Exists(savePath))
		{	
            string result = File.ReadAllText(savePath);
			try
			{
				return Utility.JsonToObject<T>(JsonMapper.ToObject(encrypt ? GameEncrypt.decrypt(result) : result));
			}
			catch(System.Exception e)
			{
				Debug.LogWarning(e.Message);
				return null;
			}
		}
		// With the class constraint this is null, the same value returned when the saved file
		// fails to parse.
		return default(T);
	}

	public static string loadStringFromFile(string fileName)
	{
		fileName = getSavePath(fileName);
		if(File.Exists(fileName))
		{
			return File.ReadAllText(fileName);
		}
		return null;
	}

	public static void saveBytesToFile(byte[] text, string fileName)
	{
		fileName = getSavePath(fileName);		
		
		Directory.CreateDirectory(Path.GetDirectoryName(fileName));
		File.WriteAllBytes(fileName, text);
	}

	public static byte[] loadBytesFromFile(string fileName)
	{
		fileName = getSavePath(fileName);
		if(File.Exists(fileName))
		{
			return File.ReadAllBytes(fileName);
		}
		return null;
	}
}
