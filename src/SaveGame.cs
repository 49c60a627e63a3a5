using System;
using System.IO;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// This class will write the games save data to disk.  It is a global singleton so it can be referenced anywhere in code.
/// Save data is located in the m_saveData JSONNode parameter and can be queried / changed anywhere by calling SaveGame.sInstance.m_saveData 
/// on the singleton object.
/// </summary>
public class SaveGame {

    public const string kSaveFolder = "Gunbuds";
    public const string kSaveFile = "savedata.gun";

    public const string kQuestDataKey = "Quests";
    public const string kCurrentQuestKey = "currentQuest";
    public const string kGunbucksKey = "gunbucks";
    public const string kCompletedQuestKey = "completedQuests";
    public const string kNgPlusKey = "ng+";

    public static SaveGame sInstance;

    public JSONNode m_saveData;

    public string m_saveFileName;

    public SaveGame()
    {
        sInstance = this;


        // Find the local o/s save path
        string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        // The save folder sits under the user's Personal folder, which usually maps to Documents
        // on Windows.
        string folder = string.Format("{0}{1}{2}", path, Path.DirectorySeparatorChar, kSaveFolder);

        // Make sure it exists, if not create it
        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
            if (!Directory.Exists(folder))
            {
                Debug.LogError("Unable to create path for save file: " + folder);
                // On failure m_saveData stays null, so later indexing of the save data throws.
                return;
            }
        }

        // Save our game name
        m_saveFileName = string.Format("{0}{1}{2}", folder, Path.DirectorySeparatorChar, kSaveFile);

        if (!File.Exists(m_saveFileName))
        {
            m_saveData = new JSONClass();
            // A new save starts with gunbucks set to "5"; SimpleJSON keeps values as strings.
            m_saveData[kGunbucksKey] = "5";
            DoSave();
        }
        else
        {
            Debug.Log("Loading from file " + m_saveFileName);
            m_saveData = JSONNode.LoadFromFile(m_saveFileName);
        }
    }

    /// <summary>
    /// Calling this funciton saves the games save data to disk
    /// </summary>
    public static void DoSave()
    {
        if (sInstance == null)
        {
            Debug.LogError("Attempted to call DoSave before initializing SaveGame singleton!");
            return;
        }

        // Writes the whole tree on every call; there is no batching.
        sInstance.m_saveData.SaveToFile(sInstance.m_saveFileName);
        Debug.Log("Saving to file " + sInstance.m_saveFileName);
    }
}
