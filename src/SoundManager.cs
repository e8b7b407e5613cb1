/*
 * Keeps a single audio object alive across scene loads and plays one-shot effect clips through its
 * first AudioSource while the second carries music. At Start it subscribes to EventManager events:
 * ad showing and closing mute and restore the global listener, while game over, level up and next
 * level start fade the music volume with DOTween. Other scripts reach it through the static
 * Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SoundManager : MonoBehaviour {

    [HideInInspector]
    public static SoundManager Instance;
    //sound effects
    public AudioClip BallHit;
    public AudioClip BallBounce;

    public AudioClip Click;
    public AudioClip Levelup;
    public AudioClip Swish;

    public AudioClip Coins, Star;
    [HideInInspector]
    public AudioSource SourceEffect, SourceMusic;
    /// <summary>
    /// The first instance claims Instance and later duplicates destroy their own game object.
    /// </summary>
    void Awake()
    {
        if (Instance == null) Instance = this;
        if (Instance != this) DestroyObject(this.gameObject);
        DontDestroyOnLoad(this.gameObject);
    }
    void Start () {
        EventManager.Instance.OnAdShowing.AddListener(() =>
         {
             AudioListener.volume = 0f;
         });
        EventManager.Instance.OnAdClosing.AddListener(() =>
        {
            AudioListener.volume = 1f;
        });
        // The object needs at least two AudioSource components, and their order decides which one
        // plays effects and which plays music.
        SourceEffect = GetComponents<AudioSource>()[0];
        SourceMusic = GetComponents<AudioSource>()[1];
        EventManager.Instance.OnGameOver.AddListener(() =>
         {
             // Waits one second, then raises music to full volume over half a second.
             SourceMusic.DOFade(1f, .5f).SetDelay(1f);
         });
        EventManager.Instance.OnLevelUp.AddListener(() =>
       {
           // A zero duration drops the music to 0.1 at once.
           SourceMusic.DOFade(0.1f, 0f);
       });
        EventManager.Instance.OnNextLevelStart.AddListener(() =>
        {
            SourceMusic.DOFade(0.4f, .3f);
        });
    }
    //sound effects
    public void PlayCoins()
    {
        SourceEffect.PlayOneShot(Coins);
        
    }
    public void PlayStar()
    {
        SourceEffect.PlayOneShot(Star);
    }
    public void PlayBallHit()
    {
        SourceEffect.PlayOneShot(BallHit);
    }
    public void PlaySwishSound()
    {
        SourceEffect.PlayOneShot(Swish);

    }
    public void PlayBallBounce()
    {
        SourceEffect.PlayOneShot(BallBounce);
    }
    public void PlayButtonClickSound()
    {
        SourceEffect.PlayOneShot(Click);

    }
    public void PlayLevelupSound()
    {
        SourceEffect.PlayOneShot(Levelup);

    }
    /// <summary>
    /// Turning a source off this way stops its playback until it is toggled back on.
    /// </summary>
    public void ToogleEffect()
    {
        SourceEffect.enabled = !SourceEffect.enabled;
    }
    public void ToogleMusic()
    {
        SourceMusic.enabled = !SourceMusic.enabled;
    }


}
