/*
 * Spins a collectible star; when the ball touches it, a shared static multiplier becomes 2 for
 * five real-time seconds while a 2X image is shown.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class Star : MonoBehaviour {

    /// <summary>
    /// Static, so every star shares one value, and it is set back to 1 only by the coroutine.
    /// </summary>
    public static int Xp = 1;
    public GameObject img_2X;
	void Start () {
        this.gameObject.transform.DOLocalRotate(new Vector3(0, 10, 0), 0.2f).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed, true); 
	}
    void OnTriggerEnter(Collider other)
    {
       
        // Checking for Xp 1 blocks a second pickup while a boost is running.
        if (other.gameObject.tag.Equals("Ball") && Xp==1)
        {
            // A star that has already been scaled to zero is ignored.
            if (this.gameObject.transform.localScale.x > 0)
            {
                SoundManager.Instance.PlayStar();
                BoostManager.IsTriggered = true;
                Xp = 2;           
                this.gameObject.transform.DOScale(0, 0.2f);
                img_2X.transform.localScale = Vector3.zero;
                img_2X.transform.DOScale(new Vector3(-1,1,1), 0.5f).SetEase(Ease.OutBack).SetUpdate(UpdateType.Fixed, true);
                StartCoroutine(ResetXp());
            } 
        }
    }
    IEnumerator ResetXp()
    {
        // Real-time waiting keeps the five seconds unchanged by Time.timeScale.
        yield return new WaitForSecondsRealtime(5);
        Xp = 1;
        img_2X.transform.DOScale(0, 0.3f).SetEase(Ease.InBack).SetUpdate(UpdateType.Fixed, true);
    }

}
