/*
 * A spinning pickup that, on first ball contact, shrinks away, flags a boost, plays the coin
 * sound, adds one coin to the shared game data and refreshes the coin label.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Coin : MonoBehaviour
{
    public Text Txt_Coins;
    public GameObject Img_Coins;
    private void Start()
    {
        gameObject.transform.DOLocalRotate(new Vector3(10f, 0f, 0f), 0.5f)
            .SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed, true);
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag.Equals("Ball"))
        {
            // Once the shrink tween reaches zero scale, further contacts are ignored.
            if(gameObject.transform.localScale.x>0)
            {
                BoostManager.IsTriggered = true;
                SoundManager.Instance.PlayCoins();
                gameObject.transform.DOScale(0, 0.2f);
                GameDataManager.Instance.gameData.Coins++;
                Txt_Coins.text = GameDataManager.Instance.gameData.Coins.ToString();
            }
        }
    }
}
