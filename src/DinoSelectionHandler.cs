/*
 * Drives the dinosaur selection screen. SelectedDinoNumber is a 1-based index into the unlock
 * flags, prices, detail entries and camera spots. NextDino and PrevDino keep it between 1 and 9,
 * and each move calls CheckDinosAvailability, which shows one action button and refreshes the
 * stats board and camera target. Update then eases the camera toward that target every frame.
 * Selecting stores the choice and heads to the gameplay scene through the loading scene. Buying or
 * a successful share sets the dino's unlock flag and refreshes the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DinoSelectionHandler : MonoBehaviour
{
    public static DinoSelectionHandler Instance;
    /// <summary>
    /// 1-based: every array access subtracts one, so dino 1 reads element 0.
    /// </summary>
    int SelectedDinoNumber = 1;

    public PageAnimation ShopPage, DiscountPage;



    public Transform CameraTransform;
    public Transform[] DinoCamPositions;
    Transform CurrentDino;

    [Header("Dino Selection Propeties")]
    public GameObject SelectButton;
    public GameObject BuyButton;

    public GameObject ShareButton;
    public GameObject WatchVideoButton;
    public Text WatchVedioText;
    public Text DinoCostText;
    public Text DinoNameText;
    public Text AttackText, LifeText, SpeedText;
    public Text DinoDetails;
    public Text CashText;
    [SerializeField]
    AudioSource audioSource;
    [SerializeField]
    DinosaurDetailsObject dinosaurDetailsHolder;
    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    // Use this for initialization
    void Start()
    {
        // Restores the last picked dino, so the screen reopens on it.
        SelectedDinoNumber = StaticVariables.Instance.LastSelectedDino;
        CheckDinosAvailability();
        // Runs after OnEnable has already subscribed CoinsTextUpdate to cashUpdate.
        StaticVariables.UpdateCash();
    }

    void OnEnable()
    {
        // Paired with the unsubscribe in OnDisable, so a disabled screen leaves no handler on the
        // static event.
        StaticVariables.cashUpdate += CoinsTextUpdate;
    }

    void OnDisable()
    {
        StaticVariables.cashUpdate -= CoinsTextUpdate;
    }

    void CoinsTextUpdate()
    {
        // This guard lets the handler run even when no label is assigned.
        if (CashText)
            CashText.text = StaticVariables.Instance.GetCoins.ToString();
    }

    void DisableAllButtons()
    {
        SelectButton.SetActive(false);
        BuyButton.SetActive(false);
        ShareButton.SetActive(false);
        WatchVideoButton.SetActive(false);
    }

    public void CheckDinosAvailability()
    {
        DisableAllButtons();
        // A flag of 1 means unlocked. A locked dino 2 is unlocked by sharing, and every other
        // locked dino by buying.
        if (GameDataHandler.Instance.GameData.DinoUnlockSystem[SelectedDinoNumber - 1] != 1)
        {
            switch (SelectedDinoNumber)
            {
                case 2:
                    ShareButton.SetActive(true);
                    break;
                default:
                    BuyButton.SetActive(true);
                    break;
            }
        }
        else
        {
            SelectButton.SetActive(true);
        }

        SetDetailsOnBoard();
    }

    void SetDetailsOnBoard()
    {
        DinoCostText.text = StaticVariables.Instance.DinoPrices[SelectedDinoNumber - 1].ToString();
        DinoNameText.text = dinosaurDetailsHolder.dinosaurDetails[SelectedDinoNumber - 1].DinoName;
        AttackText.text = dinosaurDetailsHolder.dinosaurDetails[SelectedDinoNumber - 1].AttackValue.ToString();
        LifeText.text = dinosaurDetailsHolder.dinosaurDetails[SelectedDinoNumber - 1].LifeSpanValue.ToString();
        SpeedText.text = dinosaurDetailsHolder.dinosaurDetails[SelectedDinoNumber - 1].SpeedValue.ToString();
        DinoDetails.text = dinosaurDetailsHolder.dinosaurDetails[SelectedDinoNumber - 1].DinoDetails.ToString();
        // Update chases this transform, so the camera only moves once it is set.
        CurrentDino = DinoCamPositions[SelectedDinoNumber - 1];
    }

    public void SelectDino()
    {
        StaticVariables.Instance.SelectedDino = SelectedDinoNumber;
        StaticVariables.Instance.LastSelectedDino = SelectedDinoNumber;

        // The loading scene is opened with NextSceneToLoad already naming the gameplay scene.
        StaticVariables.NextSceneToLoad = StaticVariables.Instance.ReturnGamePlayScene;
        SceneManager.LoadScene(SceneNames.Loading);
    }

    public void Buy()
    {
        // Coins equal to the price are enough, e.g. 2000 coins buy a 2000-cost dino and leave 0.
        if (StaticVariables.Instance.GetCoins >= StaticVariables.Instance.DinoPrices[SelectedDinoNumber - 1])
        {
            StaticVariables.Instance.DeductCash(StaticVariables.Instance.DinoPrices[SelectedDinoNumber - 1]);
            GameDataHandler.Instance.GameData.DinoUnlockSystem[SelectedDinoNumber - 1] = 1;
            CheckDinosAvailability();
        }
        else
        {
            // Too few coins opens the shop page instead.
            ShopPage.Open(false);
        }
    }
    public void FShareClick()
    {
        FacebookHandler.Instance.Login(FacebookHandler.SignIn.SHARETOUNLOCK);
    }

    public void ShareSuccess()
    {
        GooglePlayGamesHandler.Instance.ReportProgress("YOUR_ACHIEVEMENT_ID_SHARE", 100f);
        // Called back after a share and unlocks whichever dino is on screen at that moment.
        GameDataHandler.Instance.GameData.DinoUnlockSystem[SelectedDinoNumber - 1] = 1;
        CheckDinosAvailability();

    }

    public void NextDino()
    {
        // The upper bound of 9 expects nine entries in each per-dino array.
        if (SelectedDinoNumber >= 9)
            return;

        SelectedDinoNumber++;
        CheckDinosAvailability();
        PlaySwooshSound();
    }

    public void PrevDino()
    {
        if (SelectedDinoNumber <= 1)
            return;

        SelectedDinoNumber--;
        CheckDinosAvailability();
        PlaySwooshSound();
    }


    public void FreeCash()
    {
        PluginManager.Instance.ShowRewardedVideoAd(0, "FreeCash");
    }

    public void GoToHome()
    {
        StaticVariables.NextSceneToLoad = SceneNames.Menu;
        SceneManager.LoadScene(SceneNames.Loading);
    }

    void PlaySwooshSound()
    {
        // A random pitch between 0.75 and 1.25 keeps repeated swooshes from sounding the same.
        audioSource.pitch = Random.Range(0.75f, 1.25f);
        audioSource.Play();
    }

    void Update()
    {
        // Each frame closes a share of the remaining gap equal to deltaTime * 2, about 3.3% at 60
        // fps, so motion eases out instead of moving at a fixed speed.
        CameraTransform.position = Vector3.Lerp(CameraTransform.position, CurrentDino.position, Time.deltaTime * 2f);
        CameraTransform.rotation = Quaternion.Slerp(CameraTransform.rotation, CurrentDino.rotation, Time.deltaTime * 2f);
    }
}
