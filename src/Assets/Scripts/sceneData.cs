using UnityEngine;

/// <summary>
/// Static state shared by all scripts. Nothing here resets it between scenes.
/// </summary>
public class sceneData {

    public static bool playerIsFalling;
    public static bool endOfLevelReached;
    public static  Transform currentGrab;
    public static Transform currentCameraTarget;
    public static Vector3 playerPos;
    public static int currentIndexPath;
    public static Vector3 lightBeamPos;

    /// <summary>
    /// music and demo start true. Every other field starts at its default.
    /// </summary>
    public static bool music = true;
    public static bool demo = true;
    public static bool updateCollider;

    public static bool playerDead;
    public static bool playerHasCrossedScreen;
    public static bool cheatActivated;    

    public static Collider playerCollider;
    public static Vector3 cameraSpeed;


    /// <summary>
    /// Sets the player is falling attribute.
    /// </summary>
    /// <param name="b">The Boolean value to set the player is falling attribute to.</param>
    public static void setPlayerIsFalling(bool b)
    {
        playerIsFalling = b;
    }
}
