/*
 * Plays the game end to end through SceneHost: a test opens a level, feeds it drags or button
 * commands, then steps time with Run so the scene's timed steps finish before the checks read the
 * grid, letter sprites, shown texts, prefs and ad log. PlayerPrefs, AdService.Requests and
 * Common.DIRS are static and shared, so the constructor resets the first two for each test and
 * parallel runs are turned off.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of shared/jobs.md, each on level 1 of the pack (STAR, SAT, ART, TAR; coins on
/// the R of ART and of TAR) from empty prefs, played through SceneHost as the player plays it.
/// </summary>
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own empty temporary prefs
    /// file.
    /// </summary>
    readonly string prefs = Path.GetTempFileName();

    public GameTests()
    {
        PlayerPrefs.Open(prefs);
        AdService.Requests.Clear();
    }

    /// <summary>
    /// With -1 the scene picks the level from the stored reach: reach 0 on empty prefs opens level
    /// 1, reach 1 opens level 2 and reach 2 opens level 3. Run(1) lets the opening steps finish
    /// before any check.
    /// </summary>
    static SceneHost Open(int level = -1)
    {
        SceneHost host = new SceneHost(level);
        host.Run(1);
        return host;
    }

    /// <summary>
    /// Running 3 after each release lets that word's reveal, praise and payment finish before the
    /// next drag starts.
    /// </summary>
    static void Play(SceneHost host, params string[] words)
    {
        foreach (string w in words)
        {
            host.Drag(w);
            host.Run(3);
        }
    }

    static Sprite SpriteOf(GameObject go) => go.GetComponent<SpriteRenderer>().sprite;

    static int Coins() => Common.GetInt(Common.KEY_COIN);

    [Fact]
    public void LevelOpensWithGridCircleCoinsBackgroundAndBanner()
    {
        SceneHost host = Open();

        // In a Grid row a letter is a shown cell, '_' a hidden cell, '$' a hidden cell holding a
        // coin and a space no cell; the two '$' are the R of ART and the R of TAR.
        Assert.Equal(new[] { "S___ ", "_ $  ", "_ __$" }, host.Grid());
        Assert.Equal("ARST", string.Concat(host.CircleLetters().Select(l => l.GetComponentInChildren<TextMeshPro>().text).OrderBy(s => s)));
        Assert.Equal("0", host.face.txtCoin.text);
        Assert.Contains(Object.FindObjectsOfType<SpriteRenderer>(), sr => sr.gameObject.name == "bgTxt(Clone)");
        Assert.Equal(new[] { "banner" }, AdService.Requests);
    }

    [Fact]
    public void DragPressesEachLetterOnceDrawsLinesAndShowsPreview()
    {
        SceneHost host = Open();
        host.Drag("STA", release: false);
        // With the button still held, the pointer goes back over S, which is already pressed; the
        // count of pressed letters and the preview show it is neither pressed again nor added to
        // the word.
        GameObject s = host.CircleLetters().First(l => l.GetComponentInChildren<TextMeshPro>().text == "S");
        Input.Move(Camera.main.WorldToScreenPoint(s.transform.position));
        host.Run(0.1f);

        Sprite pressed = SpriteOf(host.scene.bgLetterPressedPrefab);
        Assert.Equal(3, host.CircleLetters().Count(l => SpriteOf(l) == pressed));
        Assert.Equal(3, Enumerable.Range(0, 3).Count(i => host.scene.lineRens.transform.GetChild(i).GetComponent<LineRenderer>().positionCount == 2));
        var preview = Object.FindObjectsOfType<TextMeshPro>().Where(t => t.transform.parent.gameObject.name == "letter(Clone)");
        Assert.Equal("STA", string.Concat(preview.OrderBy(t => t.transform.position.x).Select(t => t.text)));
    }

    [Fact]
    public void ListedWordRevealsItsCellsPraisesAndPaysItsCoin()
    {
        SceneHost host = Open();
        Play(host, "TAR");

        Assert.Equal(new[] { "S___ ", "_ $  ", "_ TAR" }, host.Grid());
        Assert.Contains(host.texts, Common.praiseStrs.Contains);
        // TAR uncovers the R cell that holds a coin, so it pays exactly one.
        Assert.Equal(1, Coins());
        Assert.Equal("1", host.face.txtCoin.text);
    }

    [Fact]
    public void ListedWordAgainAlertsAndPaysNothing()
    {
        SceneHost host = Open();
        Play(host, "TAR");
        host.texts.Clear();
        Play(host, "TAR");

        Assert.Equal(new[] { "This word was found already !" }, host.texts);
        Assert.Equal(1, Coins());
    }

    [Fact]
    public void WrongWordTurnsWrongRevealsNothingAndTouchReturns()
    {
        SceneHost host = Open();
        host.Drag("RTS");

        // Right after a wrong release, before any Run, touch is off and the three dragged letters
        // show the wrong sprite; 0.1 of Run later both are undone.
        Assert.False(host.scene.TouchState());
        Assert.Equal(3, host.CircleLetters().Count(l => SpriteOf(l) == SpriteOf(host.scene.bgLetterWrongPrefab)));
        host.Run(0.1f);
        Assert.True(host.scene.TouchState());
        Assert.All(host.CircleLetters(), l => Assert.Equal(SpriteOf(host.scene.letterPrefab), SpriteOf(l)));
        Assert.Equal(new[] { "S___ ", "_ $  ", "_ __$" }, host.Grid());
        Assert.Empty(host.texts);
    }

    [Fact]
    public void ExtraWordPaysOnceAndAlertsBothTimes()
    {
        SceneHost host = Open();
        Play(host, "RATS", "RATS");

        Assert.Equal(new[] { "You found this: RATS as an extra word !", "This extra word: RATS was found already !" }, host.texts);
        Assert.Equal(Common.COIN_EXTRA_BONUS, Coins());
        Assert.Equal(new[] { "S___ ", "_ $  ", "_ __$" }, host.Grid());
    }

    [Fact]
    public void LastWordEndsLevelUnlocksNextAndPaysBonus()
    {
        SceneHost host = Open();
        Play(host, "STAR", "SAT", "ART", "TAR");

        Assert.Equal(new[] { "STAR ", "A R  ", "T TAR" }, host.Grid());
        Assert.False(host.face.btnHint.activeSelf || host.face.shownImg.activeSelf || host.face.txtSlide.activeSelf || host.face.bgCoin.activeSelf);
        Assert.False(host.scene.TouchState());
        Assert.Equal(new[] { "banner", "hide banner", "interstitial" }, AdService.Requests);
        Assert.True(host.face.canvasResult.activeSelf);
        Assert.Equal("STARTER : LEVEL 1", host.face.txtLevel.text);
        Assert.True(host.face.txtCoinBonus.gameObject.activeSelf);
        // Index 0 of KEY_MAX_REACH_ARR is the first pack's reach, and 1 means level 2 is open; the
        // coins are the two coin cells of ART and TAR plus one COIN_BONUS.
        Assert.Equal(1, Common.GetInt(Common.KEY_MAX_REACH_ARR[0]));
        Assert.Equal(2 + Common.COIN_BONUS, Coins());
    }

    [Fact]
    public void WordListedOffTheGridDoesNotKeepTheLevelFromEnding()
    {
        // Builds a pack whose level reuses the starter layout but lists RAT, which has no cells,
        // so the level has to end after the four placed words.
        string dir = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Levels", "Unplaced");
        Directory.CreateDirectory(dir);
        File.Copy(Path.Combine(System.AppContext.BaseDirectory, "Resources", Common.DIRS[0], "0.txt"), Path.Combine(dir, "0.txt"), true);
        File.WriteAllText(Path.Combine(dir, "w.txt"), "STAR,SAT,ART,TAR,RAT");
        string starter = Common.DIRS[0];
        Common.DIRS[0] = "Levels/Unplaced/";
        try
        {
            SceneHost host = Open();
            Play(host, "STAR", "SAT", "ART", "TAR");
            Assert.True(host.face.canvasResult.activeSelf);
        }
        finally
        {
            Common.DIRS[0] = starter;
        }
    }

    [Fact]
    public void ReplayedLevelHidesBonusAndLastLevelUnlocksNothing()
    {
        // Reach 2 makes level 1 a replay, which pays only its two coin cells, and makes level 3,
        // the last, the one Open() picks next.
        Common.SetInt(Common.KEY_MAX_REACH_ARR[0], 2);
        SceneHost host = Open(0);
        Play(host, "STAR", "SAT", "ART", "TAR");

        Assert.False(host.face.txtCoinBonus.gameObject.activeSelf || host.face.imgCoinIcon.gameObject.activeSelf);
        Assert.Equal(2, Coins());

        host = Open();
        Play(host, "PLANET", "PAN", "TEN", "NEAT", "TAPE");
        // A release before the board shows doesn't end the level a second time.
        host.Drag("LANE");
        host.Run(1);
        Play(host, "LANE");

        Assert.Equal("STARTER : LEVEL 3", host.face.txtLevel.text);
        Assert.Equal(2, Common.GetInt(Common.KEY_MAX_REACH_ARR[0]));
        // 2 from the replay, 3 paid during level 3 and a single COIN_BONUS: the second LANE added
        // nothing, and reach stays 2 because no level follows.
        Assert.Equal(2 + 3 + Common.COIN_BONUS, Coins());
    }

    [Fact]
    public void HintRevealsACellPaysItsCoinAndChargesUntilNoneIsLeft()
    {
        Common.SetInt(Common.KEY_COIN, 10 * Common.COIN_HINT);
        SceneHost host = Open();
        host.Command("hint");
        host.Run(1);

        Assert.Equal(8, host.Grid().Sum(r => r.Count(c => c == '_' || c == '$')));
        // One hint costs COIN_HINT and leaves 8 of the 9 cells hidden; a '$' cell it shows is paid
        // too, so coins are 9 × COIN_HINT plus 2 minus the '$' still hidden.
        Assert.Equal(9 * Common.COIN_HINT + 2 - host.Grid().Sum(r => r.Count(c => c == '$')), Coins());

        // Eight cells are left; the ninth hint finds none and charges nothing.
        for (int i = 0; i < 9; i++)
        {
            host.Command("hint");
        }
        host.Run(1);
        Assert.Equal(new[] { "STAR ", "A R  ", "T TAR" }, host.Grid());
        // Eight charged hints take 9 × COIN_HINT down to COIN_HINT, and both coin cells have been
        // paid.
        Assert.Equal(Common.COIN_HINT + 2, Coins());

        // The coins that the hints paid are not paid again when their words are found.
        Play(host, "TAR");
        Assert.Equal(Common.COIN_HINT + 2, Coins());
    }

    [Fact]
    public void VideoOfferBlocksTouchUntilClosedOrWatched()
    {
        SceneHost host = Open();
        // With no coins a hint opens the video offer instead, and a drag while it is open reveals
        // nothing.
        host.Command("hint");
        Assert.True(host.face.canvasVideo.activeSelf);
        Play(host, "STAR");
        Assert.Equal("S___ ", host.Grid()[0]);

        host.Command("close");
        Assert.False(host.face.canvasVideo.activeSelf);
        Assert.True(host.scene.TouchState());

        host.Command("hint");
        host.Command("watch");
        Assert.False(host.face.canvasVideo.activeSelf);
        Assert.True(host.scene.TouchState());
        // Watching credits 2 × COIN_HINT and the coin text follows; closing the offer credited
        // nothing.
        Assert.Equal(2 * Common.COIN_HINT, Coins());
        Assert.Equal((2 * Common.COIN_HINT).ToString(), host.face.txtCoin.text);
        Assert.Contains("rewarded video", AdService.Requests);
    }

    [Fact]
    public void TouchToggleStopsDragsAndTouchStateTellsIt()
    {
        SceneHost host = Open();
        host.scene.SetTouchToggle(false);
        Assert.False(host.scene.TouchState());
        Play(host, "STAR");
        Assert.Equal("S___ ", host.Grid()[0]);

        host.scene.SetTouchToggle(true);
        Assert.True(host.scene.TouchState());
        Play(host, "STAR");
        Assert.Equal("STAR ", host.Grid()[0]);
    }

    [Fact]
    public void TestBtnEvaluatesTheLettersPicked()
    {
        SceneHost host = Open();
        host.Drag("STAR", release: false);
        // TestBtn judges the letters held so far as a release would, so STAR is revealed without
        // letting go.
        host.scene.TestBtn();
        host.Run(1);

        Assert.Equal("STAR ", host.Grid()[0]);
    }

    [Fact]
    public void CoinsAndLevelReachedPersistBetweenRuns()
    {
        Play(Open(), "STAR", "SAT", "ART", "TAR");

        // Reopening the same file reloads what the first game saved: the coins, and reach 1, so
        // Open() now shows level 2.
        PlayerPrefs.Open(prefs);
        SceneHost host = Open();
        Assert.Equal((2 + Common.COIN_BONUS).ToString(), host.face.txtCoin.text);
        Assert.Equal("_E___", host.Grid()[0]);
    }
}
