/*
 * Runs the level-won sequence, then waits for a button press to load the next level. PreTrigger
 * enables a Controls instance created in Start and plays a lead-in sound. Trigger hooks Fire,
 * Interact and ResetPlayer to NextLevel, hides the HUD and animates the win panel.
 */
using Scene_Controls;
using Settings;
using Tiger.Audio;
using Tiger.Util;
using UnityEngine;

public class GameWonController : MonoBehaviour
{
    public AudioEvent preEffect;
    public AudioEvent finalEffect;
    private AudioSource _source;
    public GameObject gameWonPanel;
    public GameObject HUDPanel;

    private bool _triggered;
    private Controls _controls;
    
    private void Start()
    {
        _controls = new Controls();
        _source = GetComponent<AudioSource>();
        gameWonPanel.SetActive(false);
    }

    public void PreTrigger()
    {
        _controls.Enable();
        preEffect.Play(_source);
    }
    
    public void Trigger()
    {
        // Handlers are attached only here, so presses between PreTrigger and Trigger do not
        // advance the level.
        _controls.Player.Fire.performed += _ => NextLevel();
        _controls.Player.Interact.performed += _ => NextLevel();
        _controls.Player.ResetPlayer.performed += _ => NextLevel();
            
        finalEffect.Play(_source);
        HUDPanel.SetActive(false);
        gameWonPanel.SetActive(true);
        LeanTween.scale(gameWonPanel, Constants.V3.one * 1.5f, 1.75f).setEase(LeanTweenType.punch).setDelay(0.5f);
        // This second tween starts at 10 seconds, well after the punch ends, and shrinks the panel
        // to zero size.
        LeanTween.scale(gameWonPanel, Vector3.zero, 1.75f).setEase(LeanTweenType.easeInBack).setDelay(10f);
    }

    private void NextLevel()
    {
        // The controls are disposed before SceneControls is asked for the next level; if no
        // SceneControls exists, only the disposal happens.
        _controls.Dispose();
        FindObjectOfType<SceneControls>()?.OnNextLevel();
    }

    private void OnDestroy()
    {
        _controls.Dispose();
    }
}
