using TMPro;
using UnityEngine;

public static class Common
{
    public const int LETTER_ZORDER = 10;
    // Columns of background tiles across the screen.
    public const int NUM_DIV = 5;
    // Fractions: a grid cell's sprite fills CELL_SCALE of its slot, a preview letter steps
    // SHOW_L_SC of a circle letter's width, a fill letter is drawn at FILL_SCALE.
    public const float CELL_SCALE = 0.9f;
    public const float SHOW_L_SC = 0.6f;
    public const float FILL_SCALE = 0.9f;
    // Fractions of the screen height: the preview row sits between the circle (centred at 29%)
    // and the grid band (56% to 98%).
    public const float MIDDLE_Y = 0.5f;
    public const float TOP_Y = 0.98f;
    public const float BOT_Y = 0.56f;

    public const int COIN_HINT = 20;
    public const int COIN_BONUS = 10;
    public const int COIN_EXTRA_BONUS = 2;

    public static readonly Color32 whiteColor = new Color32(255, 255, 255, 255);
    public static readonly Color32 normalColor = new Color32(60, 60, 60, 255);

    public static readonly string[] alphaStrs = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };

    public static readonly string[] praiseStrs = { "Good !", "Great !", "Awesome !", "Excellent !", "Amazing !" };

    // The level packs under Resources: "<dir><level>" is a grid, "<dir>w" the words of each level.
    public static readonly string[] DIRS = { "Levels/Starter/" };

    public const string KEY_COIN = "coin";
    public const string KEY_CURR_LEVEL = "curr_level";
    public const string KEY_CURR_TYPE = "curr_type";
    public const string KEY_CURR_TITLE = "curr_title";
    public const string KEY_CURR_MAX_LEVEL = "curr_max_level";
    // The furthest level reached in each pack of DIRS.
    public static readonly string[] KEY_MAX_REACH_ARR = { "max_reach_0" };

    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public static void SetInt(string key, int vl)
    {
        PlayerPrefs.SetInt(key, vl);
    }

    public static string GetStr(string key)
    {
        return PlayerPrefs.GetString(key);
    }

    /// <summary>
    /// A random int from min to max, max excluded.
    /// </summary>
    public static int RndInt(int min, int max)
    {
        return Random.Range(min, max);
    }

    /// <summary>
    /// Instantiates the prefab at pos, turned rotation degrees, with the text of its TextMeshPro
    /// (where it has one), a uniform scale and the sorting order of its sprite.
    /// </summary>
    public static GameObject InstGO(GameObject prefab, Vector2 pos, float rotation = 0, string txt = "", float sc = 1, int zOrder = 0)
    {
        GameObject inst = Object.Instantiate(prefab, pos, Quaternion.Euler(0, 0, rotation));

        TextMeshPro tmp = inst.GetComponentInChildren<TextMeshPro>();
        if (tmp != null)
        {
            tmp.text = txt;
        }

        inst.transform.localScale = new Vector3(sc, sc, sc);

        SpriteRenderer sr = inst.GetComponent<SpriteRenderer>();
        if (sr != null)
        {
            sr.sortingOrder = zOrder;
        }

        return inst;
    }

    /// <summary>
    /// Tiles the screen with the prefab behind everything: numDiv square tiles across, rows up to
    /// the top.
    /// </summary>
    public static void ShowTxtBg(int numDiv, GameObject prefab)
    {
        float w = Screen.width / (float)numDiv;
        float sc = w / prefab.GetComponent<SpriteRenderer>().sprite.rect.width;

        for (int i = 0; i * w < Screen.height; i++)
        {
            for (int j = 0; j < numDiv; j++)
            {
                InstGO(prefab, Camera.main.ScreenToWorldPoint(new Vector2((j + 0.5f) * w, (i + 0.5f) * w)), sc: sc);
            }
        }
    }

    // The scene holds no sound clips (art and sound are not part of this source), so these play
    // nothing.
    public static void TouchSound()
    {
    }

    public static void ScoreSound()
    {
    }

    public static void ShowBanner()
    {
        AdService.Request("banner");
    }

    public static void HideBanner()
    {
        AdService.Request("hide banner");
    }

    public static void ShowAds()
    {
        AdService.Request("interstitial");
    }

    /// <summary>
    /// Sets the rewarded video's reward: GameScene.RewardSuccess.
    /// </summary>
    public static void CreateAds()
    {
        AdService.onRewarded = () => GameScene.Inst.RewardSuccess();
    }

    public static void ShowRewardedVideo()
    {
        AdService.ShowRewardedVideo();
    }
}
