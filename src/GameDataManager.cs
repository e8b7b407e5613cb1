/*
 * Keeps one persistent instance exposing the shared GameData asset; Instance stays the first one,
 * and later copies are destroyed.
 */
using UnityEngine;

public class GameDataManager : MonoBehaviour {
    public static GameDataManager Instance;

    [Header("Drag Score Scriptable Object from Resource Folder")]
    public GameData gameData;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
            Destroy(gameObject);
    }
}
