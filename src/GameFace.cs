using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD over GameScene: the coin balance, the hint button, the video offer and the result board.
/// The scene assigns the fields, and its buttons call the Btn methods.
/// </summary>
public class GameFace : MonoBehaviour
{
    public GameObject coinIcon;
    public Text txtCoin;
    public GameObject shownImg;
    public GameObject txtSlide;
    public GameObject bgCoin;
    public GameObject btnHint;

    public GameObject canvasVideo;

    public GameObject canvasResult;
    public Text txtLevel;
    public Text txtCoinBonus;
    public Image imgCoinIcon;

    public static GameFace Inst;

    private void Awake()
    {
        if (Inst == null)
        {
            Inst = this;
        }
        else
        {
            if (Inst != this)
                Destroy(this.gameObject);
        }
    }

    public void SetTxtCoin(string s)
    {
        txtCoin.text = s;
    }

    public void SetShownImgVisible(bool b)
    {
        shownImg.SetActive(b);
    }

    public void SetTxtSlideVisible(bool b)
    {
        txtSlide.SetActive(b);
    }

    public void SetBgCoinVisible(bool b)
    {
        bgCoin.SetActive(b);
    }

    public void SetBtnHintVisible(bool b)
    {
        btnHint.SetActive(b);
    }

    public void SetCanvasResultVisible(bool b)
    {
        canvasResult.SetActive(b);
    }

    public void SetTxtLevel(string s)
    {
        txtLevel.text = s;
    }

    /// <summary>
    /// Hint button: with at least COIN_HINT coins GameScene reveals a cell and charges them; with
    /// fewer the video offer opens, and touch stays off while it is open.
    /// </summary>
    public void BtnHint()
    {
        if (Common.GetInt(Common.KEY_COIN) >= Common.COIN_HINT)
        {
            GameScene.Inst.Hint();
        }
        else
        {
            canvasVideo.SetActive(true);
            GameScene.Inst.SetTouchToggle(false);
        }
    }

    /// <summary>
    /// Video offer's watch button: its reward reaches GameScene.RewardSuccess, which calls WatchVidDone.
    /// </summary>
    public void BtnWatch()
    {
        Common.ShowRewardedVideo();
    }

    public void BtnClose()
    {
        canvasVideo.SetActive(false);
        GameScene.Inst.SetTouchToggle(true);
    }

    public void WatchVidDone()
    {
        canvasVideo.SetActive(false);
    }
}
