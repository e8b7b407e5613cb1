/*
 * Moves the racket by device tilt while a round runs and handles ball hits. OnGameStart calibrates
 * the accelerometer to the pose the player holds, and Update turns the calibrated reading into
 * clamped movement and tilts Racket toward two center points. Each ball hit kicks the ball up and,
 * during play, adds to the score and may fire OnLevelUp. OnLevelUp pauses movement until
 * OnNextLevelStart, and OnGameOver keeps the larger high score and pushes it to PlayFabManager.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RacketController : MonoBehaviour
{
    int score;
    public Text Text_Score;

    public Rigidbody Ball;
    public Text Text_HighScore;


    public float Speed;
    public GameObject CenterPointX, CenterPointZ;
    public GameObject Racket;

    Vector3 differenceX, differenceZ;

    public float MinX;
    public float MaxX;

    public float MinZ;
    public float MaxZ;


    //Accelerometer

    Vector3 DefaultPos;

    bool isGameStarted;

    float TranslateX, TranslateZ;

    float OldTranslateX, OldTranslateZ;

    private Vector3 wantedDeadZone = Vector3.zero;

    private Vector3 _InputDir;

    Matrix4x4 calibrationMatrix;

    UnityAction<bool> onGameStart;
    UnityAction onGameOver, onNextLevelStart, onLevelUp;


    void Start()
    {

        // The starting height is kept so that Update can pin y to it after each move.
        DefaultPos = this.transform.position;

        EventManager.Instance.OnGameStart.AddListener(onGameStart = (bool isResume) =>
        {
            // Calibration runs before isGameStarted is set, so Update never reads the matrix
            // before it is calibrated.
            calibrateAccelerometer();
            _InputDir = GetAccelerometer(Input.acceleration);
            TranslateX = _InputDir.x;
            TranslateZ = _InputDir.y;
            // A resume keeps the running score; a fresh start resets it.
            if (!isResume)
            {
                score = 0;
                Text_Score.text = "00";
            }

            isGameStarted = true;
        });

        EventManager.Instance.OnGameOver.AddListener(onGameOver = () =>
        {
            isGameStarted = false;
            // The stored high score only ever rises; PlayFabManager ignores the stat push until it
            // is logged in.
            if (score > GameDataManager.Instance.gameData.HighScore)
            {
                GameDataManager.Instance.gameData.HighScore = score;
            }
            PlayFabManager.Instance.UpdatePlayerStat(PlayFabManager.PlayFabStats.HighScore.ToString(), GameDataManager.Instance.gameData.HighScore);
            PlayFabManager.Instance.SendGameData();
            EventManager.Instance.OnGameDataUpdatedSuccessfuly.Invoke();
        });

        EventManager.Instance.OnNextLevelStart.AddListener(onNextLevelStart = () =>
        {
            isGameStarted = true;
        });

        EventManager.Instance.OnLevelUp.AddListener(onLevelUp = () =>
        {
            isGameStarted = false;
        });

    }

    /// <summary>
    /// The event hub outlives the scene, so the listeners added in Start are taken off it here.
    /// </summary>
    void OnDestroy()
    {
        EventManager.Instance.OnGameStart.RemoveListener(onGameStart);
        EventManager.Instance.OnGameOver.RemoveListener(onGameOver);
        EventManager.Instance.OnNextLevelStart.RemoveListener(onNextLevelStart);
        EventManager.Instance.OnLevelUp.RemoveListener(onLevelUp);
    }



    // Update is called once per frame
    void Update()
    {
        if (isGameStarted)
        {
            _InputDir = GetAccelerometer(Input.acceleration);
            TranslateX = _InputDir.x;
            TranslateZ = _InputDir.y;

            // Translate moves in local space; the device's x tilt moves the racket the opposite
            // way on x, and the device's y tilt drives z.
            transform.Translate(-TranslateX * Time.deltaTime * Speed, 0, TranslateZ*Time.deltaTime*Speed);

            transform.position = new Vector3(Mathf.Clamp(transform.position.x, MinX, MaxX), DefaultPos.y, (Mathf.Clamp(transform.position.z, MinZ, MaxZ)));

      
           
            differenceX = CenterPointX.transform.position - Racket.transform.position;
            differenceZ = CenterPointZ.transform.position - Racket.transform.position;
            float angleZ = Mathf.Atan2(differenceX.y, differenceX.x) * Mathf.Rad2Deg;
            // Each angle points at a center point within one plane. When CenterPointZ is straight
            // above the racket, differenceZ is (0, d, 0) and angleX is atan2(0, d) = 0.
            float angleX = Mathf.Atan2(differenceZ.z, differenceZ.y) * Mathf.Rad2Deg;

            Racket.transform.rotation = Quaternion.Euler(angleX, 0, angleZ + 90);
        }
    }



    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.tag.Equals("Ball")) 
        {
            SoundManager.Instance.PlayBallHit();
            EventManager.Instance.OnBallHitWithRacket.Invoke();
            AddForce();
            // The sound, the event and the impulse happen on every ball contact, but the score
            // grows only while a round runs, so hits during a level-up pause do not count.
            if (isGameStarted)
            {
                IncreaseScore();
            }
        }
    }

    void IncreaseScore()
    {
        score+=Star.Xp;
        if (score < 10)
        {
            // Scores below 10 get a leading zero, so 7 shows as "07".
            Text_Score.text = "0" + score.ToString();
        }
        else
        {
            Text_Score.text = score.ToString();
        }

        // Level-up fires when a step reaches or crosses a multiple of 15, so a double step from
        // 14 to 16 still levels up.
        if (score % 15 < Star.Xp)
        {
            EventManager.Instance.OnLevelUp.Invoke();
        }
    }

    void AddForce()
    {
        // The impulse always points straight up in world space with strength 1, whatever the
        // direction of contact.
        Ball.AddForce(Vector3.up * 1f, ForceMode.Impulse);
    }

    private Vector3 GetAccelerometer(Vector3 accelerator)
    {
        return calibrationMatrix.MultiplyVector(accelerator);
    }

    public void calibrateAccelerometer()
    {
        wantedDeadZone = Input.acceleration;
        // The rotation takes (0, 0, -1), the reading of a device lying flat and face up, to the
        // current reading, and its inverse maps the current reading back to it. Held flat, the
        // reading is about (0, 0, -1), so the matrix is about the identity.
        Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0f, 0f, -1f), wantedDeadZone);
        Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, rotateQuaternion, new Vector3(1f, 1f, 1f));
        calibrationMatrix = matrix.inverse;
    }
}
