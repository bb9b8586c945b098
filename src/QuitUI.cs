/*
 * Persistent quit-confirmation handler: Escape either hands exit to the pay manager's own dialog,
 * or shows the Quit panel, pauses the game and opens the exit_game ad, and Cancel hides the panel
 * and resumes time. Start toggles the G_GengDuoJingCai objects by channel. Only when
 * SignatureVerify passes does it enable keys, open the banner and attach the button listeners.
 * PlayerPrefs are flushed on pause, on focus change and on quit.
 */
using UnityEngine;
using UnityEngine.UI;
using Obdatec.Extend;

public class QuitUI : MonoBehaviour
{
    public GameObject Quit;
    public Button Affirm;
    public Button Cancel;
    
    public Button UserAgreement;
    public Button PrivacyPolicy;

    public GameObject G_GengDuoJingCai;
    public GameObject G_GengDuoJingCai1;

    /// <summary>
    /// True while the Quit panel is open; keeps repeated Escape presses from reopening it and
    /// stacking ads.
    /// </summary>
    bool IsQuit;


    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
    // Start is called before the first frame update
    void Start()
    {

        Debug.Log("检查到当前渠道：" + MonoSingleton<Obdatec.CoreManager, Obdatec.CoreBase>.Instance.GetChannel());


        if (MonoSingleton<Obdatec.CoreManager, Obdatec.CoreBase>.Instance.GetChannel() == "oppo")
        {
            G_GengDuoJingCai.SetActive(true);
            G_GengDuoJingCai1.SetActive(true);
        }
        else
        {
            G_GengDuoJingCai.SetActive(false);
            G_GengDuoJingCai1.SetActive(false);
        }


        // On failure Start returns here, so no button listener below is attached and the panel's
        // buttons do nothing.
        if (!SignatureVerify.IsCorrect())
        {
            Debug.Log("@@@@@@@@@@@@@@@@@ SignatureVerify Is NOT Correct");
            return;
        }

        MonoSingleton<Obdatec.ToolManager, Obdatec.ToolBase>.Instance.SetKeyEnable();
        MonoSingleton<Obdatec.ADManager, Obdatec.ADBase>.Instance.OpenAd("banner", null);
        Debug.Log("退出ui界面开始");
        Affirm.onClick.AddListener(AffirmBut);
        Cancel.onClick.AddListener(CancelBut);

        if (UserAgreement)
            UserAgreement.onClick.AddListener(UserAgreementBut);
        if (PrivacyPolicy)
            PrivacyPolicy.onClick.AddListener(PrivacyPolicyBut);
    }



    void UserAgreementBut()
    {
        Debug.Log("用户");
        MonoSingleton<Obdatec.CoreManager, Obdatec.CoreBase>.Instance.OpenUserAgreement();
    }

    void PrivacyPolicyBut()
    {
        Debug.Log("隐私");
        MonoSingleton<Obdatec.CoreManager, Obdatec.CoreBase>.Instance.OpenPrivacyPolicy();
    }


    void AffirmBut()
    {
        Debug.Log("确定");
        MonoSingleton<Obdatec.ToolManager, Obdatec.ToolBase>.Instance.ApplicationExit();
    }


    void CancelBut()
    {
        Debug.Log("取消");
        Quit.SetActive(false);
        IsQuit = false;
        // Undoes the pause set when the panel opened; without it the game stays frozen at
        // timeScale 0.
        Time.timeScale = 1;
    }



    private void Update()
    {


        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (MonoSingleton<Obdatec.PayManager, Obdatec.PayBase>.Instance.IsSupportExit())
            {
                MonoSingleton<Obdatec.PayManager, Obdatec.PayBase>.Instance.OpenExitGame();
            }
            else if (!IsQuit)
            {
                // Data is saved before the panel opens because Affirm exits the application
                // directly.
                PlayerPrefs.Save(); //保存数据
                MonoSingleton<Obdatec.ADManager, Obdatec.ADBase>.Instance.OpenAd("exit_game", null);// 打开插屏
                MonoSingleton<Obdatec.ADManager, Obdatec.ADBase>.Instance.CloseAd("yuans");// 关闭原生
                IsQuit = true;
                Quit.SetActive(true);
                Time.timeScale = 0;
            }

        }


    }
    public void GengDuoJingCai()
    {
        Debug.Log("更多精彩");
        MonoSingleton<Obdatec.PayManager, Obdatec.PayBase>.Instance.OpenMoreGame();
    }
    private void OnApplicationPause(bool pause)
    {
        PlayerPrefs.Save();
    }

    private void OnApplicationQuit()
    {
        PlayerPrefs.Save(); 
    }

    /// <summary>
    /// Runs on both gaining and losing focus, so prefs are written each time the app moves in or
    /// out of the foreground.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        PlayerPrefs.Save();
    }
}
