/*
 * A pickup that spins constantly and, on its first contact with the ball, shrinks away, flags a
 * boost and plays a sound. It then sets normal game speed for five real-time seconds before
 * restoring the previous time scale.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Clock : MonoBehaviour
{
    private float currentTimeScale;
    private void Start()
    {
        // Updating with timeScale ignored keeps the spin rate the same at any game speed.
        gameObject.transform.DOLocalRotate(new Vector3(0f, 10f, 0f), 0.2f)
            .SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed, true);
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag.Equals("Ball"))
        {
            if (gameObject.transform.localScale.x > 0)
            {
                BoostManager.IsTriggered = true;
                SoundManager.Instance.PlayStar();
                gameObject.transform.DOScale(0, 0.2f);
                currentTimeScale = Time.timeScale;
                Time.timeScale = 1f;
                StartCoroutine(ResetToCurrentTime());
            }
        }
    }
    IEnumerator ResetToCurrentTime()
    {
        // Realtime wait, so the five seconds are not stretched or shortened by the time scale.
        yield return new WaitForSecondsRealtime(5f);
        Time.timeScale = currentTimeScale;
    }
}
