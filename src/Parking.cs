/*
 * Runs the game's whole flow from one MonoBehaviour. The gamestate value decides which
 * immediate-mode screen OnGUI draws on each GUI event: menu, settings, credits, control choice,
 * play HUD, pause or results. Start loads the GUI textures into a table and starts a menu backdrop
 * of tweened cars. newGame swaps that backdrop for a player car the camera follows, and the Start
 * button begins a 90-second round that updateTime counts down from Update. Running out of time or
 * car life goes through OnGoToGameOver, whose tween callback OnGameOver shows the results. Round
 * data lives in the static Game class, and input reaches the car through SendMessage.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class Parking : MonoBehaviour {
	/// <summary>
	/// OnGUI has no case for LOAD or MAIN_RANKING, so nothing is drawn while in them. LOAD is held
	/// during the pause between leaving play and the game-over callback.
	/// </summary>
	public enum gameStates
	{
		LOAD,
		MAIN_MENU,
		MAIN_CONFIG,
		MAIN_RANKING,
		MAIN_CREDITS,
		GAME_CHOOSE_CONTROL,
		GAME_PLAYING,
		GAME_PAUSED,
		GAME_RESULTS_BROKEN,
		GAME_RESULTS_TIME_UP
	}
	
	public GUISkin menuSkin;
	
	// mainmenu 
	public GUIStyle _buttonClose;
	
	public GUIStyle _scoreLabel;
	public GUIStyle _timeLabel;
	
	public GUIStyle _dialogTitlesLabel;
	public GUIStyle _buttonPlay;
	public GUIStyle _buttonMoreGames;
	public GUIStyle _buttonCredits;
	public GUIStyle _buttonConfig;
	public GUIStyle _buttonSetLights;
	public GUIStyle _buttonSetMusic;
	public GUIStyle _buttonSetAudio;
	public GUIStyle _buttonControl1;
	public GUIStyle _buttonControl2;
	public GUIStyle _buttonStart;
	public GUIStyle _buttonPause;
	public GUIStyle _buttonVolume;
	
	public GUIStyle _buttonResume;
	public GUIStyle _buttonMenu;
	public GUIStyle _buttonRetry;
	public GUIStyle _buttonRanking;
	public GUIStyle _addedScoreLabel;
	public GUIStyle _resultsScoreLabel;
	
	public AudioClip menuMusic;
	public AudioClip parkingRoadSound;
	public AudioClip gameMusic;
	public AudioClip scoreAddedSound;
	public AudioClip timeUpWarning;
	public AudioClip menuClick;
	public AudioClip gameOverSound;
	
	/// <summary>
	/// OnGoToGameOver tweens this from 0 to 0.4, and the end of that tween moves on to the results.
	/// The music source only reads it when a clip is started.
	/// </summary>
	public float BackgroundMusicVolume = 0.6f;
	/// <summary>
	/// OnReceiveNewScore sets this to 1 and tweens it to 0 over 2 s. OnDrawGameElements draws the
	/// white flash only while it is above 0.
	/// </summary>
	public float alphaWhiteBack;
	/// <summary>
	/// Screen x positions of the sliding bonus title and labels. Starting at -Screen.width puts
	/// them below the -w/2 visibility bound checked in OnDrawGameElements, so they stay hidden
	/// until a tween moves them.
	/// </summary>
	public float added_score_x = -Screen.width;
	public float added_time_x = -Screen.width;
	public float added_title_x = -Screen.width;
	
	gameStates gamestate = gameStates.MAIN_MENU;
	
	/// <summary>
	/// Used only by tilt control (TYPE2). curAc approaches the calibrated acceleration at a rate of
	/// deltaTime/smooth, and the vertical axis is curAc.y*sensV clamped to ±1. For example, a tilt
	/// of 0.05 gives 0.5, and 0.1 or more gives full throttle.
	/// </summary>
	float sensV = 10f;
	float smooth = 0.6f;
	
	/// <summary>
	/// Maps each on-screen button name to the fingerId holding it, or -1 when it is released.
	/// ResetInput must fill the four keys before CheckBtnTouches reads them, because unboxing a
	/// missing key to int throws.
	/// </summary>
	Hashtable buttonStates;
	Hashtable sensorStates;
	/// <summary>
	/// Acceleration captured at the last ResetInput, used as the neutral vertical tilt. The
	/// horizontal axis reads raw acceleration instead.
	/// </summary>
	Vector3 zeroAc;
	Vector3 curAc;
	float GetAxisV;
	float GetAxisH;
	Hashtable menuImages;
	
	/// <summary>
	/// Scale factors from the 853x480 design layout to the real screen, recomputed in every OnGUI
	/// call. On a 1706x960 screen, wr and hr are both 2, so the Play button at design position
	/// (264,180) is drawn at (528,360).
	/// </summary>
	float wr;
	float hr;
	
	AudioSource backgroundMusic;
	AudioSource backgroundRoadSound;
	AudioSource guiSoundsSource;
	
	CameraFollow cf;
	
	float timeCount;
	string _sAddedScore;
	string _sAddedTime;
	Texture _tAddedScoreTexture;
	Rect _rAddedScoretitleTexture;
	
	/// <summary>
	/// Last remaining second that played the warning sound. The starting value of 12 lies outside
	/// 0–10, so the first warned second always differs from it.
	/// </summary>
	short lastSecondWarned = 12;
	float alphaHurryUp = 1f;
	
	/// <summary>
	/// Design-unit vertical shift added to the top HUD elements and the sliding bonus labels.
	/// </summary>
	float adOffsetY = 35;
	/// <summary>
	/// Cleared whenever an interstitial load is requested and set again by the InterstitialLoaded
	/// event hooked in Start. While it is false, the results screen shows only "Loading...".
	/// </summary>
	public bool isInterstitialLoaded = true;
	
	/// <summary>
	/// Trailing value of the damage bar. It drops by one per OnGUI call while it is above
	/// Game.carlife and is drawn in red behind the real bar, so damage drains visibly.
	/// </summary>
	int lifefx = 100;
	
	void Start()
	{
		// The object named "Main Camera" must carry CameraFollow. Every state repositions the
		// camera through cf.
		cf = GameObject.Find("Main Camera").GetComponent<CameraFollow>();
		
		AdmobAd.Instance().InterstitialLoaded += delegate { isInterstitialLoaded = true; };
		
		// Three separate sources: looping music, road loop and one-shot effects, and GUI clicks. A
		// click therefore never interrupts the music or effects.
		backgroundMusic = gameObject.AddComponent<AudioSource>();
		backgroundRoadSound = gameObject.AddComponent<AudioSource>();
		guiSoundsSource = gameObject.AddComponent<AudioSource>();
		guiSoundsSource.loop = false;
		guiSoundsSource.volume = 0.6f;
		
		sensorStates = new Hashtable();
		buttonStates = new Hashtable();
		
		// carga todos los elementos de la interfaz
		menuImages = new Hashtable();
		
		menuImages["logo_menu"] = (Texture)Resources.Load("GUI/logo_menu");
		menuImages["gray_bg"] = (Texture)Resources.Load("GUI/pantalla_negra");
		menuImages["white_bg"] = (Texture)Resources.Load("GUI/pantalla_blanca");
		
		// elementos del gameplay
		menuImages["buttonUpOn"] = (Texture)Resources.Load("GUI/boton_up_pulsado");		
		menuImages["buttonUpOff"] = (Texture)Resources.Load("GUI/boton_up");
		menuImages["buttonDownOn"] = (Texture)Resources.Load("GUI/boton_down_pulsado");
		menuImages["buttonDownOff"] = (Texture)Resources.Load("GUI/cursor_down");
		
		menuImages["buttonLeftOn"] = (Texture)Resources.Load("GUI/boton_izq_pulsado");		
		menuImages["buttonLeftOff"] = (Texture)Resources.Load("GUI/boton_izq");
		menuImages["buttonRightOn"] = (Texture)Resources.Load("GUI/boton_der_pulsado");
		menuImages["buttonRightOff"] = (Texture)Resources.Load("GUI/boton_der");
		
		menuImages["dialogbox"] = (Texture)Resources.Load("GUI/cuadro_mensaje");
		menuImages["scorebox"] = (Texture)Resources.Load("GUI/caja_puntos");
		menuImages["timebox"] = (Texture)Resources.Load("GUI/circulo_tiempo");
		
		menuImages["creditsbox"] = (Texture)Resources.Load("GUI/creditos");
		menuImages["tutorial"] = (Texture)Resources.Load("GUI/tutorial");
		
		menuImages["control1On"] = (Texture)Resources.Load("GUI/control1_seleccionado");
		menuImages["control1Off"] = (Texture)Resources.Load("GUI/control1");
		menuImages["control2On"] = (Texture)Resources.Load("GUI/control2_seleccionado");
		menuImages["control2Off"] = (Texture)Resources.Load("GUI/control2");
		
		menuImages["damageBox"] = (Texture)Resources.Load("GUI/damageBox");
		menuImages["damageBar"] = (Texture)Resources.Load("GUI/damageBar");
		
		// otros
		menuImages["pausedDialog"] = (Texture)Resources.Load("GUI/pausedDialog");
		
		
		// The menu backdrop also requests the banner and interstitial and starts the menu music.
		gamestate = gameStates.MAIN_MENU;
		
		// empieza la animacion del mapa
		startMainMenuOutsideAnimation();
		
		// all mobile platform should control type 1
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			// On mobile this makes TYPE1 the default; the control chooser can still switch to
			// TYPE2.
			Game.control_type = Game.gameControlTypes.TYPE1;
		}
	}
	
	void startMainMenuOutsideAnimation()
	{		
		
		// Requesting an interstitial here clears isInterstitialLoaded until the load event fires.
		AdmobAd.Instance().LoadBannerAd(AdmobAd.BannerAdType.SMART_BANNER, AdmobAd.AdLayout.BOTTOM, false);
		AdmobAd.Instance().LoadInterstitialAd(true);
		isInterstitialLoaded = false;
		
		cf.positionOffset.Set(0.0f, 6.0f, -10.0f);
		cf.lookOffset.Set(0.0f,0.0f,0.0f);
			
		cf.moveSpeed = 4f;
		cf.turnSpeed = 1.2f;
		
		// In the menu, the camera follows a fixed scene marker instead of a car.
		cf.followTransform = GameObject.Find("outsideCameraPosition").transform;
		
		// Spawns four backdrop cars. Even indexes drive road2 turned 180 degrees with offsetx 2
		// and 0; odd indexes drive road1. Duration is PI*sin(addCar)+offsetx+4, giving 6 s, about
		// 6.64 s, 6.86 s and 4.44 s for cars 0 to 3, so the cars stay out of step.
		for(short addCar = 0; addCar < 4; addCar++)
		{
			// Random.Range with ints excludes the maximum, so the model is 1–4 and the colour
			// below is 1–3.
			short randomModel = (short)Random.Range(1,5);
			GameObject newCar = (GameObject)Instantiate(Resources.Load("staticCar"+randomModel));
			// stopMainMenuOutsideAnimation finds and destroys the backdrop cars by this exact
			// name.
			newCar.name = "outsideCar";
			
			short randomCarColor = (short)Random.Range(1,4);
			newCar.renderer.material.SetTexture("_MainTex", Resources.Load<Texture>("texCar"+randomModel+"_"+randomCarColor));
			
			string roadToFollow = "road";
			float offsetx = 0;
			if(addCar % 2 == 0)
			{
				roadToFollow+="2";
				newCar.transform.Rotate(new Vector3(0,180,0));
				offsetx = 2 - addCar;
			}else{
				roadToFollow+="1";
			}
			
			newCar.transform.position = GameObject.Find(roadToFollow+"_1").transform.position;
				
			// Moves the car from road_1 to road_2 and restarts it there endlessly. Each completed
			// pass calls ChangeOutsideCarTexture with the car and its model, so it comes back in a
			// new colour.
			HOTween.To(newCar.transform, Mathf.PI * Mathf.Sin(addCar) + offsetx + 4f, new TweenParms().Prop("position", GameObject.Find(roadToFollow+"_2").transform.position, false).Loops(-1, LoopType.Restart).Ease(EaseType.Linear).OnStepComplete(ChangeOutsideCarTexture, newCar, randomModel));
		}
		
		if(Game.useMusic)
		{
			backgroundMusic.Stop();
			backgroundMusic.loop = true;
			backgroundMusic.clip = menuMusic;
			backgroundMusic.volume = BackgroundMusicVolume;
			backgroundMusic.Play();
		}
		
		backgroundRoadSound.loop = true;
		backgroundRoadSound.clip = parkingRoadSound;
		backgroundRoadSound.volume = 0.2f;
		backgroundRoadSound.Play();
		
		AdmobAd.Instance().RepositionBannerAd(AdmobAd.AdLayout.BOTTOM);
		AdmobAd.Instance().ShowBannerAd();
	}
	
	void ChangeOutsideCarTexture(TweenEvent data)
	{
		// parms[0] is the car and parms[1] its model number, as passed to OnStepComplete, so the
		// texture name matches the car's model.
		GameObject obj = (GameObject)data.parms[0];
		
		short randomCarColor = (short)Random.Range(1,4);
		obj.renderer.material.SetTexture("_MainTex", Resources.Load<Texture>("texCar"+data.parms[1]+"_"+randomCarColor));
	}	
	
	void stopMainMenuOutsideAnimation()
	{
		// Kills every running tween, not only the car tweens, so the cars stop moving before they
		// are destroyed.
		HOTween.Kill();
		GameObject objOutCar = GameObject.Find("outsideCar");
		// DestroyImmediate is needed here because Destroy only takes effect at the end of the
		// frame; GameObject.Find would keep returning the same car and the loop would never end.
		while(objOutCar != null)
		{
			DestroyImmediate(objOutCar);
			objOutCar = GameObject.Find("outsideCar");
		}
	}
	
	/// <summary>
	/// All UI sounds share one source, so a new sound cuts off the one still playing.
	/// </summary>
	void OnGUI_Sound(AudioClip theClip)
	{
		if(guiSoundsSource.isPlaying)
			guiSoundsSource.Stop();
		
		guiSoundsSource.clip = theClip;
		guiSoundsSource.Play();
	}
	
	/// <summary>
	/// Inicia el juego
	/// </summary>
	void newGame()
	{
		ResetInput();
		OnGUI_Sound(menuClick);
		
		// The round clock does not run yet; it starts only when Start is pressed on the control
		// chooser.
		gamestate = gameStates.GAME_CHOOSE_CONTROL;
		
		stopMainMenuOutsideAnimation();
		
		GameObject.Find("SunLight").GetComponent<Light>().enabled = Game.useSun;
		
		// The player car uses models 1–3 and colours 1–3. The Body child is optional; without it
		// the prefab keeps its own texture.
		short carRandomModel = (short)Random.Range(1,4);
		GameObject carFollowing = (GameObject)Instantiate(Resources.Load<GameObject>("Car"+carRandomModel));
		
		short carRandombodyColor = (short)Random.Range(1,4);
		Transform carBody = carFollowing.transform.FindChild("Body");
		if(carBody)
			carBody.gameObject.renderer.material.SetTexture("_MainTex", Resources.Load<Texture>("texCar"+carRandomModel+"_"+carRandombodyColor));
		
		cf.positionOffset.Set(0.0f, 6.79f, -13.58f);
		cf.lookOffset.Set(0.0f,3.3f,0.0f);
			
		cf.moveSpeed = 4.2f;
		cf.turnSpeed = 1.0f;
		
		if(cf)
			cf.followTransform = carFollowing.transform;
		
		// The direction arrow and the checkpoint logic are pointed at the new car before the round
		// begins.
		GameObject.Find("targetArrow").GetComponent<ArrowNextDestiny>().UpdatePlayer(carFollowing.transform);
		
		GameObject.Find("checkpoint").GetComponent<Checkpoint>().startGame();
		
		ResetInput();
		// Moves the bonus labels back off-screen so leftovers from a previous round stay hidden.
		added_score_x = -Screen.width;
		added_time_x = -Screen.width;
		_sAddedTime = string.Empty;
		_sAddedScore = string.Empty;
		
		// music	
		if(Game.useMusic)
		{
			backgroundMusic.Stop();
			backgroundMusic.loop = true;
			backgroundMusic.clip = gameMusic;
			backgroundMusic.volume = BackgroundMusicVolume;
			backgroundMusic.Play();
		}
		
		// sounds		
		backgroundRoadSound.Stop();
		
		// During play the banner moves to the top of the screen.
		AdmobAd.Instance().RepositionBannerAd(AdmobAd.AdLayout.TOP);
	}
	
	/// Interfaz y funcionalidad principal de la UI de la app
	void OnGUI()
	{		
		float w = Screen.width;
		float h = Screen.height;

		wr = w/853f;
		hr = h/480f;
		
		GUI.skin = menuSkin;
		
		// Each screen chains its buttons with else-if, so at most one button action runs per GUI
		// event.
		switch(gamestate)
		{
			case gameStates.MAIN_MENU:
				GUI.DrawTexture(new Rect(157f*wr,0f, 494f*wr, 180f*hr), (Texture)menuImages["logo_menu"]);
				
				// play
				if(GUI.Button(new Rect(264f*wr, 180f*hr, 325f*wr, 86f*hr), string.Empty, _buttonPlay))
				{
					newGame();
				}
				// more games
				else if(GUI.Button(new Rect(264f*wr, 260f*hr, 325f*wr, 86f*hr), string.Empty, _buttonMoreGames))
				{
					OnOpenMoreGames();
				}
				//	credits
				else if(GUI.Button(new Rect(264f*wr, 345f*hr, 325f*wr, 86f*hr), string.Empty, _buttonCredits))
				{
					OnGUI_Sound(menuClick);
					gamestate = gameStates.MAIN_CREDITS;
				}
				// config
				else if(GUI.Button(new Rect(w-69f*wr,5f*hr,63f*wr, 64f*hr), string.Empty, _buttonConfig))
				{
					OnGUI_Sound(menuClick);
					gamestate = gameStates.MAIN_CONFIG;
				}
			break;
			
			case gameStates.MAIN_CREDITS:
				GUI.DrawTexture(new Rect(157f*wr,0f, 494f*wr, 180f*hr), (Texture)menuImages["logo_menu"]);
				GUI.DrawTexture(new Rect(0,0,w,h), (Texture)menuImages["gray_bg"]);
				GUI.DrawTexture(new Rect(234f*wr,84f*hr,382f*wr,309f*hr), (Texture)menuImages["creditsbox"]);
				
				if(GUI.Button(new Rect(w-275f*wr,64f*hr,63f*wr,63f*hr), string.Empty, _buttonClose))
				{
					OnGUI_Sound(menuClick);
					gamestate = gameStates.MAIN_MENU;
				}
			break;
			
			case gameStates.MAIN_CONFIG:
				GUI.DrawTexture(new Rect(0,0,w,h), (Texture)menuImages["gray_bg"]);
				GUI.DrawTexture(new Rect(235.5f*wr,85.5f*hr,382f*wr,309f*hr), Resources.Load<Texture>("GUI/cuadro_settings"));
				
				// Button images are rebuilt from the current flags on every call, so a toggle
				// shows its new state on the next event.
				_buttonSetLights.normal.background = Game.useSun ? Resources.Load<Texture2D>("GUI/shadows_on") : Resources.Load<Texture2D>("GUI/shadows_off");
				_buttonSetAudio.normal.background = AudioListener.pause ? Resources.Load<Texture2D>("GUI/sound_off") : Resources.Load<Texture2D>("GUI/sound_on");
				_buttonSetMusic.normal.background = Game.useMusic ? Resources.Load<Texture2D>("GUI/music_on") : Resources.Load<Texture2D>("GUI/music_off");
				
				if(GUI.Button(new Rect(w*0.5f-142*wr, 142*hr,284*wr,75*hr), string.Empty, _buttonSetLights))
				{
					OnGUI_Sound(menuClick);
					Game.useSun = !Game.useSun;
				}	
				// music
				else if(GUI.Button(new Rect(w*0.5f-142*wr, 220*hr,284*wr,75*hr), string.Empty, _buttonSetMusic))
				{
					OnGUI_Sound(menuClick);
					Game.useMusic = !Game.useMusic;
					
					if(Game.useMusic)
					{
						backgroundMusic.clip = menuMusic;
						backgroundMusic.Play();
					}else{
						backgroundMusic.Stop();
					}
				}
				// sounds off / on
				else if(GUI.Button(new Rect(w*0.5f-142*wr, 300*hr,284*wr,75*hr), string.Empty, _buttonSetAudio))
				{
					// AudioListener.pause mutes all audio. The click is played only after
					// unpausing, when it can be heard, and the in-game volume button is given
					// matching images.
					AudioListener.pause = !AudioListener.pause;
					
					if(AudioListener.pause == true)
					{						
						_buttonVolume.normal.background = Resources.Load("GUI/audiooff") as Texture2D;
						_buttonVolume.active.background = Resources.Load("GUI/audiooff_pulsado") as Texture2D;
					}else{
						_buttonVolume.normal.background = Resources.Load("GUI/audioon") as Texture2D;
						_buttonVolume.active.background = Resources.Load("GUI/audioon_pulsado") as Texture2D;
						OnGUI_Sound(menuClick);
					}					
				}
				else if(GUI.Button(new Rect(w-275f*wr,64f*hr,63f*wr,63f*hr), string.Empty, _buttonClose))
				{
					gamestate = gameStates.MAIN_MENU;
					OnGUI_Sound(menuClick);
				}
			break;
			
			case gameStates.GAME_CHOOSE_CONTROL:
				GUI.DrawTexture(new Rect(0,0,w,h), (Texture)menuImages["gray_bg"]);
				GUI.DrawTexture(new Rect(234f*wr,60f*hr,382f*wr,309f*hr), (Texture)menuImages["tutorial"]);
				
				// control type1
				if(GUI.Button(new Rect(250f*wr,269f*hr,170f*wr,86f*hr), string.Empty, _buttonControl1))
				{
					// Selection is shown by swapping backgrounds on the two shared styles; the
					// chosen type is stored in Game.
					_buttonControl1.normal.background = (Texture2D)menuImages["control1On"];
					_buttonControl2.normal.background = (Texture2D)menuImages["control2Off"];
					
					Game.control_type = Game.gameControlTypes.TYPE1;
					OnGUI_Sound(menuClick);
				}
				// control type2
				else if(GUI.Button(new Rect(430f*wr,269f*hr,170f*wr,86f*hr), string.Empty, _buttonControl2))
				{
					_buttonControl2.normal.background = (Texture2D)menuImages["control2On"];
					_buttonControl1.normal.background = (Texture2D)menuImages["control1Off"];
					
					Game.control_type = Game.gameControlTypes.TYPE2;
					OnGUI_Sound(menuClick);
				}
				else if(GUI.Button(new Rect(265f*wr,383f*hr,325f*wr,86f*hr), string.Empty, _buttonStart))
				{
					// Starts the round. Desktop and editor platforms are forced to keyboard
					// control, the player car is enabled, and clock, score and life are reset.
					// lifefx is reset to 100 so the red trailing bar starts level.
					gamestate = gameStates.GAME_PLAYING;
					OnGUI_Sound(menuClick);
					
					// for STANDALONE we only use keyboard control
					if(Application.platform == RuntimePlatform.OSXPlayer || 
						Application.platform == RuntimePlatform.OSXEditor || 
						Application.platform == RuntimePlatform.OSXWebPlayer ||
						Application.platform == RuntimePlatform.WindowsPlayer ||
						Application.platform == RuntimePlatform.WindowsWebPlayer ||
						Application.platform == RuntimePlatform.WindowsEditor)
						Game.control_type = Game.gameControlTypes.KEYBOARD;
					
					cf.followTransform.SendMessage("setActive", true);
					
					timeCount = 0f;
					Game.time = 90;
					Game.isTimeOn = true;
					Game.score = 0;
					Game.carlife = 100;
					lifefx = 100;
				}
			break;
			
			case gameStates.GAME_PLAYING:
				OnGameGUI(w,h);
				OnDrawGameElements(w,h);
			break;
			
			// Pause keeps the frozen HUD under a dark overlay. Resume restores timeScale,
			// re-enables the car and restarts the clock.
			case gameStates.GAME_PAUSED:
				OnDrawGameElements(w,h);
				GUI.DrawTexture(new Rect(0,0,w,h), (Texture)menuImages["gray_bg"]);
				GUI.DrawTexture(new Rect(235.5f*wr,85.5f*hr,382f*wr,309f*hr), (Texture)menuImages["pausedDialog"]);
				
				if(GUI.Button(new Rect(270f*wr,86*hr+99*hr, 327f*wr,77f*hr), string.Empty, _buttonResume))
				{
					Time.timeScale = 1;
					gamestate = gameStates.GAME_PLAYING;
					if(cf && cf.followTransform != null)
						cf.followTransform.SendMessage("setActive", true);
					
					Game.isTimeOn = true;
					OnGUI_Sound(menuClick);
				}
				else if(GUI.Button(new Rect(270f*wr,86*hr+184*hr, 327f*wr,77f*hr), string.Empty, _buttonMenu))
				{
					OnGoToMainMenu();
				}
				
			break;
			
			// Both results screens draw the HUD, then a dialog whose background texture names the
			// cause of the game over.
			case gameStates.GAME_RESULTS_BROKEN:
				OnDrawGameElements(w,h);
				OnDrawGameResultsElements(w,h, Resources.Load<Texture>("GUI/carisbroken"));
			break;
			
			case gameStates.GAME_RESULTS_TIME_UP:
				OnDrawGameElements(w,h);
				OnDrawGameResultsElements(w,h, Resources.Load<Texture>("GUI/timeup"));
			break;
		}
	}
	
	void OnDrawGameResultsElements(float w, float h, Texture dialogBackgroundTexture)
	{
		GUI.DrawTexture(new Rect(0,0,w,h), (Texture)menuImages["gray_bg"]);
		
		// The results dialog and its buttons stay hidden until the interstitial requested in
		// OnGoToGameOver reports it has loaded.
		if(!isInterstitialLoaded)
		{
			GUI.Label(new Rect(w/2f, h/2f, 200*wr, 25*hr), "Loading...",_resultsScoreLabel);
		}else{
			GUI.DrawTexture(new Rect(234*wr, 69*hr, 382*wr, 309*hr), dialogBackgroundTexture);
			_resultsScoreLabel.fontSize = (int)(30f*wr);
			GUI.Label(new Rect(462*wr, 127*hr, 138*wr, 25*hr), Game.score.ToString(), _resultsScoreLabel);
			
			if(GUI.Button(new Rect(264f*wr,160f*hr, 325f*wr,85f*hr), string.Empty, _buttonRetry))
			{
				OnRetry();
			}	
			else if(GUI.Button(new Rect(264f*wr,247f*hr, 325f*wr,85f*hr), string.Empty, _buttonRanking))
			{
				OnGUI_Sound(menuClick);
				Game.openRankingWindow();
			}
			else if(GUI.Button(new Rect(264f*wr,333f*hr, 325f*wr,85f*hr), string.Empty, _buttonMoreGames))
			{
				OnOpenMoreGames();
			}
		}
	}
	
	/// <summary>
	/// Shared HUD for the playing, paused and results screens, which all show the score, clock,
	/// damage bar and bonus labels.
	/// </summary>
	void OnDrawGameElements(float w, float h)
	{
		// show white background but keeping HUD elements initial color
		Color c = GUI.color;
		if(alphaWhiteBack > 0)
		{			
			GUI.color = new Color(1,1,1,alphaWhiteBack);
			GUI.DrawTexture(new Rect(0,0,w,h), (Texture)menuImages["white_bg"]);
			GUI.color = c;
		}
		// ui
		GUI.DrawTexture(new Rect(143f*wr, (-1f+adOffsetY)*hr, 181f*wr, 58f*hr), (Texture)menuImages["scorebox"]);
		_scoreLabel.fontSize = (int)(26f*wr);
		// "n0" inserts group separators; replacing commas with dots shows 12345 as "12.345" where
		// the culture uses commas.
		GUI.Label(new Rect(160*wr, (19f+adOffsetY)*hr, 161f*wr, 38f*hr), Game.score.ToString("n0").Replace(",", "."), _scoreLabel);
		
		
		GUI.DrawTexture(new Rect(8f*wr, (-50f+adOffsetY)*hr,146f*wr,147f*hr), (Texture)menuImages["timebox"]);
		_timeLabel.fontSize = (int)(60f*hr);
		GUI.Label(new Rect(30*wr, (6f+adOffsetY)*hr, 107f*wr, 67f*hr), Game.time+"\"", _timeLabel);
		
		// life
		GUI.DrawTexture(new Rect(246f*wr, 423f*hr, 359f*wr, 49f*hr), (Texture)menuImages["damageBox"]);
		
		// lifefx*241/100 uses integer arithmetic. For example, lifefx 75 gives 18075/100 = 180
		// design units, so the red bar shrinks in whole-unit steps toward the real bar.
		if(Game.carlife < lifefx)
		{
			lifefx--;
			GUI.color = Color.red;		
			GUI.DrawTexture(new Rect(348f*wr,440f*hr,lifefx*241/100*wr,14f*hr), (Texture)menuImages["damageBar"]);
			GUI.color = c;
		}
		
		GUI.DrawTexture(new Rect(348f*wr,440f*hr,Game.carlife*241/100*wr,14f*hr), (Texture)menuImages["damageBar"]);
		
		
		// check if car was destroyed
		if(Game.carlife <= 0 && Game.isTimeOn)
		{
			OnCarIsBroken();
		}else if(cf && cf.followTransform && Game.carlife < 50){
			Transform engineSmoke = cf.followTransform.FindChild("brokenEngineSmoke");
			
			if(engineSmoke && engineSmoke.particleEmitter && !engineSmoke.particleEmitter.emit)
				engineSmoke.particleEmitter.emit = true;
		}
		
		// add PUNTOS and TIMErs
		if(added_title_x > -w/2 && added_title_x < w+_rAddedScoretitleTexture.width/2*wr)
		{
			_rAddedScoretitleTexture.x = added_title_x;
			GUI.DrawTexture(_rAddedScoretitleTexture, _tAddedScoreTexture);
		}
		
		if(added_score_x > -w/2 && added_score_x < w+100*wr)
		{
			_addedScoreLabel.fontSize = (int)(30f*wr);
			GUI.Label(new Rect(added_score_x, (adOffsetY+111f)*hr, 404f*wr, 65f*hr), _sAddedScore, _addedScoreLabel);
		}
		
		if(added_time_x > -w/2 && added_time_x < w+100*wr)
		{
			_addedScoreLabel.fontSize = (int)(34f*wr);
			GUI.Label(new Rect(added_time_x, (150f+adOffsetY)*hr, 130f*wr, 49f*hr), _sAddedTime, _addedScoreLabel);
		}
		
		// Under 11 seconds, "hurry up" blinks: alpha falls by deltaTime/2 on each call and jumps
		// back to 1 when it reaches zero.
		if(Game.time < 11)
		{
			alphaHurryUp -= Time.deltaTime / 2;
			if(alphaHurryUp <= 0)
				alphaHurryUp = 1;
			
			Color oldColor = GUI.color;
			GUI.color = new Color(1,1,1,alphaHurryUp);
			GUI.DrawTexture(new Rect(w/2.0f-135f*wr, (adOffsetY+123f)*hr, 270f*wr, 51f*hr), Resources.Load("GUI/hurry_up") as Texture);
			GUI.color = oldColor;
			
			
		}
		
		// ui buttons
		// pause
		if(GUI.Button(new Rect(781f*wr, (11f+adOffsetY)*hr, 63f*wr, 64f*hr), string.Empty, _buttonPause) && Game.isTimeOn)
		{
			OnPauseGame();
		}
		// audio on/off
		else if(GUI.Button(new Rect(717f*wr, (11f+adOffsetY)*hr, 63f*wr, 64f*hr), string.Empty, _buttonVolume))
		{
			AudioListener.pause = !AudioListener.pause;
			
			if(AudioListener.pause == true)
			{						
				_buttonVolume.normal.background = Resources.Load("GUI/audiooff") as Texture2D;
				_buttonVolume.active.background = Resources.Load("GUI/audiooff_pulsado") as Texture2D;
			}else{
				_buttonVolume.normal.background = Resources.Load("GUI/audioon") as Texture2D;
				_buttonVolume.active.background = Resources.Load("GUI/audioon_pulsado") as Texture2D;
				OnGUI_Sound(menuClick);
			}					
		}
	}
	
	/// <summary>
	/// Touch-driven hold buttons. A finger that already owns another button is skipped. A Began
	/// touch inside the rectangle claims the button, and the owning finger's Ended touch releases
	/// it to -1. Touch y is flipped because touch positions start at the bottom while GUI
	/// rectangles start at the top. Callers ignore the returned flag and read buttonStates.
	/// </summary>
	bool CheckBtnTouches(Rect rectArea, string btnName)
	{
		int touchesCount = Input.touchCount;
		int curId = (int)buttonStates[btnName];
		for(int i = 0; i < touchesCount; i++)
		{
			Touch t = Input.GetTouch(i);
			if(buttonStates.ContainsValue(t.fingerId) && t.fingerId != curId)
				continue;
			
			if(t.phase == TouchPhase.Began)
			{
				Vector2 pos = new Vector2(t.position.x, Screen.height - t.position.y);
				
				if(rectArea.Contains(pos))
				{
					buttonStates[btnName] = t.fingerId;
					return true;
				}
			}else if(t.phase == TouchPhase.Ended)
			{	
				if(t.fingerId == curId)
				{	
					buttonStates[btnName] = -1;
					return true;
				}
			}
		}
		return false;
	}
	
	void OnGameGUI(float w, float h)
	{
		// With the clock stopped (paused or game over), no controls are drawn and no input is
		// sent. KEYBOARD has no case below, so keyboard play draws nothing here either.
		if(!Game.isTimeOn)
			return;
		
		switch(Game.control_type)
		{
			case Game.gameControlTypes.TYPE1:
				
				Texture tSwitch;
				
				// btnUp
				Rect btnArea = new Rect(38f*wr, 292f*hr, 77f*wr, 77f*hr);
				CheckBtnTouches(btnArea, "btnUp");
				if((int)buttonStates["btnUp"] > -1)
					tSwitch = (Texture)menuImages["buttonUpOn"];
				else
					tSwitch = (Texture)menuImages["buttonUpOff"];
				GUI.DrawTexture(btnArea, tSwitch);
				
				// btnDown
				btnArea = new Rect(38f*wr, 384f*hr, 77f*wr, 77f*hr);
				CheckBtnTouches(btnArea, "btnDown");
				if((int)buttonStates["btnDown"] > -1)
					tSwitch = (Texture)menuImages["buttonDownOn"];
				else
					tSwitch = (Texture)menuImages["buttonDownOff"];
				GUI.DrawTexture(btnArea, tSwitch);
				
				// btnLeft
				btnArea = new Rect(637f*wr, 385f*hr, 77f*wr, 77f*hr);
				CheckBtnTouches(btnArea, "btnLeft");
				if((int)buttonStates["btnLeft"] > -1)
					tSwitch = (Texture)menuImages["buttonLeftOn"];
				else
					tSwitch = (Texture)menuImages["buttonLeftOff"];
				GUI.DrawTexture(btnArea, tSwitch);
				
				// btnRight
				btnArea = new Rect(737f*wr, 385f*hr, 77f*wr, 77f*hr);
				CheckBtnTouches(btnArea, "btnRight");
				if((int)buttonStates["btnRight"] > -1)
					tSwitch = (Texture)menuImages["buttonRightOn"];
				else
					tSwitch = (Texture)menuImages["buttonRightOff"];
				GUI.DrawTexture(btnArea, tSwitch);
				
				// TYPE1 sends the whole buttonStates table to the car on every call; the car reads
				// each button's held state from it.
				if(cf)
					cf.followTransform.SendMessage("updateButtonStates", buttonStates);
				
			break;
			
			case Game.gameControlTypes.TYPE2:
				
				// sensors control
				curAc = Vector3.Lerp(curAc, Input.acceleration - zeroAc, Time.deltaTime / smooth);
				GetAxisV = Mathf.Clamp(curAc.y * sensV, -1f, 1f);
				GetAxisH = Mathf.Clamp(Input.acceleration.x / 0.4f , -1f, 1f);
			
				// btnUp
				btnArea = new Rect(38f*wr, 384f*hr, 77f*wr, 77f*hr);
				CheckBtnTouches(btnArea, "btnUp");
				if((int)buttonStates["btnUp"] > -1)
					tSwitch = (Texture)menuImages["buttonUpOn"];
				else
					tSwitch = (Texture)menuImages["buttonUpOff"];
				GUI.DrawTexture(btnArea, tSwitch);
				
				// btnDown
				btnArea = new Rect(w - 38f*wr - 77f*wr, 384f*hr, 77f*wr, 77f*hr);
				CheckBtnTouches(btnArea, "btnDown");
				if((int)buttonStates["btnDown"] > -1)
					tSwitch = (Texture)menuImages["buttonDownOn"];
				else
					tSwitch = (Texture)menuImages["buttonDownOff"];
				GUI.DrawTexture(btnArea, tSwitch);
				
				if(cf && cf.followTransform)
				{
					sensorStates["Horizontal"] = GetAxisH;
					sensorStates["Vertical"] = GetAxisV;
					
					cf.followTransform.SendMessage("updateSensorsVars", sensorStates);
					cf.followTransform.SendMessage("updateButtonStates", buttonStates);
				}
			break;
		}
	}
	
	void OnOpenMoreGames()
	{
		OnGUI_Sound(menuClick);
		
		// In the web player the page is opened in a new browser window through JavaScript;
		// elsewhere OpenURL hands it to the system.
		if(Application.platform == RuntimePlatform.WindowsWebPlayer ||
			Application.platform == RuntimePlatform.OSXWebPlayer)
		{
			Application.ExternalEval("window.open('http://m.moregames.example/','_blank')");
		}
		else
			Application.OpenURL("http://m.moregames.example/");
	}
	
	void updateTime()
	{
		if(Game.isTimeOn)
		{
			// Time.deltaTime is scaled, so with timeScale 0 (paused or results) the counter stops.
			// Game.time is 90 minus whole elapsed seconds; a timeCount of 37.6 shows 52.
			timeCount += Time.deltaTime;
			int newTimeValue = (int)timeCount;
			
			if(newTimeValue >= 90 || Game.time == 0)
			{
				OnTimeUP();
			}else{
				Game.time = Mathf.Clamp(90 - newTimeValue, 0, 90);
				
				// Plays the warning once for each second from 10 down, since lastSecondWarned
				// blocks repeats within the same second.
				if(Game.time <= 10 && lastSecondWarned != Game.time)
				{
					OnGUI_Sound(timeUpWarning);
					lastSecondWarned = (short)Game.time;
				}
			}
		}
	}
	
	void Update() 
	{
		updateTime();
		
		// L toggles the sun light in any state.
		if (Input.GetKeyUp (KeyCode.L))
		{
			Game.useSun = !Game.useSun;
			GameObject.Find("SunLight").GetComponent<Light>().enabled = Game.useSun;
		}
		
		// Escape steps back one level: it quits from the menu, closes sub-menus, pauses during
		// play, and returns to the menu from pause or results.
		if (Input.GetKeyUp (KeyCode.Escape)) 
		{
			switch(gamestate)
			{
				case gameStates.MAIN_MENU:
					Application.Quit();
				break;
				
				case gameStates.MAIN_CONFIG:
				case gameStates.MAIN_RANKING:
				case gameStates.MAIN_CREDITS:
					gamestate = gameStates.MAIN_MENU;
				break;
				
				case gameStates.GAME_PLAYING:
					if(Game.isTimeOn)
						OnPauseGame();
				break;
				
				case gameStates.GAME_PAUSED:
					OnGoToMainMenu();
				break;
				case gameStates.GAME_RESULTS_BROKEN:
				case gameStates.GAME_RESULTS_TIME_UP:
					OnGoToMainMenu();
				break;
			}
			
	    }
	}
	
	/// <summary>
	/// Releases all four buttons, recalibrates neutral tilt to the device's current acceleration,
	/// and zeroes both sensor axes. It is called on a new game, after each score and at game over.
	/// </summary>
	public void ResetInput()
	{
		buttonStates["btnUp"] = -1;
		buttonStates["btnDown"] = -1;
		buttonStates["btnLeft"] = -1;
		buttonStates["btnRight"] = -1;
		
		zeroAc = Input.acceleration;
		curAc = Vector3.zero;
		
		sensorStates["Horizontal"] = 0f;
		sensorStates["Vertical"] = 0f;
	}
	
	/// <summary>
	/// Public entry for awarding a bonus. sTexture picks both the title image GUI/&lt;sTexture&gt;
	/// and its width; any name other than the four cases keeps the previous title rectangle.
	/// </summary>
	public void OnReceiveNewScore(string sTexture, int addTime, int addScore)
	{
		float w = Screen.width;
		
		// player new score/time made +20 points
		alphaWhiteBack = 1;
		HOTween.To (this, 2f, new TweenParms().Prop("alphaWhiteBack", 0f).Ease(EaseType.EaseOutQuad));
		
		_sAddedScore = "+"+addScore.ToString();
		_sAddedTime = "+"+addTime.ToString();
		
		// Adds time by moving the elapsed counter back, because updateTime rebuilds Game.time from
		// it. With timeCount 10 and addTime 15 the counter clamps to 0, so the next update shows
		// 90.
		timeCount = Mathf.Clamp(timeCount - addTime, 0, 90);
		
		added_score_x = -w/2;
		added_time_x = -w/2;
		
		Game.time+=addTime;
		Game.score+=addScore;
		
		_tAddedScoreTexture = (Texture)Resources.Load("GUI/"+sTexture);
		
		switch(sTexture)
		{
			case "perfect":
				_rAddedScoretitleTexture = new Rect(-219*wr, (adOffsetY + 60)*hr, 219*wr, 51*hr);
			break;
			case "excellent":
				_rAddedScoretitleTexture = new Rect(-277*wr, (adOffsetY + 60)*hr,277*wr, 51*hr);
			break;
			case "very_good":
				_rAddedScoretitleTexture = new Rect(-311*wr, (adOffsetY + 60)*hr,311*wr, 51*hr);
			break;
			case "good":
				_rAddedScoretitleTexture = new Rect(-179*wr, (adOffsetY + 60)*hr,179*wr, 51*hr);
			break;
		}
		
		backgroundRoadSound.clip = scoreAddedSound;
		backgroundRoadSound.loop = false;
		backgroundRoadSound.Play();
		
		// PUNTOS
		Sequence s = new Sequence(new SequenceParms());
		// Each bonus item slides to the screen centre in about 1 s, holds there for 2 s, then
		// leaves past the right edge in 1 s.
		s.Append(HOTween.To(this, 1, new TweenParms().Prop("added_title_x", w/2 - _rAddedScoretitleTexture.width/2).Ease(EaseType.EaseInOutElastic)));
		s.Append(HOTween.To(this, 2, new TweenParms().Prop("added_title_x", w/2 - _rAddedScoretitleTexture.width/2)));
		s.Append(HOTween.To(this, 1, new TweenParms().Prop("added_title_x", w + _rAddedScoretitleTexture.width).Ease(EaseType.EaseOutBounce)));
		s.Play();
		
		Sequence s2 = new Sequence(new SequenceParms());
		s2.Append(HOTween.To(this, 1, new TweenParms().Prop("added_score_x", w/2-404*wr/2).Ease(EaseType.EaseInOutBounce)));
		s2.Append(HOTween.To(this, 2, new TweenParms().Prop("added_score_x", w/2-404*wr/2)));
		s2.Append(HOTween.To(this, 1, new TweenParms().Prop("added_score_x", w+100*wr).Ease(EaseType.EaseOutBounce)));
		s2.Play();
		
		// TIMER
		Sequence s3 = new Sequence(new SequenceParms());
		s3.Append(HOTween.To(this, 1.1f, new TweenParms().Prop("added_time_x", w/2-130*wr/2).Ease(EaseType.EaseInOutBounce)));
		s3.Append(HOTween.To(this, 2, new TweenParms().Prop("added_time_x", w/2-130*wr/2)));
		s3.Append(HOTween.To(this, 1, new TweenParms().Prop("added_time_x", w+100*wr).Ease(EaseType.EaseOutBounce)));
		s3.Play();
		
		ResetInput();
	}
	
	void OnPauseGame()
	{
		OnGUI_Sound(menuClick);
		// timeScale 0 also stops Time.deltaTime, so updateTime freezes while paused.
		Time.timeScale = 0;
		if(cf && cf.followTransform)
			cf.followTransform.SendMessage("setActive", false);
		gamestate = gameStates.GAME_PAUSED;
		Game.isTimeOn = false;
	}
	
	void OnGoToMainMenu()
	{
		OnGUI_Sound(menuClick);
		Time.timeScale = 1;
		
		// Kills all tweens, including the bonus slides, before the menu backdrop starts its own.
		HOTween.Kill();
		gamestate = gameStates.MAIN_MENU;
		
		// Only the player car is destroyed: instances of the "CarN" prefabs have names starting
		// with "Car", while the menu camera marker does not.
		if(cf && cf.followTransform != null && cf.followTransform.name.Substring(0,3) == "Car")
		{
			Destroy(cf.followTransform.gameObject);
		}
		
		GameObject.Find("checkpoint").GetComponent<Checkpoint>().deleteParking();
		
		startMainMenuOutsideAnimation();
	}

	void OnRetry()
	{
		OnGUI_Sound(menuClick);
		// Tears down the round the same way as returning to the menu, but goes straight to the
		// control chooser. timeScale is restored afterwards because OnGameOver had set it to 0.
		gamestate = gameStates.LOAD;
		HOTween.Kill();
		gamestate = gameStates.MAIN_MENU;
		
		if(cf && cf.followTransform != null && cf.followTransform.name.Substring(0,3) == "Car")
		{
			Destroy(cf.followTransform.gameObject);
		}
		
		GameObject.Find("checkpoint").GetComponent<Checkpoint>().deleteParking();
		
		newGame();
		Time.timeScale = 1;
	}
	
	void OnGameOver(TweenEvent data)
	{
		backgroundRoadSound.clip = gameOverSound;
		backgroundRoadSound.loop = false;
		backgroundRoadSound.volume = 0.6f;
		backgroundRoadSound.Play();
		
		// parms[0] is the results state passed from OnGoToGameOver; entering it freezes the game
		// and shows the interstitial.
		gamestate = (gameStates)data.parms[0];
		Time.timeScale = 0;
		
		AdmobAd.Instance().ShowInterstitialAd();
		AdmobAd.Instance().RefreshBannerAd();
	}
	
	/// <summary>
	/// Stops the car and clears isTimeOn, which keeps this path from running twice. LOAD blanks the
	/// GUI while the camera swings to its new offsets. HOTween.Kill drops any bonus slides, and the
	/// 1.5 s volume tween then calls OnGameOver with newState.
	/// </summary>
	void OnGoToGameOver(gameStates newState)
	{
		if(cf && cf.followTransform != null)
			cf.followTransform.SendMessage("setActive", false);
		
		Game.isTimeOn = false;
		
		ResetInput();
		gamestate = gameStates.LOAD;
		
		HOTween.Kill();
		
		BackgroundMusicVolume = 0;
		HOTween.To(this, 1.5f, new TweenParms().Prop("BackgroundMusicVolume", 0.4f, false).Ease(EaseType.EaseInOutQuad).OnStepComplete(OnGameOver, newState));
		cf.positionOffset.Set(-0.62f, 6.0f, 12.13f);
		cf.lookOffset.Set(-0.26f,3.3f,1.33f);
		
		// prepara el interstitial
		AdmobAd.Instance().LoadInterstitialAd(true);
		isInterstitialLoaded = false;
		
		Game.submitNewScore();
	}
	
	void OnTimeUP()
	{
		// Sets the displayed clock to 0 on time-out.
		Game.time = 0;
		
		OnGoToGameOver(Parking.gameStates.GAME_RESULTS_TIME_UP);
	}
	
	void OnCarIsBroken()
	{
		// Turns on the engine smoke even if damage had not yet crossed the under-50 threshold
		// checked in OnDrawGameElements.
		cf.followTransform.FindChild("brokenEngineSmoke").particleEmitter.emit = true;
		
		OnGoToGameOver(Parking.gameStates.GAME_RESULTS_BROKEN);
	}
}
