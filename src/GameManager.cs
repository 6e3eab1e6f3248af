/*
 * Runs a round through a shared StatePersister's gameState. Start puts the game on the start
 * screen, StartGameFirstTime switches it to running, and Update then handles taps and spawns
 * enemies into random free lanes on a timer whose interval swings between the min and max spawn
 * times. Caught coins alternate between the up and down coin and add to both the round score and
 * the total coins. The character's death event leads to Die and a delayed switch to the revive UI,
 * and ResumeGameAfterRevive restarts play after a short pause. Lane busy flags are set here on
 * spawn and cleared by enemies through EnemyGone or all at once after a death.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    [Header("Game parameters")]
    
    public bool enemyesEnabled = true;

    public float minSpawnTime = 0.4f;
    public float maxSpawnTime = 1.0f;
    public float minSpeedTime = 1.0f;
    public float maxSpeedTime = 5.0f;

    public float spawnTimeChangePhase = 10f;
    public float bangShowTime = 0.76f;
    public float timeToFallDown = 0.5f;

    public int numberOfLanes = 10;
    public int maxTryesNumber = 3;

    public float timeToSpawnEnemiesAfterRevive = 1f;

    /// <summary>
    /// Countdown to the next spawn-interval change; it is reset to one second each time.
    /// </summary>
    private float timeToChangeCurrentSpawnTime = 1.0f;
    
    /// <summary>
    /// Last prefab index, kept so the same prefab isn't spawned twice in a row; -1 means none yet.
    /// </summary>
    private int prevSharkType = -1;

    [Header("Objects")]
    public CoinController coinUpController;

    public CoinController coinDownController;

    public SpriteRenderer coinUpSpriteRend;

    public SpriteRenderer coinDownSpriteRend;

    [Space]

    public CharController charController;

    public UIManager uiManager;
    

    [Space]

    public GatesController gatesUp;

    public GatesController gatesDown;

    [Space]

    public Animator cameraAnimator;

    [Header("Prefabs")]
    
    public GameObject[] truckPrefabs;

    public GameObject bangPrefab;

    public GameObject sonarEffectPrefab;

    [Header("Spawn points")]

    public Transform upLeftSpawnPoint;

    public Transform downLeftSpawnPoint;

    public Transform upRightSpawnPoint;

    public Transform downRightSpawnPoint;

    [SerializeField] 
    private Transform _spawnPointsContainer;


    public int currentScore;

    private float _currentSpawnTime;
    private float _timeToSpawn;

    private float _speedIncDelta;

    /// <summary>
    /// One flag per lane: set when an enemy is placed there, cleared by EnemyGone or by
    /// ClearEvilLanesArray.
    /// </summary>
    private bool[] _evilLanesBusyStatus;


    /// <summary>
    /// Vertical distance between lanes, set in PrepareEvilLanesArray.
    /// </summary>
    private float _evilLaneGridSize;

    private StatePersister _sp;



    private Constants.CharAction _prevCharAction;
    private CoinController _prevCoinController;


    void Update()
    {
        // All per-frame play happens only while running, so spawn timers are frozen on the start
        // screen, after death and while paused.
        if (_sp.gameState == Constants.GameState.GameRunning)
        {
            if (Input.GetMouseButtonDown(0))
            {
                Touched();
            }

            // Die switches the state to GameDead, so a held right button kills the character only
            // once.
            if (Debug.isDebugBuild && Input.GetMouseButton(1))
            {
                Die();
            }

            _timeToSpawn -= Time.deltaTime;

            if (_timeToSpawn <= 0)
            {
                if (enemyesEnabled)
                    StartNewEnemy();

                // The timer is reset even when enemies are disabled, so the spawn rhythm keeps
                // going.
                _timeToSpawn = _currentSpawnTime;
            }

            timeToChangeCurrentSpawnTime -= Time.deltaTime;

            if (timeToChangeCurrentSpawnTime <= 0)
            {
                UpdateSharkStartInterval();
                timeToChangeCurrentSpawnTime = 1.0f;
            }

            if (Debug.isDebugBuild)
                DebugDrawLanes();
        }
    }



    void Awake()
    {
        // Awake reads the persister from Toolbox, which must be ready by then.
        _sp = Toolbox.Instance.statePersister;
    }

    void Start()
    {
        _sp.gameState = Constants.GameState.GameStartScreen;

        ResetSpawnTime();

        PrepareEvilLanesArray();

        UpdateChar();

        // The up coin is shown on the start screen; StartGameFirstTime skips Show in that state
        // for this reason.
        coinUpController.Show();

    }

    /// <summary>
    /// Handlers are subscribed here and removed in OnDisable, so re-enabling the component doesn't
    /// add them twice.
    /// </summary>
    void OnEnable()
    {
        coinUpController.OnCoinCatched += CoinCatchedNotif;
        coinDownController.OnCoinCatched += CoinCatchedNotif;

        charController.OnCharDead += Die;

        charController.OnNeedToShakeCamera += ShakeCamera;

        charController.OnNeedToUpdateInGamePowerIcons += NeedToUpdateInGamePowerIcons;

    }



    void OnDisable()
    {
        coinUpController.OnCoinCatched -= CoinCatchedNotif;
        coinDownController.OnCoinCatched -= CoinCatchedNotif;

        charController.OnCharDead -= Die;

        charController.OnNeedToShakeCamera -= ShakeCamera;

        charController.OnNeedToUpdateInGamePowerIcons -= NeedToUpdateInGamePowerIcons;

    }

    //-------COINS---------
    //CATCH COIN
    void CoinCatchedNotif(CoinController cc, string playerTag)
    {
        // The coins alternate: catching the up coin shows the down coin, and the reverse.
        if (cc == coinUpController)
        {
            coinDownController.Show();
            _prevCoinController = coinDownController;
        }
        else if (cc == coinDownController)
        {
            coinUpController.Show();
            _prevCoinController = coinUpController;
        }


        // Each doubling source multiplies the increment: 1, then 2 with persistent double coins,
        // then 4 if the powerup is also active.
        int newScoreIncrement = 1;

        if (_sp.DoubleCoinsEnabled)
            newScoreIncrement = newScoreIncrement*2;

        if (Toolbox.Instance.powerupsManager.activePowerups[(int)Constants.PowerupIndexes.DoubleCoins])
            newScoreIncrement = newScoreIncrement*2;


        currentScore += newScoreIncrement;
        _sp.TotalCoins += newScoreIncrement;

        uiManager.UpdateHUDscores(currentScore, _sp.TotalCoins);
    }
    
    
   
    public void StartGameFirstTime()
    {
        // Only starts from the start screen or after death; calls made while running are ignored.
        if (_sp.gameState == Constants.GameState.GameStartScreen ||
            _sp.gameState == Constants.GameState.GameDead)
        {
            //DEFAULT SPAWN PARAMETERS
            ResetSpawnTime();


            Camera.main.transform.position = new Vector3(0f, 0f, -10f);

            ShowGates();
            coinUpController.gameObject.SetActive(true);
            coinDownController.gameObject.SetActive(true);
            
            
            // Powerups are activated before the DoubleCoins flag is read below, so this order
            // matters.
            Toolbox.Instance.powerupsManager.ActivateAvailablePowerUps();


            if (_sp.DoubleCoinsEnabled ||
                Toolbox.Instance.powerupsManager.activePowerups[(int) Constants.PowerupIndexes.DoubleCoins])
            {
                coinUpController.doubleCoin = true;
                coinDownController.doubleCoin = true;
            }
            else
            {
                coinUpController.doubleCoin = false;
                coinDownController.doubleCoin = false;
            }


            // The state hasn't changed yet here, so this is still the state before the round
            // started.
            if (_sp.gameState != Constants.GameState.GameStartScreen)
                coinUpController.Show();

            _prevCoinController = coinUpController;

            _sp.gameState = Constants.GameState.GameRunning;

            currentScore = 0;
            uiManager.UpdateHUDscores(currentScore, _sp.TotalCoins);

            charController.SwitchToCharAction(Constants.CharAction.RunUp);


            if (Toolbox.Instance.powerupsManager.activePowerups[(int) Constants.PowerupIndexes.Shockwave])
            {
                uiManager.ActivateSonar();
            }

            uiManager.UpdateInGamePowerIcons();
        }
    }

    void ResetSpawnTime()
    {
        _currentSpawnTime = maxSpawnTime;
        _timeToSpawn = _currentSpawnTime;
        // The interval's change per second: max 1.0, min 0.4 and phase 10 give 0.06, so going from
        // max to min takes about 10 seconds.
        _speedIncDelta = (maxSpawnTime - minSpawnTime)/spawnTimeChangePhase;
    }

    //DIE
    void Die()
    {
        // Setting GameDead first stops Update from handling input and spawning from the next frame
        // on.
        _sp.gameState = Constants.GameState.GameDead;

        _prevCharAction = charController.currentCharAction;
        
        StartCoroutine(AfterDieActions());

        uiManager.DeactivateSonar();
    }

    //REVIVE AFTER DEATH
    public void ResumeGameAfterRevive()
    {

        // Only a dead game can be revived.
        if (_sp.gameState == Constants.GameState.GameDead)
        {
            // The spawn timer resumes from where it froze, plus this extra delay.
            _timeToSpawn += timeToSpawnEnemiesAfterRevive;

            ShowGates();
            coinUpController.gameObject.SetActive(true);
            coinDownController.gameObject.SetActive(true);

            coinUpController.Show();

            uiManager.UpdateHUDscores(currentScore, _sp.TotalCoins);
            uiManager.UpdateInGamePowerIcons();

            StartCoroutine(ResumeGameAfterPauseInvoke());
        }
    }

    IEnumerator ResumeGameAfterPauseInvoke()
    {
        // The state stays GameDead for these 0.7 s, so there is no input and no spawning until the
        // character is back.
        yield return new WaitForSeconds(0.2f);
        charController.RestoreChar();

        Toolbox.Instance.soundManager.PlayReviveSound();
        yield return new WaitForSeconds(0.5f);
        _sp.gameState = Constants.GameState.GameRunning;

        if (Toolbox.Instance.powerupsManager.activePowerups[(int) Constants.PowerupIndexes.Shockwave])
            uiManager.ActivateSonar();

    }


    IEnumerator AfterDieActions()
    {  
        //SHOW BANG
        ShowBang(charController.gameObject.transform.position);
       charController.HideChar();
        
        FallAllEvils();
        HideGates();
        HideCoins();

        yield return new WaitForSeconds(timeToFallDown);
       
        // Frees every lane at once, after the enemies have had timeToFallDown to fall.
        ClearEvilLanesArray();

        //SWITCH TO REVIVE UI
        uiManager.SwitchToReviveUI(currentScore);
        
    }






    void HideGates()
    {
        gatesUp.Disappear();
        gatesDown.Disappear();
    }

    void HideCoins()
    {
        coinDownController.Hide();
        coinUpController.Hide();
    }

    void ShowGates()
    {
        gatesUp.Appear();
        gatesDown.Appear();
    }

    void Touched()
    {
        // A tap changes direction only when the character overlaps neither coin vertically; the
        // two checks below compare sprite edges taken from bounds.
        if (_sp.gameState == Constants.GameState.GameRunning)
        {
            // CHECK COIN TOUCH

            if ((charController.transform.position.y + charController.GetComponent<SpriteRenderer>().bounds.size.y/2) >
                (coinUpController.transform.position.y - coinUpSpriteRend.bounds.size.y/2))
            {
                // The character's top edge is above the up coin's bottom edge.
                return;
            }


            if ((charController.transform.position.y - charController.GetComponent<SpriteRenderer>().bounds.size.y/2) <
                (coinDownController.transform.position.y + coinDownSpriteRend.bounds.size.y/2))
            {
                // The character's bottom edge is below the down coin's top edge.
                return;
            }


            charController.ChangeDirection();
        }
    }

    // SHARKS

    void SetEnemyScriptParameters(GameObject enemy, int lane)
    {
        EnemyController controller = enemy.GetComponent<EnemyController>();
        controller.gm = this;
        controller.lane = lane;

        controller.upLeftSpawnPoint = upLeftSpawnPoint;
        controller.upRightSpawnPoint = upRightSpawnPoint;
        controller.downLeftSpawnPoint = downLeftSpawnPoint;
        controller.downRightSpawnPoint = downRightSpawnPoint;

        // Lower lanes are drawn on top: with 10 lanes, lane 0 gets order 11 and lane 9 gets order
        // 2.
        enemy.GetComponent<SpriteRenderer>().sortingOrder = numberOfLanes - lane + 1;

    }
    
    void StartNewEnemy()
    {
        int lane = GetNewEnemyLane();

        int type = UnityEngine.Random.Range(0, truckPrefabs.Length);

        // Draws again until the type differs from the previous one; with a single prefab, repeats
        // are allowed.
        while (truckPrefabs.Length > 1 && type == prevSharkType)
            type = UnityEngine.Random.Range(0, truckPrefabs.Length);
        
        int movingDirection = UnityEngine.Random.Range(0, 2);
        float speed = UnityEngine.Random.Range(minSpeedTime, maxSpeedTime);


        // When no lane is free nothing spawns; GetNewEnemyLane marks a lane busy only when it
        // finds one.
        if (lane == -1) return;

        // Lane 0 is at the lower-right spawn point's height: grid size 0.5 and lane 3 put the
        // enemy 1.5 above it.
        float yPos = lane*_evilLaneGridSize + downRightSpawnPoint.position.y;

        prevSharkType = type;

        GameObject evilObj = Instantiate(truckPrefabs[type]);
        
        SetEnemyScriptParameters(evilObj, lane);
        
        Vector3 spawnPoint;

        // Direction 1 spawns at the right edge; 0 spawns at the left edge and becomes -1 below.
        if (movingDirection == 1)
        {
            spawnPoint = new Vector3(upRightSpawnPoint.position.x, yPos, 0f);
        }
        else
        {
            spawnPoint = new Vector3(upLeftSpawnPoint.position.x, yPos, 0f);
        }

        if (movingDirection == 0)
        {
            movingDirection = -1;
        }


        // Travel runs the span between the spawn points plus one unit, against the direction. With
        // x at -5 and 5, the span is 11: a right spawn at 5 goes to -6, and a left spawn at -5
        // goes to 6.
        float destPointDelta = upRightSpawnPoint.position.x - upLeftSpawnPoint.position.x + 1f;
        destPointDelta = destPointDelta*movingDirection;

        Vector3 destPoint = new Vector3(spawnPoint.x - destPointDelta, spawnPoint.y, spawnPoint.z);

        
        
        
        evilObj.GetComponent<EnemyController>().MoveFromTo(spawnPoint, destPoint, speed, true);
    }

  
    void UpdateSharkStartInterval()
    {
        _currentSpawnTime = _currentSpawnTime - _speedIncDelta;

        // The interval bounces between its bounds: once it passes a bound the sign of the step
        // flips, so it can sit up to one step outside that bound for a second.
        if (_currentSpawnTime < minSpawnTime || _currentSpawnTime > maxSpawnTime)
        {
            _speedIncDelta = -_speedIncDelta;
        }
    }


    void FallAllEvils()
    {

        // Only objects tagged with kSharkTag are found and knocked down.
        GameObject[] evils = GameObject.FindGameObjectsWithTag(Constants.kSharkTag);

        foreach (GameObject evil in evils)
        {

            EnemyController evilController = evil.GetComponent<EnemyController>();

            if (evilController != null)
            {
                evilController.FallDown();
            }

        }

    }
    
    void ShowBang(Vector3 pos)
    {

        Toolbox.Instance.soundManager.PlaySplishSound();

        Instantiate(bangPrefab, pos, Quaternion.identity);
    }
    
    public void EnemyGone(int lane)
    {
        // Called by enemies with their own lane; the index must be within numberOfLanes.
        _evilLanesBusyStatus[lane] = false;
    }
    


    int GetNewEnemyLane()
    {
        List<int> freeLanes = new List<int>();

        for (int i = 0; i < _evilLanesBusyStatus.Length; i++)
        {
            if (_evilLanesBusyStatus[i] == false)
            {
                freeLanes.Add(i);
            }
        }

        // -1 tells StartNewEnemy that every lane is busy.
        if (freeLanes.Count == 0) return -1;

        int randomFreeLaneIndex = UnityEngine.Random.Range(0, freeLanes.Count);

        int laneToReturn = freeLanes[randomFreeLaneIndex];
        // The lane is marked busy as soon as it is chosen, so the next spawn can't pick it.
        _evilLanesBusyStatus[laneToReturn] = true;


        return laneToReturn;
    }

    void ShakeCamera()
    {
        cameraAnimator.SetTrigger("KillVibrate");
    }


    void PrepareEvilLanesArray()
    {

        // Lane height is the vertical span between the right spawn points divided by the lane
        // count: a span of 5 with 10 lanes gives 0.5.
        _evilLaneGridSize = (upRightSpawnPoint.position.y - downRightSpawnPoint.position.y)/numberOfLanes;

        _evilLanesBusyStatus = new bool[numberOfLanes];



        ClearEvilLanesArray();
    }

    void ClearEvilLanesArray()
    {
        for (int i = 0; i < numberOfLanes; i++)
        {
            _evilLanesBusyStatus[i] = false;
        }
    }

    void DebugDrawLanes()
    {
        for (int i = 0; i < numberOfLanes; i++)
        {
            Vector3 from = new Vector3(downLeftSpawnPoint.position.x, downLeftSpawnPoint.position.y + (_evilLaneGridSize*i), 0f);
            Vector3 to = new Vector3(downRightSpawnPoint.position.x, downRightSpawnPoint.position.y + (_evilLaneGridSize*i), 0f);

            Debug.DrawLine(from, to);
        }
    }

    void NeedToUpdateInGamePowerIcons()
    {
        uiManager.UpdateInGamePowerIcons();
    }



    public void UpdateChar()
    {
        if (charController != null)
        {
            // The stored integer index is cast directly to CharTypes.
            charController.SwitchToCharType((Constants.CharTypes)_sp.CurrentCharIndex);
            charController.RestoreChar();
        }
    }

    public void NeedToSonar()
    {
        // The shockwave only takes effect while a round is running.
        if (_sp.gameState == Constants.GameState.GameRunning)
        {
            Toolbox.Instance.soundManager.PlayShockwaveSound();

            Instantiate(sonarEffectPrefab, charController.transform.position, Quaternion.identity);

            ShakeCamera();
            FallAllEvils();
        }
    }
}
