/*
 * Loads the scene whose build index is sceneToStart, 1 by default, when StartButtonClicked is
 * called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tiger.Jam.Scripts.Menu
{
    public class StartOptions : MonoBehaviour
    {
        public int sceneToStart = 1;

        public void StartButtonClicked()
        {
            SceneManager.LoadScene(sceneToStart);
        }
    }
}
