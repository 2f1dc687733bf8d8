/*
 * Holds the player still for a start countdown, then releases it and runs a lap timer. TimeToStart
 * waits a second, then shows each number from countdownTime down to 1 for 0.8 seconds. After that
 * it unfreezes the body except for X and Z rotation, shows the start text and sets jamStart. While
 * LapTimer is active, Update shows timeRemaining as minutes and seconds, counts it down and
 * triggers game over once it drops below zero. StartTime and StopTime show and hide the timer.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Tiger.Util;

public class CountdownController : MonoBehaviour
{
    public int countdownTime;
    public float timeRemaining;
    public bool jamStart;
    public TextMeshProUGUI CountdownDisplay;
    public TextMeshProUGUI LapTimer;

    private GameObject _player;
    private Rigidbody _playerRigidbody;
    void Start()
    {
        LapTimer.text = "";
        _player = GameObject.FindWithTag("Player");
        _playerRigidbody = _player.GetComponent<Rigidbody>();
        // The body stays frozen until TimeToStart finishes the countdown.
        _playerRigidbody.constraints = RigidbodyConstraints.FreezeAll;
        LapTimer.gameObject.SetActive(false);
        StartCoroutine(TimeToStart());
        
    }

    IEnumerator TimeToStart()
    {
        CountdownDisplay.text = "";
        yield return new WaitForSeconds(1f);
        
        while (countdownTime > 0)
        {
            LeanTween.scale(CountdownDisplay.gameObject, Constants.V3.one * 1.5f, 0.7f).setEase(LeanTweenType.punch);
            CountdownDisplay.text = countdownTime.ToString();
            yield return new WaitForSeconds(0.8f);
            countdownTime--;
        }
        
        if(_player)
        {
            _playerRigidbody.constraints = RigidbodyConstraints.None;
            _playerRigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        }
        
        CountdownDisplay.text = "JAM!";
        jamStart = true;
        
        yield return new WaitForSeconds(1.2f);
        CountdownDisplay.gameObject.SetActive(false);
    }

    public void Update()
    {
        if (LapTimer.isActiveAndEnabled)
        {
            // Whole minutes and zero-padded seconds, so 75.4 seconds shows as 1:15.
            LapTimer.text = string.Format("{0}:{1:d2}", 
                Mathf.FloorToInt(timeRemaining / 60), 
                Mathf.FloorToInt(timeRemaining % 60));
            
            timeRemaining -= Time.deltaTime;
            if (timeRemaining < 0)
            {
                var gameover = FindObjectOfType<GameOverController>();
                gameover.PreTrigger();
                gameover.Trigger(false);
            }
        }
    }

    public void StartTime(float time)
    {
        timeRemaining = time;
        LapTimer.gameObject.SetActive(true);
    }

    public void StopTime()
    {
        LapTimer.gameObject.SetActive(false);
    }
}
