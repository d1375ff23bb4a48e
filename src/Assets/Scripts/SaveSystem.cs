/*
 * Saves the last checkpoint and the upgrade counts as indented JSON in one file under Unity's
 * persistent data folder, and reads them back on load. If no file exists, loading returns
 * checkpoint 1 with three zeroed upgrades. Every method uses the same fixed path, so each save
 * overwrites the previous one.
 */
using System.IO;
using UnityEngine;

public static class SaveSystem
{
    private static string savePath = $"{Application.persistentDataPath}/savefile.json";

    [System.Serializable]
    public class SaveData
    {
        public int lastCheckpoint;
        public int[] upgrades;

        public SaveData(int checkpoint, int[] upgradeStates)
        {
            lastCheckpoint = checkpoint;
            upgrades = upgradeStates;
        }
    }

    public static void SaveGame(int lastCheckpoint, int[] upgrades)
    {
        SaveData data = new SaveData(lastCheckpoint, upgrades);
        string json = JsonUtility.ToJson(data, true);
        File.WriteAllText(savePath, json);
    }

    public static SaveData LoadGame()
    {
        if (File.Exists(savePath))
        {
            string json = File.ReadAllText(savePath);
            // JsonUtility fills only public serializable fields, which is why SaveData keeps both
            // values as public fields.
            return JsonUtility.FromJson<SaveData>(json);
        }
        return new SaveData(1, new int[3]); // Default: Level 1, 3 zero upgrades
    }

    public static bool SaveExists()
    {
        return File.Exists(savePath);
    }

    public static void DeleteSave()
    {
        if (File.Exists(savePath))
        {
            Debug.Log("Deleting Save File From: " + savePath);
            File.Delete(savePath);
        }
    }
}
