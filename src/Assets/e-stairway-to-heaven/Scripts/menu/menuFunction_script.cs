using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SceneManagement = UnityEngine.SceneManagement;
/* [DESCRIPTION]
* 
* This script is used to implement the menu's functions.
* Note that there are 2 menus : the main menu and the in game menus.
* Regarding the main menu, its simple functions are : 
* - You can enter the game by loading the first level (various solutions are implemented such as fading from black)
* - You can select a levelm whether you have already played some or not
* - You can erase your progression, giving you an access to a confirm menu (In order to verify if this is really what you want or not)
* - You can leave the game by pressing the quit button, once again you'll have to confirm your will
* Also it has more complex functions :
* - There's a cheat to load the levels directly, by selecting like a combination of the buttons.
* 
* 
* Now for the in game menu.
* First note that this in game menu is a pause menu indeed, which means during different times of the game, your screen can pause, despite the game is still running.
* You dispose of the following options :
* - Restart the level, which means prepared the game for the replaying : reinitialization of blocks positions, light beam's one and your health bar level : 100.
* - Resume to where you left off.
* - Quit to the main menu : the game will record your progression by saving levels you've already finished, the level you have started, and your health bar state.
* - Quit the game : the game will leave as well, you'll save your progression identically however.
*/

public class menuFunction_script : MonoBehaviour {

    // menu functions

    private GameObject pauseMenu, deathMenu, endLevelMenu, confirmMenu, selectLevelMenu; // referencing the menu
    private AudioSource audioSource;
    public AudioClip[] sounds;
    private GameObject mainCamera, loadingFade, lightBeam, hb;
    private bool stop;
    private float pausedFrame;
    private int index, lastMenu;
    private GameObject player;
    private int levelLoadCheat;

    // initialize the menus
    private void Start() {
        if (gameObject.name != "mainMenu") {
            pauseMenu = transform.GetChild(0).gameObject;
            deathMenu = transform.GetChild(1).gameObject;
            endLevelMenu = transform.GetChild(2).gameObject;
            hb = GameObject.Find("hb");
            confirmMenu = transform.GetChild(3).gameObject;
        }
        else {
            confirmMenu = transform.GetChild(1).gameObject;
            selectLevelMenu = transform.GetChild(3).gameObject;
        }

        loadingFade = GameObject.Find("loadingFade");
        audioSource = GetComponent<AudioSource>();
        lightBeam = GameObject.Find("lightBeam");
        player = GameObject.Find("Player");
        if (transform.GetChild(0).gameObject.name == "startMenu") {
            if (PlayerPrefs.GetInt("currentLevel") <= 1) {
                if (PlayerPrefs.GetInt("level_index_1") == 0) {
                    transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
                    transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
                    transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().localPosition = new Vector3(0, -265, 0);
                    transform.GetChild(0).GetChild(3).GetComponent<RectTransform>().localPosition = new Vector3(0, -295, 0);
                }
                else if (PlayerPrefs.GetInt("level_index_1") >= 1) {
                    transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
                    transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().localPosition = new Vector3(0, -265, 0);
                    transform.GetChild(0).GetChild(1).GetComponent<RectTransform>().localPosition = new Vector3(0, -295, 0);
                    transform.GetChild(0).GetChild(3).GetComponent<RectTransform>().localPosition = new Vector3(0, -325, 0);
                }
            }
            else if (PlayerPrefs.GetInt("currentLevel") <= 1) {
                transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
                transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().localPosition = new Vector3(0, -250, 0);
                transform.GetChild(0).GetChild(3).GetComponent<RectTransform>().localPosition = new Vector3(0, -310, 0);
            }
        }
        if (sceneData.demo) {
            if (SceneManagement.SceneManager.GetActiveScene().buildIndex == 1) {
                var eventSystemHolder = transform.GetChild(2).transform.GetChild(0).transform.GetChild(4);
                var eventSystem = eventSystemHolder.GetComponent<EventSystem>();

                transform.GetChild(2).transform.GetChild(0).transform.GetChild(0).GetComponent<Button>().enabled = false;
                transform.GetChild(2).transform.GetChild(0).transform.GetChild(0).GetComponent<RectTransform>().position = new Vector3(0,160,-1);
                transform.GetChild(2).transform.GetChild(0).transform.GetChild(0).GetComponent<Animator>().enabled = false;
                transform.GetChild(2).transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text = "Thanks for playing!";
                transform.GetChild(2).transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().color = Color.white;
                eventSystem.SetSelectedGameObject(transform.GetChild(2).transform.GetChild(0).transform.GetChild(1).gameObject);
            }
        }
    }

