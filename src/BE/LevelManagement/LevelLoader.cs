/*
 * Loads scenes by name; restarting reloads the active scene, which resets everything in it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BE.LevelManagement
{
    public static class LevelLoader
    {
        public static void LoadLevel(string levelName)
        {
            SceneManager.LoadScene(levelName);
        }

        public static void RestartLevel()
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }
}
