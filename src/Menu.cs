/*
 * Runs the game's screen flow with Unity's immediate-mode GUI: one menuStates value picks what
 * OnGUI draws on each call and which buttons switch to another screen. Starting a game spawns and
 * textures a car, points the camera, arrow and checkpoint at it, and resets touch and tilt state
 * before the control-choice screen. While playing, OnGameGUI turns touches on four on-screen
 * buttons, or smoothed accelerometer readings, into a Hashtable sent to the followed car by
 * SendMessage, and OnDrawGameElements draws score, time and damage from the static Game fields.
 * Update handles the L key for the sun light and Escape for leaving screens.
 */
using UnityEngine;
using System.Collections;

public class Menu : MonoBehaviour {
	/// <summary>
	/// Each value is a screen that OnGUI may draw, and Update maps the Escape key separately for
	/// each value.
	/// </summary>
	public enum menuStates {MAIN_MENU, MAIN_CONFIG, MAIN_RANKING, MAIN_CREDITS, GAME_CHOOSE_CONTROL, GAME_PLAYING, GAME_PAUSED, GAME_RESULTS} 
	
	public GUISkin menuSkin;
	/// <summary>
	/// Public, so they are set in the Inspector; the two control styles get their normal background
	/// swapped at runtime to show the selected control.
	/// </summary>
	public GUIStyle _buttonClose, _scoreLabel,  _timeLabel, _buttonPlay, _buttonMoreGames, _buttonCredits,
					_buttonConfig, _buttonLblLights, _buttonControl1, _buttonControl2, _buttonStart;
	private menuStates menustate;
	/// <summary>
	/// Maps btnUp, btnDown, btnLeft and btnRight to the fingerId holding that button, or -1 when it
	/// is free; values are boxed ints, so reads cast with (int). The keys are only filled in
	/// newGame, which runs before GAME_PLAYING can be reached.
	/// </summary>
	private Hashtable buttonStates;
	/// <summary>
	/// Holds the Horizontal and Vertical tilt axes, each clamped to -1..1, for the car.
	/// </summary>
	private Hashtable sensorStates;
	
	/// <summary>
	/// zeroAc is the device acceleration captured in newGame and treated as neutral tilt; curAc is
	/// the smoothed offset from it.
	/// </summary>
	Vector3 zeroAc = Vector3.zero;
	Vector3 curAc = Vector3.zero;
	/// <summary>
	/// smooth is both the lerp time constant and an offset added to the vertical axis, so a level
	/// device gives 0.5; with curAc.y = 0.03 the vertical axis is 0.03*10 + 0.5 = 0.8.
	/// </summary>
	private float GetAxisV, GetAxisH, sensH = 10f, sensV = 10f, smooth = 0.5f;
 
