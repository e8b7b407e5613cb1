/*
 * Shows a leaderboard of player rows and rebuilds it each time OnLeaderboardReadyToShow fires on
 * the shared EventManager. Each rebuild destroys the previous rows, sorts the received players by
 * score, and creates one Tab prefab per player under Parent, filling in its texts and platform
 * icon.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class PlayerData
{
    public string DisplayName;
    public int Score;
    public int Position;
    public string PlayFabId;
    public PlayFab.ClientModels.LoginIdentityProvider origination;
   
}
public class LeaderboardManager : MonoBehaviour
{
    /// <summary>
    /// Start sets this only when it is empty, so the first instance keeps it; this object is not
    /// kept across scene loads.
    /// </summary>
    public static LeaderboardManager Instance = null;

    
    

    public Transform Parent;
    public GameObject Tab;
    public GameObject NamePanel;

    private List<GameObject> _tabs = new List<GameObject>();
    private UnityAction<List<PlayerData>> _onLeaderboardReady;

    void Start()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        // The lambda is stored in a field so that OnDestroy can pass the same delegate to
        // RemoveListener.
        EventManager.Instance.OnLeaderboardReadyToShow.AddListener(_onLeaderboardReady = (List<PlayerData> value) =>
        {
            PopulateLeaderboard(value);
        });
    }

    /// <summary>
    /// The event hub outlives the scene, so the listeners added in Start are taken off it here.
    /// </summary>
    private void OnDestroy()
    {
        EventManager.Instance.OnLeaderboardReadyToShow.RemoveListener(_onLeaderboardReady);
    }

    private void PopulateLeaderboard(List<PlayerData> playersdata)
    {
        DestroyTabs();

        // Positions are recomputed from this order rather than taken from PlayerData.Position.
        // OrderByDescending is stable, so scores 5, 9, 9 become 9, 9, 5, with the two 9s in their
        // received order and positions 1, 2, 3.
        playersdata = playersdata.OrderByDescending(x => x.Score).ToList();

        int Position = 0;

        for (int i = 0; i < playersdata.Count; i++)
        {
                Position++;
                
                if (playersdata[i].DisplayName==null|| playersdata[i].DisplayName == string.Empty)
                {
                    // This changes the caller's PlayerData objects, not copies of them.
                    playersdata[i].DisplayName = "no name";
                }
                
                    SetPlayerData(Position, playersdata[i]);
        }
    }


    private void SetPlayerData(int position, PlayerData player)
    {
        var instantiatedTab = Instantiate(Tab);
        instantiatedTab.transform.Find("Image_position").GetChild(0).GetComponent<Text>().text = position.ToString();
        instantiatedTab.transform.Find("name").GetComponent<Text>().text = player.DisplayName;
        instantiatedTab.transform.Find("score").GetComponent<Text>().text = player.Score.ToString();

        if (player.origination.ToString() == "AndroidDevice")
        {
            instantiatedTab.transform.Find("GooglePlay").gameObject.SetActive(true);
        }
        else if (player.origination.ToString() == "IOSDevice")
        {
            instantiatedTab.transform.Find("GameCenter").gameObject.SetActive(true);
        }

        // Setting parent this way keeps the world transform, so scale and rotation are reset
        // afterwards to fit Parent's space.
        instantiatedTab.transform.parent = Parent;
        instantiatedTab.transform.localScale=new Vector3(1,1,1);
        instantiatedTab.transform.localEulerAngles=Vector3.zero;
        _tabs.Add(instantiatedTab);
        
    }

    /// <summary>
    /// The rows are tracked in _tabs so each rebuild can remove them; clearing the list leaves it
    /// holding only the rows created next.
    /// </summary>
    private void DestroyTabs()
    {
        foreach (var tab in _tabs)
        {
            Destroy(tab);
        }
        _tabs.Clear();
    }

    public void ShowNamePanel()
    {
        NamePanel.SetActive(true);
    }
}
