/*
 * Wraps the Chartboost SDK as one persistent ad controller for the default location and turns SDK
 * callbacks into game-wide events. Awake keeps the first instance across scene loads and destroys
 * later copies. OnEnable and OnDisable add and remove the same handlers on the SDK's static
 * events, so only an enabled component receives them. Other scripts cache and show interstitials
 * and rewarded videos through the public methods. The SDK then reports display, close or dismiss,
 * and reward completion, which are forwarded to EventManager's OnAdShowing, OnAdClosing and
 * OnViedoRewardSuccessfuly.
 */
using ChartboostSDK;
using UnityEngine;

public class ChartBoostManager : MonoBehaviour
{
    [Header("Display Interstitial")]
    public bool showInterstitial;

    [Header("Display Rewarded Video")]
    public bool showRewardedVideo;

    /// <summary>
    /// Set by the first Awake and read directly by Continue and FloorColider, so this object must
    /// be loaded before they show or query ads.
    /// </summary>
    public static ChartBoostManager Instance;

    /// <summary>
    /// Flipped on each game over that ends without a continue, so an interstitial appears on every
    /// second one: false becomes true with no ad, then true shows an ad and becomes false.
    /// </summary>
    public bool TurnToShowInterstitial;

    public bool ageGate = false;
    public bool activeAgeGate = false;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // Persisting the object keeps its SDK handlers subscribed across scene loads.
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // Destroy takes effect at the end of the frame, so the copy's OnEnable still
            // subscribes its handlers; its OnDisable removes them when it is destroyed.
            Destroy(gameObject);
        }
    }

    void OnEnable()
    {
        // Static SDK events hold a reference to this component, so every handler added here has a
        // matching removal in OnDisable.
        Chartboost.didInitialize += didInitialize;
        Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
        Chartboost.didDismissInterstitial += didDismissInterstitial;
        Chartboost.didCloseInterstitial += didCloseInterstitial;
        Chartboost.didClickInterstitial += didClickInterstitial;
        Chartboost.didCacheInterstitial += didCacheInterstitial;
        Chartboost.shouldDisplayInterstitial += shouldDisplayInterstitial;
        Chartboost.didDisplayInterstitial += didDisplayInterstitial;
        Chartboost.didFailToRecordClick += didFailToRecordClick;
        Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
        Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
        Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
        Chartboost.didClickRewardedVideo += didClickRewardedVideo;
        Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
        Chartboost.shouldDisplayRewardedVideo += shouldDisplayRewardedVideo;
        Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
        Chartboost.didDisplayRewardedVideo += didDisplayRewardedVideo;
        Chartboost.didPauseClickForConfirmation += didPauseClickForConfirmation;
        Chartboost.willDisplayVideo += willDisplayVideo;

    }

    void OnDisable()
    {
        Chartboost.didInitialize -= didInitialize;
        Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
        Chartboost.didDismissInterstitial -= didDismissInterstitial;
        Chartboost.didCloseInterstitial -= didCloseInterstitial;
        Chartboost.didClickInterstitial -= didClickInterstitial;
        Chartboost.didCacheInterstitial -= didCacheInterstitial;
        Chartboost.shouldDisplayInterstitial -= shouldDisplayInterstitial;
        Chartboost.didDisplayInterstitial -= didDisplayInterstitial;
        Chartboost.didFailToRecordClick -= didFailToRecordClick;
        Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
        Chartboost.didDismissRewardedVideo -= didDismissRewardedVideo;
        Chartboost.didCloseRewardedVideo -= didCloseRewardedVideo;
        Chartboost.didClickRewardedVideo -= didClickRewardedVideo;
        Chartboost.didCacheRewardedVideo -= didCacheRewardedVideo;
        Chartboost.shouldDisplayRewardedVideo -= shouldDisplayRewardedVideo;
        Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
        Chartboost.didDisplayRewardedVideo -= didDisplayRewardedVideo;
        Chartboost.didPauseClickForConfirmation -= didPauseClickForConfirmation;
        Chartboost.willDisplayVideo -= willDisplayVideo;
    }


    // Use this for initialization
    void Start()
    {
        // Asks the SDK to cache ads automatically instead of relying only on the explicit cache
        // calls below.
        Chartboost.setAutoCacheAds(true);

    }

    public void RequestInterstitial()
    {
        // Skips the request when an interstitial is already cached for the default location.
        if(!Chartboost.hasInterstitial(CBLocation.Default))
            Chartboost.cacheInterstitial(CBLocation.Default);
    }

    public void ShowInterstitial()
    {       
        Chartboost.showInterstitial(CBLocation.Default);
    }

    public void RequestRewardedVideo()
    {
        // Unlike RequestInterstitial, this requests a cache without checking whether a video is
        // already held.
        Chartboost.cacheRewardedVideo(CBLocation.Default);
    }

    public void ShowRewardedVideo()
    {
        // Does nothing when no video is cached; Continue calls HasRewardedVideo first so the
        // player is not left waiting.
        if (Chartboost.hasRewardedVideo(CBLocation.Default))
        {
            Chartboost.showRewardedVideo(CBLocation.Default);
        }
    }

    public bool HasRewardedVideo()
    {
        return Chartboost.hasRewardedVideo(CBLocation.Default);
    }

    #region Callback handlers

    void didInitialize(bool status) {

    }

    void didFailToLoadInterstitial(CBLocation location, CBImpressionError error) {
    }

    /// <summary>
    /// Dismiss and close are both forwarded as OnAdClosing, so listeners cannot tell which one
    /// occurred.
    /// </summary>
    void didDismissInterstitial(CBLocation location) {
        EventManager.Instance.OnAdClosing.Invoke();
    }

    void didCloseInterstitial(CBLocation location) {
        EventManager.Instance.OnAdClosing.Invoke();
    }

    void didClickInterstitial(CBLocation location) {
                
    }

    void didCacheInterstitial(CBLocation location) {
    }

    /// <summary>
    /// The return value is the inspector flag showInterstitial, which the SDK consults before
    /// presenting an interstitial.
    /// </summary>
    bool shouldDisplayInterstitial(CBLocation location) {
       

        return showInterstitial;
    }

    /// <summary>
    /// Display of either ad type raises the same OnAdShowing event.
    /// </summary>
    void didDisplayInterstitial(CBLocation location) 
    {
        EventManager.Instance.OnAdShowing.Invoke();
    }

    void didFailToRecordClick (CBLocation location, CBClickError error) {

    }

    void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error) {
    }

    void didDismissRewardedVideo(CBLocation location) {
        EventManager.Instance.OnAdClosing.Invoke();
    }

    void didCloseRewardedVideo(CBLocation location) {
        EventManager.Instance.OnAdClosing.Invoke();
    }

    void didClickRewardedVideo(CBLocation location) {
       
    }

    void didCacheRewardedVideo(CBLocation location) {
    }

    /// <summary>
    /// Returns the inspector flag showRewardedVideo, consulted by the SDK before presenting a
    /// rewarded video.
    /// </summary>
    bool shouldDisplayRewardedVideo(CBLocation location) {
        return showRewardedVideo;
    }

    /// <summary>
    /// The reward amount is dropped; listeners such as Continue only learn that the video finished.
    /// </summary>
    void didCompleteRewardedVideo(CBLocation location, int reward) {
        EventManager.Instance.OnViedoRewardSuccessfuly.Invoke();
    }

    void didDisplayRewardedVideo(CBLocation location) 
    {
        EventManager.Instance.OnAdShowing.Invoke();
    }

    void didPauseClickForConfirmation() {

    }

    void willDisplayVideo(CBLocation location) {

    }

    // Track in-app purchases
    private void TrackIAP()
    {
        Debug.Log("TrackIAP");

        Chartboost.trackInAppGooglePlayPurchaseEvent("SampleItem", "TestPurchase", "0.99", "USD", "ProductID", "PurchaseData", "PurchaseSignature");
    }

    #endregion

}
