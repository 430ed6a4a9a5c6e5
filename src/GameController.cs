/*
 * Runs one round. It builds the map if needed, spawns a player per slot at the tagged spawn
 * points, and cycles the registered lasers on a fixed beat. Lasers report goal contact through
 * IncreaseScore, which ends the round once a team's score passes MaximumScore. EndGame kills the
 * other players, stops the lasers, and later shows the winner and allows a restart. The static
 * slot table rePlayerNumbers maps slots to Rewired player ids across scene loads: the title scene
 * fills it as controllers join and the game scene reads it back. FixedUpdate polls buttons,
 * respawns dead players and advances the glow pulse clocks.
 */
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

/// <summary>
/// Main game controller. One per scene. Handles player life, scores, and game win/loss state.
/// </summary>
public class GameController : MonoBehaviour
{
	public const int MaxPlayerCount = 4;
	/// <summary>
	/// At most two lasers are on at once during the beat cycle, so two looping audio sources
	/// alternate between them.
	/// </summary>
	private const int MaxLasers = 2;

	//These are used to keep track of players and controllers
	static int[] rePlayerNumbers = new int[] { 0, 1, 2, 3 };
	/// <summary>
	/// These statics outlive scene loads. Their initial values map slots 0 to 3 to Rewired players
	/// 0 to 3 when a game scene starts without passing through the title, and the title scene's
	/// Awake resets them.
	/// </summary>
	static int numPlayersJoined = 4;

	[Header("Game rules")]
	[Range(2, 4)]
	public int PlayerCount = 2; // Determines how many players to spawn. Set in title screen or inspector.
	public float MaximumScore = 10;
	public float RespawnWaitTime = 2;
	public float LaserBeatDuration = 3;
	public Color[] teamColors = new Color[MaxPlayerCount];

	public readonly Player[] Players = new Player[MaxPlayerCount];
	float[] _playerScores = new float[MaxPlayerCount];
	List<Laser> _lasers = new List<Laser>();
    SfxLoop[] _laserAudios = new SfxLoop[MaxLasers];
	/// <summary>
	/// Holds, per player, the fixed time after which a dead player may respawn. A value of -1
	/// allows it at once, and positive infinity marks a respawn already under way.
	/// </summary>
	float[] playersDeadUntil;
	bool _isGameRunning;
	Coroutine _laserCoroutine;

	#region Prefabs

	[Header("Prefabs")]
	public Player PlayerPrefab;
    public SfxLoop LaserAudioPrefab;

	#endregion

	#region Scene references

	[Header("Scene references")]
	public TextMesh GameOverText;
    public GameObject Overlay;

    CameraController _cameraController;

	#endregion

	#region Juice

	[Header("Juice")]
    public CameraController.ShakeConfig PlayerDeathScreenShake;
    public CameraController.ShakeConfig ScoreScreenShake;
    public OneOffParticleEffect RespawnParticleEffectPrefab;
    public OneOffParticleEffect DeathParticleEffectPrefab;
    public float DeathParticleHeight = 0.5f;
    #endregion

    bool canRestart;
    public bool titleScreen;

	#region Audio
	[Header("Audio")]
	public AudioMixerSnapshot GameOverSnapshot;
    public AudioMixerSnapshot GameSnapshot;
    public AudioMixerSnapshot TitleSnapshot;
	public AudioPlayer.AudioEffect GameOverEffect;
    public AudioPlayer.AudioEffect RespawnEffect;
	#endregion

    public void RegisterLaser(Laser laser)
	{
		_lasers.Add(laser);
	}

	public void IncreaseScore(int playerNumber, float time)
	{
		if (!_isGameRunning)
		{
			return;
		}
        
		_playerScores[playerNumber] += time;

        _cameraController.ShakeScreen(ScoreScreenShake);
        
        // Strictly greater: with MaximumScore 10 and 0.02 per step, the round ends on the step
        // that takes the total past 10, after about 500 steps of contact.
        if(_playerScores[playerNumber] > MaximumScore)
		{
			EndGame(playerNumber);
		}

        timesGoalsLastHit[playerNumber] = Time.fixedTime;
	}

	public float GetPlayerWinProgress(int playerNumber)
	{
		return _playerScores[playerNumber] / MaximumScore;
	}