    private void Update() {
        if (sceneData.cheatActivated) {
            if (SceneManagement.SceneManager.GetActiveScene().buildIndex == 0) {
                if (Input.GetButton("backButton") && Input.GetButtonDown("centerButton") && levelLoadCheat < 6) {
                    levelLoadCheat++;
                }
                if (Input.GetButtonUp("backButton") && levelLoadCheat > 0) {
                    loadLevelFromStart(levelLoadCheat);
                }
            }
        }
        if (gameObject.name != "mainMenu") {
            mainCamera = GameObject.Find("Main Camera");
            // to resume the game, only by normal cases
            if (pauseMenu.activeInHierarchy && Time.timeScale == 0 && Input.GetKey(KeyCode.Escape)) {
                resume();
            }
            if (!endLevelMenu.activeInHierarchy && !deathMenu.activeInHierarchy && !confirmMenu.activeInHierarchy) {
                if (Input.GetKey(KeyCode.Return) && Time.fixedTime - pausedFrame > 0.5f && !stop) {
                    pause();
                }
                if (Input.GetButtonDown("startButton") && !stop) {
                    if (Time.timeScale == 1) {
                        pause();
                    }
                    else {
                        resume();
                    }
                }
            }
        }
        else if (selectLevelMenu.activeInHierarchy) {
            if (Input.GetButtonDown("bButton") || Input.GetKeyDown(KeyCode.Escape)) {
                returnFromSelectMenu();
            }
        }
    }

    // get back to playing a level
    public void restart() {
        // set back everything possible to recover previous state

        // set back level to "not finished state"
        PlayerPrefs.SetInt("level_index_" + SceneManagement.SceneManager.GetActiveScene().buildIndex, 0);

        // set back health bar full
        PlayerPrefs.SetInt("player_health", 100);

        // set back light beam position to initial one
        PlayerPrefs.DeleteKey("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + "_PosX");
        PlayerPrefs.DeleteKey("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + "_PosY");
        PlayerPrefs.DeleteKey("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + "_PosZ");
        PlayerPrefs.DeleteKey("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + "_player_PosX");
        PlayerPrefs.DeleteKey("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + "_player_PosZ");
        if (SceneManagement.SceneManager.GetActiveScene().buildIndex >= 4) {
            eraseCubePosition();
        }
        loadLevel(SceneManagement.SceneManager.GetActiveScene().buildIndex);
    }

    public void resume() {
        pauseMenu.SetActive(false);
        Time.timeScale = 1f;
        mainCamera.SendMessage("turnSound", 1f);
        hb.SendMessage("setAlpha", 0f);
    }

    // quit the game
    public void quit() {
        // record the current progression

        if (GameObject.Find("lightBeam") != null) {
            index = GameObject.Find("lightBeam").GetComponent<moveLight_script>().index;
        }
        // record the other levels progression
        PlayerPrefs.SetInt("level_index_" + SceneManagement.SceneManager.GetActiveScene().buildIndex, index);
        // set the current level 
        if (SceneManagement.SceneManager.GetActiveScene().buildIndex != 0) {
            PlayerPrefs.SetInt("currentLevel", SceneManagement.SceneManager.GetActiveScene().buildIndex);
        }
        // record the state of the current level
        if (SceneManagement.SceneManager.GetActiveScene().buildIndex != 0 && lightBeam.GetComponent<moveLight_script>().followingTarget) {
            PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + "_PosX", lightBeam.transform.position.x);
            PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + "_PosY", lightBeam.transform.position.y);
            PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + "_PosZ", lightBeam.transform.position.z);
            PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + "_player_PosX", player.transform.position.x);
            PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + "_player_PosZ", player.transform.position.z);
        }
        // saved the player's health
        if (GameObject.Find("hb") != null) {
            PlayerPrefs.SetInt("player_health", GameObject.Find("hb").GetComponent<healthBar_script>().health);
        }
        if (SceneManagement.SceneManager.GetActiveScene().buildIndex >= 4) {
            saveCubePosition();
        }
        Application.Quit();
    }

