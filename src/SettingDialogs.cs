using System.Collections.Generic;
using System.IO;

/// <summary>
/// The game's dialog texts by key, read from a data file of one "key=text" a line.
/// </summary>
public class SettingDialogs
{
    Dictionary<string, string> dialogs = new Dictionary<string, string>();

    public static SettingDialogs Load(string path)
    {
        SettingDialogs settings = new SettingDialogs();
        foreach (string line in File.ReadAllLines(path))
        {
            string[] keyAndText = line.Split('=', 2);
            settings.dialogs[keyAndText[0]] = keyAndText[1];
        }
        return settings;
    }

    public string GetDialog(string key)
    {
        return dialogs[key];
    }
}