    float[] timesGoalsLastHit = new float[MaxPlayerCount ];
    public bool IsGoalBeingHit(int teamNumber)
    {
        // Lasers score once per fixed step, so a 0.02 second window, Unity's default step, keeps
        // this true while contact continues. The -1 set in Awake makes it false before any hit.
        return Time.fixedTime < timesGoalsLastHit[teamNumber] + 0.02f;
    }

    float[] periodicEffectTimeProgress = new float[MaxPlayerCount];
    public float GetPeriodicEffectTimeProgress(int teamNumber)
    {
        return periodicEffectTimeProgress[teamNumber];
    }

    private void OnValidate()
	{
		if(teamColors.Length != MaxPlayerCount)
		{
			var tmp = new Color[MaxPlayerCount];
			for(int i = 0; i < Mathf.Min(teamColors.Length, GameController.MaxPlayerCount); ++i)
			{
				tmp[i] = teamColors[i];
			}
			teamColors = tmp;
		}
    }

    private void Awake()
	{
		//title screen setup
		if (titleScreen)
		{
			for(int i = 0; i < MaxPlayerCount; i++)
			{
				//initializes player RE controller Number
				rePlayerNumbers[i] = -1;
			}
			//numPlayersJoined used to keep track of players to be enabled in title Scene/main scene
			numPlayersJoined = 0;
		}
		//set-up for main scene
		else
		{
			PlayerCount = numPlayersJoined;
		}

		//Fill Audio with reusable sources
		var listener = FindObjectOfType<AudioListener>();
		for (int i = 0; i < MaxLasers; ++i)
        {
			// Parented to the listener so the laser loops play at the listening position whichever
			// laser is on.
			_laserAudios[i] = Instantiate(LaserAudioPrefab, Vector3.zero, Quaternion.identity, listener.transform);
		}

		//for glow effects
        for (int i = 0; i < MaxPlayerCount; ++i)
        {
            timesGoalsLastHit[i] = -1;
            periodicEffectTimeProgress[i] = 0;
        }
        _cameraController = FindObjectOfType<CameraController>();
	}

	void EndGame(int winningPlayerNumber)
	{
		_isGameRunning = false;

		// Only the winner stays. The others are killed, and because FixedUpdate's respawn loop
		// does not check whether the round is running, they reappear after RespawnWaitTime.
		for (var i = 0; i < PlayerCount; i++)
		{
			if (i != winningPlayerNumber)
			{
				KillPlayer(i);
			}
		}

		StartCoroutine(ShowOverlayCoroutine(winningPlayerNumber));
		StopCoroutine(_laserCoroutine);
		TurnOffLasers();
		GameOverSnapshot.TransitionTo(0);
		AudioPlayer.Instance.Play(GameOverEffect, FindObjectOfType<AudioListener>().transform);
    }

	IEnumerator ShowOverlayCoroutine(int winningPlayerNumber)
	{
		// The overlay appears two seconds after the win, and restart input is accepted one second
		// after that.
		yield return new WaitForSeconds(2);
		ShowOverlay(winningPlayerNumber);
		
        yield return new WaitForSeconds(1);
		canRestart = true;
	}

	void ShowOverlay(int winningPlayerNumber)
	{
		Overlay.SetActive(true);
		
		GameOverText.color = teamColors[winningPlayerNumber];
		GameOverText.gameObject.SetActive(true);
	}

	void GenerateWorld()
	{
		var mapController = FindObjectOfType<MapController>();

		if(!mapController.GetBuilt())
        {
			mapController.Build();
		}
		
		// Player i spawns at the ith object with the Respawn tag, the same lookup
		// RespawnPlayerCoroutine uses, so at least PlayerCount such objects must exist.
		var spawnPoints = GameObject.FindGameObjectsWithTag("Respawn");
		for (var i = 0; i < PlayerCount; i++)
		{
			var player = Instantiate(PlayerPrefab, spawnPoints[i].transform.position, Quaternion.identity);
			// An empty slot gives the player no Rewired input. On the title screen, AssignRePlayer
			// supplies it later when a controller joins.
			player.Initialize(i, i, rePlayerNumbers[i] == -1 ? null : Rewired.ReInput.players.GetPlayer(rePlayerNumbers[i]) , mapController);
			Players[i] = player;
		}
		
		playersDeadUntil = new float[PlayerCount];
		for (var i = 0; i < PlayerCount; i++)
		{
			playersDeadUntil[i] = -1;
		}
	}