	/// <summary>
	/// Texture cache keyed by name, filled once in Start and read with an as-cast wherever it is
	/// drawn.
	/// </summary>
	private Hashtable menuImages;
	/// <summary>
	/// Ratio of the real screen to an 853x480 layout; on 1280x720 both are 1.5, so a rect at x =
	/// 264 lands at 396.
	/// </summary>
	private float wr, hr;
	/// <summary>
	/// Its followTransform is the spawned car, and it is the target of every SendMessage below.
	/// </summary>
	private CameraFollow cf;
	
	
	void Start() {
		cf = GameObject.Find("Main Camera").GetComponent<CameraFollow>();
		
		sensorStates = new Hashtable();
		buttonStates = new Hashtable();
		
		menuImages = new Hashtable();
		menuImages["logo_menu"] = Resources.Load<Texture>("GUI/logo_menu");
		menuImages["gray_bg"] = Resources.Load<Texture>("GUI/pantalla_negra");
		
		menuImages["buttonUpOn"] = Resources.Load<Texture>("GUI/boton_up_pulsado");
		menuImages["buttonUpOff"] = Resources.Load<Texture>("GUI/boton_up");
	 		
		menuImages["buttonDownOn"] = Resources.Load<Texture>("GUI/boton_down_pulsado");
		menuImages["buttonDownOff"] = Resources.Load<Texture>("GUI/cursor_down");
	 		
		menuImages["buttonLeftOn"] = Resources.Load<Texture>("GUI/boton_izq_pulsado");
		menuImages["buttonLeftOff"] = Resources.Load<Texture>("GUI/boton_izq");
	 		
		menuImages["buttonRightOn"] = Resources.Load<Texture>("GUI/boton_der_pulsado");
		menuImages["buttonRightOff"] = Resources.Load<Texture>("GUI/boton_der");

		menuImages["dialogbox"] = Resources.Load<Texture>("GUI/cuadro_mensaje");
		menuImages["scorebox"] = Resources.Load<Texture>("GUI/caja_puntos");
		menuImages["timebox"] = Resources.Load<Texture>("GUI/circulo_tiempo");
		menuImages["creditsbox"] = Resources.Load<Texture>("GUI/creditos");
		menuImages["tutorial"] = Resources.Load<Texture>("GUI/tutorial");

		menuImages["control1On"] = Resources.Load<Texture>("GUI/control1_seleccionado");
		menuImages["control1Off"] = Resources.Load<Texture>("GUI/control1");
	 		
		menuImages["control2On"] = Resources.Load<Texture>("GUI/control2_seleccionado");
		menuImages["control2Off"] = Resources.Load<Texture>("GUI/control2");
			
		menuImages["damageBox"] = Resources.Load<Texture>("GUI/damageBox");
		menuImages["damageBar"] = Resources.Load<Texture>("GUI/damageBar");
			
		menustate = menuStates.MAIN_MENU;
		
	    // Mobile builds default to on-screen buttons; on other platforms the value stays as it is
	    // until Start is pressed.
	    if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
	        Game.control_type = Game.gameControlTypes.TYPE1;
	    } 
		
	}
	
	
	/// <summary>
	/// Must run before GAME_PLAYING, since it creates the car the camera follows and seeds the
	/// tables that OnGameGUI reads.
	/// </summary>
	void newGame() {
		menustate = menuStates.GAME_CHOOSE_CONTROL;
		GameObject.Find("SunLight").GetComponent<Light>().enabled = Game.useSun;
		
		short carModel = 1;
		GameObject vehicle = (GameObject)Instantiate(Resources.Load<GameObject>("Car"+carModel.ToString()));
		// The int overload excludes the upper bound, so the colour is 1 to 3, giving texture names
		// such as texCar1_2.
		short carColor = (short)Random.Range(1, 4); 
		Transform vBody = vehicle.transform.FindChild("Body");
		// Without a Body child the prefab keeps its default material.
		if(vBody) {
			vBody.gameObject.renderer.material.SetTexture("_MainTex", Resources.Load<Texture>("texCar"+carModel.ToString()+"_"+carColor.ToString()));
		}
		
		if(cf) {
			cf.followTransform = vehicle.transform;
		}
		
		GameObject.Find("targetArrow").GetComponent<ArrowNextDestiny>().UpdatePlayer(vehicle.transform);
		GameObject.Find("checkpoint").GetComponent<Checkpoint>().adquireNewPosition();
		
		// -1 marks a button that no finger holds; fingerIds are non-negative, so it never matches
		// a touch.
		buttonStates["btnUp"] = -1;
		buttonStates["btnDown"] = -1;
		buttonStates["btnLeft"] = -1;
		buttonStates["btnRight"] = -1;
		
		// The tilt at the moment of starting becomes the neutral position for TYPE2 steering.
		zeroAc = Input.acceleration;
		curAc = Vector3.zero;
		
		sensorStates["Horizontal"] = 0f;
		sensorStates["Vertical"] = 0f;
		
	}
	
	/// <summary>
	/// Unity may call this several times per frame for different events, so the layout and touch
	/// checks below are recomputed on each call.
	/// </summary>
	void OnGUI() {
		float sw = Screen.width, sh = Screen.height;
		wr = sw/853;
		hr = sh/480;
		
		GUI.skin = menuSkin;
				
		switch(menustate) {
			
			case menuStates.MAIN_MENU:
				GUI.DrawTexture(new Rect(157*wr, 10*hr, 576*wr, 208*hr), menuImages["logo_menu"] as Texture);
				
				// The else-if chain handles at most one of the three main buttons per call; the
				// config button is tested on its own.
				if(GUI.Button(new Rect(264*wr, 202*hr, 325*wr, 86*hr), string.Empty, _buttonPlay)){
					newGame();
				} else if(GUI.Button(new Rect(264*wr, 294*hr, 325*wr, 86*hr), string.Empty, _buttonMoreGames)){
					// Web players open the page in a new browser tab through JavaScript; other
					// platforms use OpenURL.
					if(Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer){
					 	Application.ExternalEval("window.open('http://m.games.example/','_blank')");
					} else {
	 					Application.OpenURL("http://m.games.example/");
					}
						
				} else if(GUI.Button(new Rect(264*wr, 389*hr, 325*wr, 86*hr), string.Empty, _buttonCredits)){
					menustate = menuStates.MAIN_CREDITS;
				}
				
 				// Anchored to the right edge by subtracting from the raw screen width rather than
 				// a scaled x.
 				if(GUI.Button(new Rect(sw-69*wr, 5*hr, 63*wr, 64*hr), string.Empty, _buttonConfig)){
					menustate = menuStates.MAIN_CONFIG;
				}
			break;
			
			
			
			case menuStates.MAIN_CREDITS:
				GUI.DrawTexture(new Rect(157*wr, 10*hr, 576*wr, 208*hr), menuImages["logo_menu"] as Texture);
				// The gray layer goes over the logo so the credits box stands out against a dimmed
				// menu.
				GUI.DrawTexture(new Rect(0, 0, sw, sh), menuImages["gray_bg"] as Texture);
				
				GUI.DrawTexture(new Rect(234*wr, 84*hr, 382*wr, 309*hr), menuImages["creditsbox"] as Texture);
				
				if(GUI.Button(new Rect(578*wr, 64*hr, 63*wr, 63*hr), string.Empty, _buttonClose)){
					menustate = menuStates.MAIN_MENU;
				}
			break;
			
			
			
			case menuStates.MAIN_CONFIG:
				GUI.DrawTexture(new Rect(0, 0, sw, sh), menuImages["gray_bg"] as Texture);
				GUI.DrawTexture(new Rect(0, 0, sw, sh), menuImages["dialogbox"] as Texture);
				
				string lightSts = Game.useSun?"ON":"OFF";
				_buttonLblLights.fontSize = (int)(wr*20);
				
				// Only the flag changes here; the light itself is applied in newGame or by the L
				// key.
				if(GUI.Button(new Rect(sw/2-182*wr, 142*hr, 365*wr, 65*hr), "Lights "+lightSts, _buttonLblLights)){
					Game.useSun = !Game.useSun;
				}
				
				if(GUI.Button(new Rect(578*wr, 64*hr, 63*wr, 63*hr), string.Empty, _buttonClose)){
					menustate = menuStates.MAIN_MENU;
				}
			break;
			
			
			case menuStates.GAME_CHOOSE_CONTROL:
				GUI.DrawTexture(new Rect(0, 0, sw, sh), menuImages["gray_bg"] as Texture);
				GUI.DrawTexture(new Rect(234*wr, 40*hr, 382*wr, 309*hr), menuImages["tutorial"] as Texture);
				
				if(GUI.Button(new Rect(250*wr, 250*hr, 170*wr, 86*hr), string.Empty, _buttonControl1)){
					_buttonControl1.normal.background = menuImages["control1On"] as Texture2D;
					_buttonControl2.normal.background = menuImages["control2Off"] as Texture2D;
					Game.control_type = Game.gameControlTypes.TYPE1;
				}
				if(GUI.Button(new Rect(430*wr, 250*hr, 170*wr, 86*hr), string.Empty, _buttonControl2)){
					_buttonControl2.normal.background = menuImages["control2On"] as Texture2D;
					_buttonControl1.normal.background = menuImages["control1Off"] as Texture2D;
					Game.control_type = Game.gameControlTypes.TYPE2;
				}
				
				if(GUI.Button(new Rect(264*wr, 362*hr, 325*wr, 86*hr), string.Empty, _buttonStart)){
					menustate = menuStates.GAME_PLAYING;
					// Desktop, editor and web players switch to keyboard whatever control was
					// picked above.
					if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsPlayer 
						|| Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer) {
						Game.control_type = Game.gameControlTypes.KEYBOARD;
					}
					cf.followTransform.SendMessage("setActive", true);
					// Each round starts with 70 on the timer, zero score and 100 life.
					Game.time = 70; Game.score = 0; Game.carlife = 100;
				} 

			break;
		
			
			case menuStates.GAME_PLAYING:
				// Touch controls are handled before the HUD is drawn on top.
				OnGameGUI(sw, sh);
				OnDrawGameElements(sw, sh);
			break;
			
			
			case menuStates.GAME_PAUSED:
				OnDrawGameElements(sw, sh);
				OnDrawPausedGame(sw, sh);
			break;
			
			
		} //!switch
		
	}
	
	void OnDrawPausedGame(float w, float h) {
		
	}
	
	void OnDrawGameElements(float w, float h) {
		GUI.DrawTexture(new Rect(143*wr, -1*hr, 181*wr, 58*hr), menuImages["scorebox"] as Texture);
		_scoreLabel.fontSize = (int)(29*wr);
		// "n0" adds group separators that are then turned into dots, so 12345 shows as 12.345
		// under a culture that groups with commas.
		GUI.Label(new Rect(160*wr, 19*hr, 161*wr, 38*hr), Game.score.ToString("n0").Replace(",", "."), _scoreLabel);
		
		GUI.DrawTexture(new Rect(8*wr, 0, 146*wr, 91*hr), menuImages["timebox"] as Texture);
		_timeLabel.fontSize = (int)(70*hr);
		GUI.Label(new Rect(32*wr, 4*hr, 107*wr, 67*hr), Game.time.ToString(), _timeLabel);
	
		GUI.DrawTexture(new Rect(246*wr, 423*hr, 359*wr, 49*hr), menuImages["damageBox"] as Texture);
		// Bar width scales with life: at 100 it is 241*wr wide, at 50 about half that.
		GUI.DrawTexture(new Rect(348*wr, 440*hr, Game.carlife*241/100*wr, 14*hr), menuImages["damageBar"] as Texture);

	}
	
    /// <summary>
    /// Runs once per button per GUI call, matching touches to the button through buttonStates. A
    /// touch already owned by another button is skipped. A new touch inside the rect claims the
    /// button, and only the owning finger lifting releases it, so sliding off the rect keeps the
    /// button held. It stops after the first change.
    /// </summary>
    private void CheckBtnTouches(Rect rectArea, string btnName) {
		int touchCount = Input.touchCount;
		int trackingId = (int)buttonStates[btnName];
		for(int i=0; i < touchCount; i++) {
			Touch t = Input.GetTouch(i);
            
			if(buttonStates.ContainsValue(t.fingerId) && t.fingerId != trackingId) {
                Debug.Log(t.fingerId.ToString() + " already used");
                continue;
			}
			
			if(t.phase == TouchPhase.Began) {
                // Touch y starts at the bottom of the screen and GUI y at the top, so it is
                // flipped before the hit test.
                Vector2 pos = new Vector2(t.position.x, Screen.height - t.position.y);
			 	if(rectArea.Contains(pos)) {
					buttonStates[btnName] = t.fingerId;
                    Debug.Log(btnName + " touched");
					break;
				}
			} else if(t.phase == TouchPhase.Ended && t.fingerId == trackingId) {
				buttonStates[btnName] = -1;
                Debug.Log(btnName + " released");
				break;
			}
		} //!for	
	}
	
	
	private void OnGameGUI(float w, float h) {
		Texture t;
		Rect rctl = new Rect();
		switch(Game.control_type) {
			case Game.gameControlTypes.TYPE1:
				rctl.Set(38*wr, 292*hr, 77*wr, 77*hr); CheckBtnTouches(rctl, "btnUp");
				// Any value above -1 means a finger holds the button, so the pressed texture is
				// shown.
				if((int)buttonStates["btnUp"] > -1) { t = menuImages["buttonUpOn"] as Texture; } else { t = menuImages["buttonUpOff"] as Texture; }
				GUI.Label(rctl, t);
				
				rctl.Set(38*wr, 384*hr, 77*wr, 77*hr); CheckBtnTouches(rctl, "btnDown");
				if((int)buttonStates["btnDown"] > -1) { t = menuImages["buttonDownOn"] as Texture; } else { t = menuImages["buttonDownOff"] as Texture; }
				GUI.Label(rctl, t);
				
				rctl.Set(637*wr, 385*hr, 77*wr, 77*hr); CheckBtnTouches(rctl, "btnLeft");
				if((int)buttonStates["btnLeft"] > -1) { t = menuImages["buttonLeftOn"] as Texture; } else { t = menuImages["buttonLeftOff"] as Texture; }
				GUI.Label(rctl, t);
				
				rctl.Set(737*wr, 385*hr, 77*wr, 77*hr); CheckBtnTouches(rctl, "btnRight");
				if((int)buttonStates["btnRight"] > -1) { t = menuImages["buttonRightOn"] as Texture; } else { t = menuImages["buttonRightOff"] as Texture; }
				GUI.Label(rctl, t);
				
				if(cf) {
					// The whole table is sent each call, so the car sees released buttons as -1,
					// not just as missing updates.
					cf.followTransform.SendMessage("updateButtonStates", buttonStates);
				}
				
			break;
			
			case Game.gameControlTypes.TYPE2:
		        // At 60 fps the lerp factor is about 0.0167/0.5 ≈ 0.033, so readings settle over
		        // roughly half a second.
		        curAc = Vector3.Lerp(curAc, Input.acceleration-zeroAc, Time.deltaTime / smooth);
		        GetAxisV = Mathf.Clamp(curAc.y * sensV + smooth, -1, 1);
		        // Horizontal has no offset, so a level device steers straight.
		        GetAxisH = Mathf.Clamp(curAc.x * sensH, -1, 1);
				
				if(cf) {
					sensorStates["Horizontal"] = GetAxisH;
					sensorStates["Vertical"] = GetAxisV;
					cf.followTransform.SendMessage("updateSensorsVars", sensorStates);
				}
				
				
			break;
		
		} //! switch Game.control_type
	
	}
    
    void Update() {
        // Unlike the config toggle, this applies the change to the light at once.
        if(Input.GetKeyUp(KeyCode.L)) {
            Game.useSun = !Game.useSun;
            GameObject.Find("SunLight").GetComponent<Light>().enabled = Game.useSun;
        }
		
		
        // Escape leaves the main menu by quitting the app, and from the config, ranking or credits
        // screens it returns to the main menu.
        if(Input.GetKeyUp(KeyCode.Escape)) {
        	
        	switch(menustate) {
        		
        		case menuStates.MAIN_MENU:
        			Application.Quit();
        		break;
        		
        		case menuStates.MAIN_CONFIG:
        		case menuStates.MAIN_RANKING:
        		case menuStates.MAIN_CREDITS:
        			menustate = menuStates.MAIN_MENU;;
        		break;
        		
        		
        		case menuStates.GAME_PLAYING:
        			OnPauseGame();
        		break;
        		
        		case menuStates.GAME_PAUSED:
        		break;
        		
        		case menuStates.GAME_RESULTS:
        			OnGoToMainMenu();
        		break;
        		
        	} //!switch
        	
        } //!if
        
    }
    
    private void OnPauseGame() {
    	
    }
    
    private void OnGoToMainMenu() {
    	
    }
}
