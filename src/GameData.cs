/*
 * Asset holding the high score, coin balance, player name, platform and name-set flag.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GameData", menuName = "HighScore/Coins", order = 1)]
public class GameData : ScriptableObject {

    public int HighScore;
    public int Coins;
    public string PlayerName;
    public string platform;
    public bool isNameSet;
}