	void StartGame()
	{
		_laserCoroutine = StartCoroutine(LaserCoroutine());
		
		_isGameRunning = true;
		GameOverText.gameObject.SetActive(false);
		Overlay.SetActive(false);
	}

    void Start()
    {
		GenerateWorld();
		if(!titleScreen)
        {
			StartGame();
		}

        (titleScreen ? TitleSnapshot : GameSnapshot).TransitionTo(0);
    }

	IEnumerator LaserCoroutine()
	{
		// Lasers register in their Awake, which Unity runs before this Start, so the count covers
		// every laser present at load. Lasers added later are not cycled.
		var laserCount = _lasers.Count;
		var laserIndexes = ArrayUtility.Range(laserCount);
		laserIndexes.ShuffleArray();

		Laser activeLaser = null;
		var audioIndex = 0;

		while (true)
		{
			var i = 0;
			while (i < laserCount)
			{
				var nextLaser = _lasers[laserIndexes[i]];
				// Each laser takes three beats of LaserBeatDuration: warm up, turn on while the
				// previous laser still fires, then switch the previous one off and hold. Each
				// laser therefore fires for four beats and overlaps its successor for one. With a
				// duration of 3, a new laser starts every 9 seconds.
				nextLaser.State = LaserState.WarmingUp;
				yield return new WaitForSeconds(LaserBeatDuration);

				nextLaser.State = LaserState.On;
				_laserAudios[audioIndex].Play();
				yield return new WaitForSeconds(LaserBeatDuration);

				if (activeLaser != null)
				{
					activeLaser.State = LaserState.Off;
					// The previous laser was started on the other audio source, because audioIndex
					// flips after each laser.
					_laserAudios[1 - audioIndex].Stop();
				}

				activeLaser = nextLaser;

				yield return new WaitForSeconds(LaserBeatDuration);
				audioIndex = 1 - audioIndex;

				i++;
			}

			laserIndexes.ShuffleArray();

			// Don't start the same laser twice in a row
			if (_lasers[laserIndexes[0]] == activeLaser)
			{
				// Swapping the first index with the last keeps the laser that is still firing from
				// being chosen again right away.
				var tmp = laserIndexes[0];
				laserIndexes[0] = laserIndexes[laserCount - 1];
				laserIndexes[laserCount - 1] = tmp;
			}
		}
	}

	void TurnOffLasers()
	{
        for (int i = 0; i < _laserAudios.Length; ++i)
        {
            _laserAudios[i].Stop();
        }

		for (var i = 0; i < _lasers.Count; i++)
		{
			_lasers[i].State = LaserState.Off;
		}
	}

	public void GoToGame()
	{
		SceneManager.LoadScene(1);
	}

	public void GoToTitle()
	{
		SceneManager.LoadScene(0);
	}

