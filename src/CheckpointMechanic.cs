/*
 * Runs laps, falling and winning for the player. Leaving the Finish trigger starts a lap: it shows
 * the laps left, starts the lap timer and ghost recording, and sets _needsFinish and
 * _needsCheckpoint. Passing a Checkpoint during a lap clears _needsCheckpoint, and only then does
 * entering Finish stop recording and lower RequiredLaps. Update runs the win sequence when
 * RequiredLaps reaches zero and the game-over sequence after a fall.
 */
using UnityEngine;
using Ghosts;
public class CheckpointMechanic : MonoBehaviour
{
    public int RequiredLaps = 1;
    public int LapTime = 40;
    private bool _needsFinish;
    private bool _needsCheckpoint;
    
    public float deathHeight = -100;

    private GhostMaker _maker;
    private CountdownController _controller;
    private LapCounterController _lapCounterController;
    private GameOverController _gameOverController;
    void Start()
    {
        _maker = FindObjectOfType<GhostMaker>();
        _controller = FindObjectOfType<CountdownController>();
        _lapCounterController = FindObjectOfType<LapCounterController>();
    }

    void Update()
    {
        // With the default deathHeight of -100, falling below y = -5 stops the timer and
        // pre-triggers game over once, because the cached _gameOverController skips later calls.
        // Falling below -100 triggers the full game over.
        if (transform.position.y < deathHeight / 20f)
        {
            _controller.StopTime();
            if(!_gameOverController)
            {
                _gameOverController = FindObjectOfType<GameOverController>();
                _gameOverController.PreTrigger();
            }
        }
        
        if (transform.position.y < deathHeight)
        {
            _maker.CancelRecord();
            FindObjectOfType<GameOverController>().Trigger(true);
            enabled = false;
        }

        if (RequiredLaps == 0)
        {
            _maker.CancelRecord();
            var won = FindObjectOfType<GameWonController>();
            won.PreTrigger();
            won.Trigger();
            
            var cam = FindObjectOfType<PlayerCameraController>();
            Destroy(cam.target.gameObject, 0.5f);
            var roadCenter = FindObjectOfType<RoadCenter>();
            cam.target = roadCenter.target;
            cam.view = cam.target;
            roadCenter.BeginCutscene();
            enabled = false;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Checkpoint"))
        {
            // Outside a lap this stays true, so Finish can't be counted until a lap has started.
            _needsCheckpoint = !_needsFinish;
        }

        if (other.CompareTag("Finish") && !_needsCheckpoint && _needsFinish)
        {
            _maker.StopRecord();
            _needsCheckpoint = false;
            _needsFinish = false;
            RequiredLaps--;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Finish"))
        {
            _lapCounterController.ShowLaps(RequiredLaps);
            _controller.StartTime(LapTime);
            _needsFinish = true;
            _maker.StartRecord();
            _needsCheckpoint = true;
        }
    }
}
