/*
 * Shows the end-of-run screens and then restarts the level. PreTrigger hides the HUD and plays a
 * lead-in sound. Trigger then chooses between the death panel and the out-of-time panel, pops the
 * chosen panel with a punch scale, and schedules Reload, which asks the scene's SceneControls to
 * reset.
 */
using Scene_Controls;
using Tiger.Audio;
using Tiger.Util;
using UnityEngine;
using UnityEngine.InputSystem;
using Random = UnityEngine.Random;

public class GameOverController : MonoBehaviour
{
    public AudioEvent preEffect;
    public AudioEvent gameOverEffect;
    private AudioSource _source;
    public GameObject gameOverPanel;
    public GameObject outOfTimePanel;
    public GameObject HUDPanel;
    
    private void Start()
    {
        _source = GetComponent<AudioSource>();
        // Both panels start hidden, so only Trigger ever reveals them.
        gameOverPanel.SetActive(false);
        outOfTimePanel.SetActive(false);
    }

    public void PreTrigger()
    {
        HUDPanel.SetActive(false);
        preEffect.Play(_source);
    }
    
    public void Trigger(bool death)
    {
        if (death)
        {
            gameOverEffect.Play(_source);
            gameOverPanel.SetActive(true);
            outOfTimePanel.SetActive(false);
            LeanTween.scale(gameOverPanel, Constants.V3.one * 1.5f, 1.75f).setEase(LeanTweenType.punch);
            // A death waits 5 seconds before the reset, while running out of time waits only 3.
            Invoke(nameof(Reload), 5f);
        }
        else
        {
            outOfTimePanel.SetActive(true);
            LeanTween.scale(outOfTimePanel, Constants.V3.one * 1.5f, 1.75f).setEase(LeanTweenType.punch);
            Invoke(nameof(Reload), 3f);
        }
    }

    private void Reload()
    {
        // If the scene has no SceneControls, the null-conditional call does nothing and no reset
        // happens.
        FindObjectOfType<SceneControls>()?.OnReset();
    }
}
