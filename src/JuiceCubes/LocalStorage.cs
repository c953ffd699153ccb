/*
 * Stores user data objects as XML files in a folder named after the account id, and loads them
 * back. Outside debug builds the XML is encrypted with StringCipher before writing and decrypted
 * after reading; debug builds keep it as plain text. Loading falls back to the type's default data
 * whenever no usable data comes back. ThreadedUserProfilePicSave writes a byte array to a file
 * path, replacing any file already there.
 */
using System;
using System.IO;

using UnityEngine;

public class LocalStorage : ILocalStorage
{
	private string accountId = null;
	public LocalStorage(string accountId)
	{
		this.accountId = accountId;
	}
	public string AccountId { get { return accountId; } }
	#region ILocalStorage Members
	public T LoadUserData<T>(string filename = "") where T : IUserData, new()
	{
		var data = new T();
		// The path is accountId/name.xml, where name is the filename argument or, when that is
		// empty, the type name. For example, account "a1" and type Settings give
		// "a1/Settings.xml". SaveUserData builds the same path, so a save and a load must pass the
		// same filename.
		var targetUrl = accountId + "/" + (string.IsNullOrEmpty(filename) ? typeof(T).Name :  filename) + ".xml";
		Debug.Log("Target URL " + targetUrl);
		string xmlData = XML.LoadUserXML(targetUrl);
		if (!string.IsNullOrEmpty(xmlData))
		{
			// The decrypt step must match the save: a file written in a debug build is plain XML
			// and is read here without decrypting.
			if (!Debug.isDebugBuild)
			{
				try
				{
					xmlData = StringCipher.Decrypt(xmlData, "STORAGE_KEY_PLACEHOLDER");
					data = XML.DeserializeObject<T>(xmlData);
					if (data == null)
					{
						data = new T();
						data.GenerateDefaultData();
					}
				}
				catch(FormatException)
				{
					// A FormatException from decrypting or deserializing leaves default data in
					// place of the stored values.
					data.GenerateDefaultData();					
				}
			}
			else
			{
				data = XML.DeserializeObject<T>(xmlData);
				if (data == null) 
				{					
					data = new T();
					data.GenerateDefaultData();
				}
			}
		}
		else
		{
			// No file or empty text: start from default data.
			data.GenerateDefaultData();
		}		
		return data;
	}
	
	public bool SaveUserData(object dataObject, string filename = "")
	{
		try
		{			
			var xml = XML.SerializeObject(dataObject);
			if (!Debug.isDebugBuild)
			{
				var encXml = StringCipher.Encrypt(xml, "STORAGE_KEY_PLACEHOLDER");
				XML.CreateUserXML(accountId + "/" + (string.IsNullOrEmpty(filename) ? dataObject.GetType().Name : filename) + ".xml", encXml);
			}
			else
			{
				XML.CreateUserXML(accountId + "/" + (string.IsNullOrEmpty(filename) ? dataObject.GetType().Name : filename) + ".xml", xml);
			}
			return true;
		}
		catch (Exception e)
		{
			Debug.LogError(e.ToString());
			return false;
		}
	}
	#endregion
}


public class ThreadedUserProfilePicSave
{
	private string fullPath;
	private byte[] data;
	
	public ThreadedUserProfilePicSave(string fullPath, byte[] data)
	{
		this.fullPath = fullPath;
		this.data = data;
	}
	
	/// <summary>
	/// objData is not read; the single object parameter gives the method the shape of a thread
	/// start callback.
	/// </summary>
	public void Run(System.Object objData)
	{		
		FileInfo file = new FileInfo(fullPath);
		// A missing file may sit in a missing folder, so the folder is created first. An existing
		// file is deleted so the new bytes replace it entirely.
		if (!file.Exists)
		{
			file.Directory.Create();
		}
		else
		{
			file.Delete();
		}
		
		using (BinaryWriter writer = new BinaryWriter(file.Create()))
		{
			writer.Write(data);
			writer.Close();
		}	
	}
}