    private void pause() {
        pauseMenu.SetActive(true);
        Time.timeScale = 0f;
        pausedFrame = Time.fixedTime;
        hb.SendMessage("setAlpha", 1f);
        mainCamera.SendMessage("turnSound", 0.1f);

    }

    // new game
    public void newGame() {
        PlayerPrefs.DeleteAll();
        loadLevel(1);
    }

    // continue the game
    public void continueGame() {
        loadLevel(PlayerPrefs.GetInt("currentLevel"));
    }

    // go to the next game level
    public void goToNextLevel() {
        loadLevel(SceneManagement.SceneManager.GetActiveScene().buildIndex + 1);
        PlayerPrefs.SetInt("player_health", 100);
    }

    // do not leave the game, but back to the main menu
    public void backToMainMenu() {
        loadLevel(0);
        // make sure that the index is the last one registered
        if (GameObject.Find("lightBeam") != null) {
            index = GameObject.Find("lightBeam").GetComponent<moveLight_script>().index;
        }
        // save the progression
        PlayerPrefs.SetInt("level_index_" + SceneManagement.SceneManager.GetActiveScene().buildIndex, index);
        PlayerPrefs.SetInt("currentLevel", SceneManagement.SceneManager.GetActiveScene().buildIndex);
        PlayerPrefs.SetInt("player_health", GameObject.Find("hb").GetComponent<healthBar_script>().health);
        if (lightBeam.GetComponent<moveLight_script>().followingTarget) {
            PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + "_PosX", lightBeam.transform.position.x);
            PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + "_PosY", lightBeam.transform.position.y);
            PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + "_PosZ", lightBeam.transform.position.z);
            PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + "_player_PosX", player.transform.position.x);
            PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + "_player_PosZ", player.transform.position.z);
        }
        if (SceneManagement.SceneManager.GetActiveScene().buildIndex >= 4) {
            saveCubePosition();
        }
    }

    // play the sound when selecting an option in the menu
    public void playValidSound() {
        audioSource.clip = sounds[1];
        audioSource.pitch = 1f;
        audioSource.Play();
    }

    // load a level
    private void loadLevel(int i) {
        playValidSound();
        Time.timeScale = 1f;
        GameObject.Find("EventSystem").SetActive(false);
        loadingFade.SendMessage("loadLevel", i);
        stop = true;
    }

    public void loadLevelFromStart(int i) {
        PlayerPrefs.SetInt("level_index_" + i, 0);
        loadLevel(i);
    }

    // Escape button to get bac after pressing some buttons
    public void returnToLastMenu() {
        confirmMenu.SetActive(false);
        transform.GetChild(lastMenu).gameObject.SetActive(true);
    }

    public void initConfirmMenu() {
        for (int i = 0; i < transform.childCount; i++) {
            if (transform.GetChild(i).gameObject.activeInHierarchy) {
                lastMenu = i;
            }
        }
        transform.GetChild(lastMenu).gameObject.SetActive(false);
        confirmMenu.SetActive(true);
    }

    public void initEraseProgressionMenu() {
        if (PlayerPrefs.GetInt("currentLevel") <= 1 && PlayerPrefs.GetInt("level_index_1") == 0) {
            newGame();
        }
        else {
            transform.GetChild(0).gameObject.SetActive(false);
            transform.GetChild(2).gameObject.SetActive(true);
        }
    }

    public void returnBackFromProgressionErase() {
        transform.GetChild(2).gameObject.SetActive(false);
        transform.GetChild(0).gameObject.SetActive(true);
    }

    public void initSelectMenu() {
        transform.GetChild(0).gameObject.SetActive(false);
        transform.GetChild(3).gameObject.SetActive(true);
        if (PlayerPrefs.GetInt("Level_1_completed") == 0) {
            transform.GetChild(3).GetChild(1).GetComponent<Button>().interactable = false;
        }
        if (PlayerPrefs.GetInt("Level_2_completed") == 0) {
            transform.GetChild(3).GetChild(2).GetComponent<Button>().interactable = false;
        }
        if (PlayerPrefs.GetInt("Level_3_completed") == 0) {
            transform.GetChild(3).GetChild(3).GetComponent<Button>().interactable = false;
        }
        if (PlayerPrefs.GetInt("Level_4_completed") == 0) {
            transform.GetChild(3).GetChild(4).GetComponent<Button>().interactable = false;
        }
        if (PlayerPrefs.GetInt("Level_4_completed") == 0) {
            transform.GetChild(3).GetChild(4).GetComponent<Button>().interactable = false;
        }
    }

    private void returnFromSelectMenu() {
        transform.GetChild(3).gameObject.SetActive(false);
        transform.GetChild(0).gameObject.SetActive(true);
    }

    // relaunch the level after death
    public void deathRestart() {
        loadLevel(SceneManagement.SceneManager.GetActiveScene().buildIndex);
    }

    public void saveCubePosition() {
        print("cube saved @ frame " + Time.frameCount);
        var go = GameObject.FindGameObjectsWithTag("cameraTargettable");
        for (int i = 0; i < go.Length; i++) {
            var goName = go[i].gameObject.name;
            string substringGoName = goName.Length >= 8 ? goName.Substring(0, 8) : goName;
            if (substringGoName == "pushCube") {
                PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + " " + goName + " posX", go[i].transform.position.x);
                PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + " " + goName + " posY", go[i].transform.position.y);
                PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + " " + goName + " posZ", go[i].transform.position.z);
            }
        }
        var goPushable = GameObject.FindGameObjectsWithTag("pushable");
        for (int i = 0; i < goPushable.Length; i++) {
            var goName = goPushable[i].gameObject.name;
            string substringGoName = goName.Length >= 8 ? goName.Substring(0, 8) : goName;
            if (substringGoName == "pushCube") {
                PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + " " + goName + " posX", goPushable[i].transform.position.x);
                PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + " " + goName + " posY", goPushable[i].transform.position.y);
                PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + " " + goName + " posZ", goPushable[i].transform.position.z);
            }
        }
    }

    public void eraseCubePosition() {
        print("cube pos erased @ frame " + Time.frameCount);
        var go = GameObject.FindGameObjectsWithTag("cameraTargettable");
        for (int i = 0; i < go.Length; i++) {
            var goName = go[i].gameObject.name;
            string substringGoName = goName.Length >= 8 ? goName.Substring(0, 8) : goName;
            if (substringGoName == "pushCube") {
                PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + " " + goName + " posX", 0);
                PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + " " + goName + " posY", 0);
                PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + " " + goName + " posZ", 0);
            }
        }
        var goPushable = GameObject.FindGameObjectsWithTag("pushable");
        for (int i = 0; i < goPushable.Length; i++) {
            var goName = goPushable[i].gameObject.name;
            string substringGoName = goName.Length >= 8 ? goName.Substring(0, 8) : goName;
            if (substringGoName == "pushCube") {
                PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + " " + goName + " posX", 0);
                PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + " " + goName + " posY", 0);
                PlayerPrefs.SetFloat("level_" + SceneManagement.SceneManager.GetActiveScene().buildIndex + " " + goName + " posZ", 0);
            }
        }
    }
}
