using System;
using System.IO;
using DrasaZoSystem;
using UnityEngine;

/// <summary>
/// Base of the scene's game manager: the shared awake and start work of a game scene.
/// </summary>
public abstract class IGameManager : MonoBehaviour
{
    public SettingDialogs settingDialogs;

    public abstract void GetSettingGameValues();

    /// <summary>
    /// Without system init, only the init scene is loaded and false is returned.
    /// </summary>
    public bool DOAwake()
    {
        if (!LLSystem.isInit)
        {
            LLUtils.LoadOnlyInitScene();
            return false;
        }

        return true;
    }

    public void DOStart()
    {
        if (!LLSystem.isInit)
            return;

        GetSettingGameValues();
        settingDialogs = SettingDialogs.Load(Path.Combine(AppContext.BaseDirectory, "Dialogs.txt"));
        SaveData.Save(DateTime.Now.ToString("yyyy-MM-dd HH:mm"), "lastLaunch", SaveData.currentLoadedSave);
    }
}
