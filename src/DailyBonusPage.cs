/*
 * Runs a daily login reward popup with seven cash slots. On Start it reads the saved claim time,
 * picks the one claim button to enable and decides whether the page should show. Five seconds
 * later Open shows either the welcome bonus page, if that bonus was never taken, or this page.
 * Claiming saves the current time as the new reference, pays that slot's cash and hides the page.
 * The day counter itself moves forward in CheckDailyBonus, not when the player claims.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusPage : MonoBehaviour
{
    private static DailyBonusPage _instance;

    public Text[] DailyBonusPriceText;
    /// <summary>
    /// Cash per slot. DailyBonusPriceText and claim indices read it by position, so neither may go
    /// past seven entries.
    /// </summary>
    int[] DailyCashAmount = { 500, 1000, 1500, 2000, 2500, 3000, 3500 };

    public Button[] ClaimButtons;
    public Text[] DayText;
    System.DateTime lasttime;


    public ScrollRect ContentRect;
    public PageAnimation WelcomeBonusPage;
    public static DailyBonusPage Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<DailyBonusPage>();

            return _instance;
        }
    }
    void Start()
    {
        _instance = this;
        CheckDailyBonus();
        Invoke("Open", 5f);
    }

    bool openThis;
    public void Open()
    {
        // A zero flag means the welcome bonus was never taken. It takes priority, and the daily
        // page is not opened in the same call.
        if (GameDataHandler.Instance.GameData.WelcomeBonusPopup == 0)
        {
            this.WelcomeBonusPage.Open(false);
            return;
        }
        // openThis was set by CheckDailyBonus during Start.
        if (openThis)
            this.GetComponent<PageAnimation>().Open(false);
    }
    public void WelcomeBonusClick() {
        GameDataHandler.Instance.GameData.WelcomeBonusPopup = 1;
        StaticVariables.Instance.AddCash(1000);
    }
    public void Close()
    {
        this.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        AnimateButtons();
    }

    void AnimateButtons()
    {
        for (int i = 0; i < ClaimButtons.Length; i++)
        {
            iTween.ScaleFrom(ClaimButtons[i].gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f, "easeType", iTween.EaseType.spring));
        }
    }

    void SetDetails()
    {
        for (int i = 0; i < DailyBonusPriceText.Length; i++)
        {
            DailyBonusPriceText[i].text = DailyCashAmount[i].ToString();
        }

        for (int i = 0; i < DayText.Length; i++)
        {
            // Only the last label gets a plus sign, e.g. six labels read DAY 1 … DAY 5, DAY 6+.
            if (i >= DayText.Length - 1)
            {
                DayText[i].text = "DAY " + (i + 1) + "+";
            }
            else
            {
                DayText[i].text = "DAY " + (i + 1);
            }
        }

    }

    void SetClaimButton(int index)
    {
        // Exactly one claim button stays interactable afterwards. index must be within
        // ClaimButtons.
        for (int i = 0; i < ClaimButtons.Length; i++)
        {
            ClaimButtons[i].interactable = false;
        }

        ClaimButtons[index].interactable = true;

        SetDetails();
    }

    public void StartTimer()
    {
        lasttime = System.DateTime.Now;
        // Stored as text, which GetFromLastTimer reads back with DateTime.Parse.
        GameDataHandler.Instance.GameData.DailyBonusTime = lasttime.ToString();
    }

    public System.TimeSpan GetFromLastTimer()
    {
        // A zero span is returned when no time is saved, and CheckDailyBonus treats that as a
        // first visit.
        System.TimeSpan diff = new System.TimeSpan();

        if (GameDataHandler.Instance.GameData.DailyBonusTime != string.Empty)
        {
            Debug.Log(GameDataHandler.Instance.GameData.DailyBonusTime + " :: Time");
            System.DateTime oldDate = System.DateTime.Parse(GameDataHandler.Instance.GameData.DailyBonusTime);
            diff = System.DateTime.Now - oldDate;

        }
        else
        {
            print("Not saved time..");
        }

        return diff;
    }

    public void CheckDailyBonus()
    {
        System.TimeSpan _time;

        _time = GetFromLastTimer();

        // Once the counter reaches six, each later day keeps it at six and offers slot 5 again.
        if (GameDataHandler.Instance.GameData.DailyBonusDayCount >= 6)
        {
            if (_time.Days >= 1)
            {
                GameDataHandler.Instance.GameData.DailyBonusDayCount = 6;
                SetClaimButton(5);
                openThis = true;
                return;
            }
        }



        // An all-zero span comes from the empty-save path, so this starts the cycle at slot 0 with
        // a count of 1.
        if (_time.Minutes == 0 && _time.Seconds == 0 && _time.Hours == 0 && _time.Days == 0)
        {
            GameDataHandler.Instance.GameData.DailyBonusDayCount = 1;
            SetClaimButton(0);
            openThis = true;
        }
        else if (_time.Days >= 1)
        {
            // The count doubles as the next slot index. After slot 0 the count is 1, so a day
            // later slot 1 is enabled and the count becomes 2.
            int index = GameDataHandler.Instance.GameData.DailyBonusDayCount;
            Debug.Log("Day Index" + index);
            GameDataHandler.Instance.GameData.DailyBonusDayCount = index + 1;
            SetClaimButton(index);
            openThis = true;
        }
        else
        {
            // Less than one full day has passed since the last claim, so the page is hidden and
            // Open will not show it.
            Close();
            openThis = false;
        }
    }

    public void ClaimButtonClick(int index)
    {
        // Restarting the timer here means the next claim must wait at least one whole day from
        // now.
        StartTimer();
        StaticVariables.Instance.AddCash(DailyCashAmount[index]);
        ClaimButtons[index].interactable = false;
        Close();
    }
}