	void FixedUpdate()
	{
		/* Take inputs for Back and Starts.
		 * Take inputs in title screen*/

		#region Title screen
		
		if(titleScreen)
		{
			//Taking inputs to find controllers that want to join
			for (int i = 0; i < MaxPlayerCount; i++)
			{
				// A Rewired player whose id already fills a slot is ignored, so pressing Join
				// twice does not take two slots.
				if (Rewired.ReInput.players.GetPlayer(i).GetButtonDown("Join") && !ControllerAssignedYet(i))
				{
					for (int j = 0; j < MaxPlayerCount; j++)
					{

						// Fills the lowest free slot and gives the player spawned in that slot
						// Rewired player i.
						if (rePlayerNumbers[j] == -1)
						{
							//initializing controller RE number to player #
							//This is the global array of controllers
							rePlayerNumbers[j] = i;
							Players[j].AssignRePlayer(Rewired.ReInput.players.GetPlayer(i));
							//increase the number of players who have joined
							numPlayersJoined += 1;
							break;
						}
					}
				}
			}

			for (int i = 0; i < MaxPlayerCount; i++)
			{
				// Slots fill in order, so the first empty slot ends the list of joined players.
				if(rePlayerNumbers[i] == -1)
                {
					break;
                }
				//if a joined player presses start, begin the game
				if (Rewired.ReInput.players.GetPlayer(rePlayerNumbers[i]).GetButtonDown("Start") && numPlayersJoined >= 2)
				{
					GoToGame();

				}
			}

		}
		#endregion
		
		#region Main game
		else
        {

			//this is taking inputs from players to see if a controller has pushed back and start to go back to start scene
			//RE numbers are static so they are not destroyed when switching scenes

			for (int i = 0; i < MaxPlayerCount; i++)
			{
				if (rePlayerNumbers[i] == -1)
				{
					break;
				}

				#region go back to title screen
				if (Rewired.ReInput.players.GetPlayer(rePlayerNumbers[i]).GetButton("Start") && Rewired.ReInput.players.GetPlayer(rePlayerNumbers[i]).GetButtonDown("Back"))
				{
					GoToTitle();
				}
			}
			#endregion
			//asks to restart game when game is over
			if (!_isGameRunning && canRestart)
			{
				//loop check for any controller input
				for (int i = 0; i < MaxPlayerCount; i++)
				{
					if (rePlayerNumbers[i] == -1)
					{
						break;
					}
					//when any controller input to start we replay the game
					if (Rewired.ReInput.players.GetPlayer(rePlayerNumbers[i]).GetButton("Start") || Rewired.ReInput.players.GetPlayer(rePlayerNumbers[i]).GetButtonDown("Join"))
					{
						GoToGame();
					}
					if (Rewired.ReInput.players.GetPlayer(rePlayerNumbers[i]).GetButton("Back"))
					{
						GoToTitle();
					}
				}
			}

		}
        #endregion
		//loop for all playera to see if they are dead, if they are start the coroutine to respawn
		for (int j = 0; j < PlayerCount; j++)
		{
			// A dead player is one whose object is inactive; the respawn coroutine starts once
			// that player's wait has passed.
			if (!GetPlayerAlive(j) && Time.fixedTime > playersDeadUntil[j])
			{
				// Positive infinity keeps the coroutine from starting again on later steps until
				// KillPlayer sets a new time.
				playersDeadUntil[j] = float.PositiveInfinity;
				StartCoroutine(RespawnPlayerCoroutine(j));

			}
		}

        for (int i = 0; i < MaxPlayerCount; i++)
        {
            // The pulse clock runs at 1x with no score and at up to 47x at the win target; at half
            // the target it advances 24 times as fast as fixed time.
            periodicEffectTimeProgress[i] += Time.fixedDeltaTime * (1 + (GetPlayerWinProgress(i) * 46f));
        }
    }

    bool ControllerAssignedYet(int rePlayerNumber)
    {
        for(int i = 0; i < MaxPlayerCount; i++)
        {
            if(rePlayerNumbers[i] == rePlayerNumber)
            {
                return true;
            }
        }
        return false;
    }

    public void KillPlayer(int playerNumber)
    {
        var player = Players[playerNumber];
        player.gameObject.SetActive(false);
        // Killing only deactivates the player; FixedUpdate notices the inactive object and starts
        // the respawn after RespawnWaitTime.
        playersDeadUntil[playerNumber] = Time.fixedTime + RespawnWaitTime;
        
        _cameraController.ShakeScreen(PlayerDeathScreenShake);
        
        Instantiate(DeathParticleEffectPrefab, player.transform.position - Vector3.forward * DeathParticleHeight, Quaternion.identity);
    }

	IEnumerator RespawnPlayerCoroutine(int playerNumber)
	{
		var player = Players[playerNumber];
        var spawnPosition = GameObject.FindGameObjectsWithTag("Respawn")[playerNumber].transform.position;

		player.transform.position = spawnPosition;

        var effect = Instantiate(RespawnParticleEffectPrefab, spawnPosition - Vector3.forward * 0.1f, Quaternion.identity);
        effect.Color = teamColors[playerNumber];
        AudioPlayer.Instance.Play(RespawnEffect, spawnPosition);

        // The player reappears halfway through the respawn effect.
        yield return new WaitForSeconds(effect.Duration / 2);

        player.gameObject.SetActive(true);
        player.OnRespawn();
	}

	public bool GetPlayerAlive(int playerNumber)
	{
		return Players[playerNumber].gameObject.activeSelf;
	}
}
