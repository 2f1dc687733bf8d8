/*
 * Keeps one live instance that binds input actions for reloading the current scene and loading
 * scenes by build index. Awake resets LeanTween and Start wires the actions, each only when
 * exactly one SceneControls exists; otherwise the object destroys itself. Loads go through a
 * StartOptions menu when one was found, by setting sceneToStart and calling StartButtonClicked,
 * and through SceneManager otherwise. The menu reference is static, so all instances share it, and
 * it is refreshed on each Awake.
 */
using Tiger.Jam.Scripts.Menu;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace Scene_Controls
{
    public class SceneControls : MonoBehaviour
    {
        private Settings.Controls _controls;
        private static StartOptions _menu;
        void Awake()
        {
            _menu = FindObjectOfType<StartOptions>();
            if (FindObjectsOfType<SceneControls>().Length == 1)
            {
                LeanTween.reset();
            }
        }
        
        void Start()
        {
            if (FindObjectsOfType<SceneControls>().Length == 1)
            {
                _controls = new Settings.Controls();
                _controls.Enable();
            
                _controls.UI.Reset.performed += _ => OnReset();
                _controls.UI.LoadScene1.performed += _ => OnLoadScene(1);
                _controls.UI.LoadScene2.performed += _ => OnLoadScene(2);
                _controls.UI.LoadScene3.performed += _ => OnLoadScene(3);
                _controls.UI.LoadScene4.performed += _ => OnLoadScene(4);
                _controls.UI.LoadScene5.performed += _ => OnLoadScene(5);
                _controls.UI.LoadScene6.performed += _ => OnLoadScene(6);
                _controls.UI.LoadScene7.performed += _ => OnLoadScene(7);
                _controls.UI.LoadScene8.performed += _ => OnLoadScene(8);
            }
            else
            {
                // A duplicate removes its whole GameObject and never creates _controls.
                Destroy(gameObject);
            }
        }

        void OnDestroy()
        {
            // The null check matters because duplicates never created controls to dispose.
            _controls?.Dispose();
        }
        public void OnReset()
        {
            if (_menu)
            {
                // Through the menu, a reset reloads by build index; without it, the reload is by
                // scene name.
                _menu.sceneToStart = SceneManager.GetActiveScene().buildIndex; 
                _menu.StartButtonClicked();
            }
            else
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }
        }

        void OnLoadScene(int value)
        {
            // The modulo wraps the index. With 5 scenes in the build, LoadScene8 loads scene 3,
            // and the next level after index 4 is 0.
            value %= (SceneManager.sceneCountInBuildSettings);
            Debug.Log("Loading Scene " + value);

            if (_menu)
            {
                _menu.sceneToStart = value; 
                _menu.StartButtonClicked();
            }
            else
            {
                SceneManager.LoadScene(value);
            }
        }

        public void OnNextLevel()
        {
            Debug.Log("Loading next level for scene: " + SceneManager.GetActiveScene().buildIndex);
            // The next level is the current build index plus one, wrapped by OnLoadScene.
            OnLoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        }
    }
}
