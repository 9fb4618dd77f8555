/*
 * Stores and reads per-profile save files under the persistent data path, one file per key in
 * saves/<profilID>/<key>.txt. Save writes BinaryFormatter output, while Load decodes the same
 * bytes with the NRBF decoder and only accepts a primitive-type record. CheckExist and DeleteSave
 * act on the whole profile folder.
 */
using System;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Formats.Nrbf;


public class SaveData
{
    public static int currentLoadedSave;
	public static void Save<T>(T objectToSave, string key, int profilID)
    {
        // Save to File
        SaveToFile(objectToSave, key, profilID);
    }

	public static void Save(UnityEngine.Object objectToSave, string key, int profilID)
    {
        // Save to File
        SaveToFile(objectToSave, key, profilID);
    }

    static void SaveToFile<T>(T objectToSave, string fileName, int profilID)
    {
        // Create profil
        string destination = Application.persistentDataPath + "/saves/" + profilID + "/";
        // CreateDirectory does nothing when the folder already exists, so repeated saves reuse it.
        System.IO.Directory.CreateDirectory(destination);

        BinaryFormatter bFormatter = new BinaryFormatter();
        MemoryStream file = new MemoryStream();
        try
        {
            bFormatter.Serialize(file, objectToSave);
            // Bytes reach disk only after serialization succeeds, so a caught failure leaves any
            // earlier file unchanged.
            File.WriteAllBytes(destination + fileName + ".txt", file.ToArray());
        }
        catch (SerializationException e)
        {
            Debug.Log("Save failed. Error: " + e.Message);
        }
        finally
        {
            file.Close();
        }
        
    }

    public static T Load<T>(string key, int profilID)
    {
        string destination = Application.persistentDataPath + "/saves/" + profilID + "/";

		// Opening happens before the try, so a missing file throws straight to the caller.
		FileStream file = new FileStream(destination + key + ".txt", FileMode.Open);

		// When a SerializationException is caught, the default of T is returned, e.g. 0 or null.
		T t = default(T);
		try
        {
            t = ((PrimitiveTypeRecord<T>)NrbfDecoder.Decode(file)).Value;
        }
        catch (SerializationException e)
        {
            Debug.Log("Load failed. Error: " + e.Message);
        }
        finally
        {
            file.Close();
        }

        return t;
    }

	public static bool CheckExist(int profilID)
    {
		string destination = Application.persistentDataPath + "/saves/" + profilID + "/";
		return Directory.Exists(destination);
    }

	public static void DeleteSave(int profilID)
    {
		string destination = Application.persistentDataPath + "/saves/" + profilID + "/";
		// Recursive delete removes every key file of the profile, and a missing folder throws
		// DirectoryNotFoundException.
		Directory.Delete(destination, true);
    }
}
