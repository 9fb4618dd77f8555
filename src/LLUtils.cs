using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene loading by build index (0 init, 1 main menu, 2 dungeon) and list helpers.
/// </summary>
public static class LLUtils
{
    public static void LoadScene(int index)
    {
        SceneManager.LoadScene(index);
    }

    public static void ReloadCurrentScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public static void LoadOnlyInitScene()
    {
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Shuffles the list in place into a random order.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Shared.Next(i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }
}
