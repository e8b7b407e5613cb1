/*
 * Plays a hit particle just below the ball whenever it hits the racket. On each level-up it gives
 * the racket and ball materials new random colours.
 */
using UnityEngine;
using UnityEngine.Events;

public class EffectManager : MonoBehaviour {
    public ParticleSystem HitParticle;

    public GameObject Ball;
    public GameObject Racket;

    public Material Racket_Material;
    public Material Ball_Material;
    UnityAction onBallHitWithRacket, onLevelUp;
    // Use this for initialization
    void Start () {
        
        EventManager.Instance.OnBallHitWithRacket.AddListener(onBallHitWithRacket = () => {

            // Offsets the effect slightly below the ball's centre.
            HitParticle.gameObject.transform.position = new Vector3(Ball.transform.position.x, Ball.transform.position.y - 0.0979588f, Ball.transform.position.z);
            HitParticle.gameObject.SetActive(true);
            HitParticle.Play();

        });
        EventManager.Instance.OnLevelUp.AddListener(onLevelUp = ()=>
        {
            // Any hue at full saturation, brightness between 0.5 and 1, fully opaque; every
            // renderer sharing these materials changes colour.
            Racket_Material.color= Random.ColorHSV(0,1,1,1,0.5f,1,1,1);
            Ball_Material.color = Random.ColorHSV(0, 1, 1, 1, 0.5f, 1, 1, 1);
        });
    }

    /// <summary>
    /// The event hub outlives the scene, so the listeners added in Start are taken off it here.
    /// </summary>
    void OnDestroy()
    {
        EventManager.Instance.OnBallHitWithRacket.RemoveListener(onBallHitWithRacket);
        EventManager.Instance.OnLevelUp.RemoveListener(onLevelUp);
    }
}
