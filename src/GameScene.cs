/*
 * Runs one level of a word-grid game. It reads the saved level's letter grid and word list from
 * text resources, places grid cells and a ring of letter tiles, and lets the player drag across
 * the ring to spell words. Update passes pointer input to CheckMouseOver, which builds the current
 * string, the connecting lines and a preview row; on release, CheckResult compares the string with
 * the grid words and with a list of extra words. Found words are revealed cell by cell, coins on
 * those cells fly to the counter, and the coin total saved through Common is updated. The
 * touchAllowed flag blocks input while a result plays out, and GameStart must run before any input
 * because it builds every array the touch and result code index.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Common;

/// <summary>
/// Its public members Inst, Hint, ShowHint, RewardSuccess, SetTouchToggle, TouchState and TestBtn
/// are its outward surface; everything else is driven from Start and Update.
/// </summary>
public class GameScene : MonoBehaviour
{
    public GameObject bgTxtPrefab;
    public GameObject letterPrefab;
    public GameObject fillLetterPrefab;
    public GameObject bgLetterPressedPrefab;
    public GameObject bgLetterWrongPrefab;
    public GameObject bgLetterFoundPrefab;

    public GameObject coinPrefab;
    public GameObject bgBigPrefab;
    public GameObject bgAlertPrefab;

    public GameObject lineRens;
    public GameObject txtShowPrefab;

    public TextAsset bigTexAsset;

    int letterRow = 4;
    int letterCol = 4;

    /// <summary>
    /// gLetterPos, gLetterInst and touchArr are indexed [row, col] and serve InitLetters, DrawLR()
    /// and ResetTouchArr.
    /// </summary>
    private Vector2[,] gLetterPos;
    private Vector2[] fillLetterPos;
    string keyStr;
    string modelStr;
    bool[,] touchArr;

    float gLetterSc = 1;
    float gFillLetterSc = 1;

    private string resultStr = "";

    float D = 0.29f;

    public static GameScene Inst;

    GameObject[,] gLetterInst;
    GameObject[] gFillLetterInst;
    GameObject[] gFoundLetterInst;
    /// <summary>
    /// One LineRenderer per child of lineRens. Segment k joins the k-th and (k+1)-th picked
    /// letters, so the child count bounds how many letters one drag can join.
    /// </summary>
    LineRenderer[] lines;

    private List<INDEX> touchIndexLst = new List<INDEX>();
    /// <summary>
    /// Frames since the last pointer sample while the button is held. Update samples on every
    /// second frame and resets this on press, on release and after each sample.
    /// </summary>
    private int countMove = 0;

    private bool isMouseMoving = false;

    /// <summary>
    /// World positions of the ring tiles; index i matches myLetters[i], gTouchLetterInsts[i] and
    /// bTouchArr[i].
    /// </summary>
    private Vector2[] circlePosArr;
    private GameObject[] gTouchLetterInsts;
    /// <summary>
    /// True for ring letters already picked in the current drag, so each tile adds its letter at
    /// most once per word. CheckResult clears every flag.
    /// </summary>
    private bool[] bTouchArr;
    private bool[] bFoundArr;
    private List<List<GameObject>> fillInstLst;
    private List<List<GameObject>> coinInstLst;
    private List<string> gStrLst;
    /// <summary>
    /// AvailLst reads gFormatLst with the same index as bFoundArr, so the two must hold one entry
    /// per word in the same order.
    /// </summary>
    private List<string> gFormatLst;
    private Vector2 centerPos;
    private List<string> bigLst;
    private Vector2 middlePos;
    private Vector2 nextPos;
    /// <summary>
    /// strMatrix holds each cell's letter and valMatrix its state, both [row, col]. In valMatrix a
    /// negative value means no cell, 1 a cell shown from the start, 2 a hidden cell carrying a
    /// coin, and any other non-negative value a plain hidden cell.
    /// </summary>
    private string[,] strMatrix;
    private int[,] valMatrix;
    /// <summary>
    /// gInstArr holds the cell object for every non-negative cell and null elsewhere; gCoinInstArr
    /// holds a coin only where the value is 2.
    /// </summary>
    private GameObject[,] gInstArr;
    private GameObject[,] gCoinInstArr;

    /// <summary>
    /// Pixel side of one ring tile. CheckMouseOver also uses it as the side of each tile's square
    /// hit box.
    /// </summary>
    private float gLetterWidth = 1;
    /// <summary>
    /// While false, Update ignores the pointer. CheckResult clears it and ResetSpriteToNormal sets
    /// it again 0.1 s later; GameSuccess clears it for good.
    /// </summary>
    private bool touchAllowed = true;
    private float gFillLetterWidth = 1;
    /// <summary>
    /// Extra words already rewarded, stored as typed and compared case-sensitively, so each one
    /// pays COIN_EXTRA_BONUS once per level.
    /// </summary>
    private List<string> extraLst = new List<string>();
    /// <summary>
    /// Pixel pitch of one grid cell, set by GetMatrixPos. SetMatchStr, CoinFly and Hint derive
    /// their pulse scales from it.
    /// </summary>
    private float gDW = 1;
    private List<WL> wlLst = new List<WL>();

    private void Awake()
    {
        // The orthographic size is half the visible height in world units, so dividing by 100
        // makes one world unit equal 100 pixels; a 1920 px tall screen gives 9.6.
        Camera.main.orthographicSize = Screen.height / 100f / 2f;
        Application.targetFrameRate = 60;

        // Initialize this instance
        if (Inst == null)
        {
            // save in the class member
            Inst = this;
        }
        else
        {
            // if the singleton has already been initialized, then destroy the object.

            // destroy the game object
            if (Inst != this)
                Destroy(this.gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Start and end points for the praise text in ShowUpTxt, at 30% and 50% of the screen
        // height.
        middlePos = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width / 2f, Screen.height * 0.3f));
        nextPos = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width / 2f, Screen.height * 0.5f));

        Common.ShowTxtBg(Common.NUM_DIV, bgTxtPrefab);

        // Collects every LineRenderer under lineRens, in child order.
        lines = new LineRenderer[lineRens.transform.childCount];
        for (int i = 0; i < lineRens.transform.childCount; i++)
        {
            lines[i] = lineRens.transform.GetChild(i).gameObject.GetComponent<LineRenderer>();

            // One below the letters, so the lines draw behind the tiles they connect.
            lines[i].sortingOrder = Common.LETTER_ZORDER - 1;
            // Width scales with the screen; a 750 px wide screen gets 0.2 world units and a 1500
            // px one gets 0.4.
            lines[i].startWidth = 0.2f * (Screen.width / 750f);
            lines[i].endWidth = 0.2f * (Screen.width / 750f);
        }


        // GameStart builds the level before the banner, the ads and the coin display are set up.
        GameStart();

        Common.ShowBanner();
        Common.CreateAds();

        GameFace.Inst.SetTxtCoin(Common.GetInt(Common.KEY_COIN).ToString());
    }

    /// <summary>
    /// Indices of the picked ring letters, in pick order. CheckResult reads them to mark wrong
    /// letters, and ResetSpriteToNormal restores their sprites and then empties the list.
    /// </summary>
    List<int> iLst = new List<int>();

    /// <summary>
    /// Letters picked so far in this drag, in order; CheckResult compares it with the words and
    /// then empties it.
    /// </summary>
    string currStr = "";

    /// <summary>
    /// Preview tiles shown while dragging; CheckResult destroys them all and clears the list.
    /// </summary>
    private List<GameObject> letterShowInsts = new List<GameObject>();

    /// <summary>
    /// Switches a tile to the found background and writes the letter on its TextMeshPro child.
    /// </summary>
    private void SetFoundLetter(GameObject _go, string letter)
    {
        ReplaceSprite(_go, bgLetterFoundPrefab.GetComponent<SpriteRenderer>().sprite);
        _go.GetComponentInChildren<TextMeshPro>().text = letter;
    }
    /// <summary>
    /// Returns each entry of Common.alphaStrs that does not appear as a character of s, in
    /// alphaStrs order. With s "CAT" the result is every entry except "C", "A" and "T"; matching is
    /// exact, so case counts.
    /// </summary>
    private List<string> GetRemainLetters(string s)
    {


        List<string> rem = new List<string>();
        List<string> lst = new List<string>();
        for (int i = 0; i < s.Length; i++)
        {
            lst.Add(s[i].ToString());
        }

        for (int i = 0; i < Common.alphaStrs.Length; i++)
        {
            if (!IsInLst(Common.alphaStrs[i], lst))
            {
                rem.Add(Common.alphaStrs[i]);
            }
        }

        return rem;
    }

    /// <summary>
    /// Linear search with exact string equality; an empty list gives false.
    /// </summary>
    private bool IsInLst(string s, List<string> lst)
    {
        bool vl = false;
        for (int i = 0; i < lst.Count; i++)
        {
            if (s == lst[i])
            {
                vl = true;
                break;
            }
        }
        return vl;
    }

    /// <summary>
    /// Splits a string into one-character strings, keeping order and duplicates.
    /// </summary>
    private List<string> BreakStrToLetters(string s)
    {
        List<string> lst = new List<string>();

        for (int i = 0; i < s.Length; i++)
        {
            lst.Add(s[i].ToString());
        }
        return lst;
    }

    /// <summary>
    /// Shuffles in place with random swaps while i &lt; f × Count. With 5 letters and f 0.9 the
    /// bound is 4.5, so 5 swaps run; a swap may pick the same index twice and leave the list
    /// unchanged.
    /// </summary>
    private void MessALst(List<string> lst, float f)
    {
        for (int i = 0; i < f * lst.Count; i++)
        {
            int r0 = Random.Range(0, lst.Count);
            int r1 = Random.Range(0, lst.Count);

            string st = lst[r0];

            lst[r0] = lst[r1];
            lst[r1] = st;
        }
    }

    private List<string> myLetters = new List<string>();

    /// <summary>
    /// Builds the level. It parses the grid file into strMatrix and valMatrix, places the cells and
    /// coins, reads the word line, puts its first word's letters on a shuffled ring, locates each
    /// word in the grid and loads the extra-word list.
    /// </summary>
    private void GameStart()
    {
        int numRow = 0;
        int numCol = 0;

        // Levels are counted from 0: the value is used as a line index in the word file and shown
        // as currLevel + 1 on the result board.
        int currLevel = Common.GetInt(Common.KEY_CURR_LEVEL);

        // The grid file is named dir plus the level number and the word file dir plus "w", both
        // loaded through Resources.
        string dir = Common.DIRS[Common.GetInt(Common.KEY_CURR_TYPE)];

        strMatrix = GetLevelInfo(dir + currLevel, out numRow, out numCol);

        valMatrix = new int[numRow, numCol];

        // A cell text of "0" becomes -1; anything else must read letter-dash-number, so "A-2"
        // stores letter "A" and state 2. Text without a dash makes arr[1] throw.
        for (int i = 0; i < numRow; i++)
        {
            for (int j = 0; j < numCol; j++)
            {
                string temp = strMatrix[i, j];
                if (temp == "0")
                {
                    valMatrix[i, j] = -1;
                }
                else
                {
                    string[] arr = temp.Split('-');
                    strMatrix[i, j] = arr[0];
                    valMatrix[i, j] = int.Parse(arr[1]);
                }
            }
        }

        gInstArr = new GameObject[numRow, numCol];
        gCoinInstArr = new GameObject[numRow, numCol];

        // Also returns the cell pitch through gDW, which later pulse scales reuse.
        Vector2[,] posM = GetMatrixPos(numRow, numCol, out gDW);

        // The cell pitch in pixels times CELL_SCALE, over the sprite's pixel width; a 134 px pitch
        // over a 128 px sprite gives about 1.05 before CELL_SCALE applies.
        float sc = (gDW * Common.CELL_SCALE) / fillLetterPrefab.GetComponent<SpriteRenderer>().sprite.rect.width;

        for (int i = 0; i < numRow; i++)
        {
            for (int j = 0; j < numCol; j++)
            {
                if (valMatrix[i, j] >= 0)
                {
                    GameObject inst = InstGO(fillLetterPrefab, posM[i, j], txt: "", sc: sc, zOrder: Common.LETTER_ZORDER);

                    gInstArr[i, j] = inst;

                    if (valMatrix[i, j] == 1)
                    {
                        // Cells shown from the start get their letter in white at 0.7 opacity on
                        // the found background.
                        SetTxt(inst, strMatrix[i, j], Common.whiteColor, 0.7f);
                        ReplaceSprite(inst, bgLetterFoundPrefab.GetComponent<SpriteRenderer>().sprite);
                    }
                    else if (valMatrix[i, j] == 2)
                    {
                        // The coin sits two sorting orders above the cell and grows to 0.8 of the
                        // cell scale, starting 0.05 s after creation and taking 0.3 s.
                        GameObject myCoin = InstGO(coinPrefab, posM[i, j], zOrder: LETTER_ZORDER + 2);
                        StartCoroutine(ScaleUp(0.05f, myCoin, 0.3f, sc * 0.8f));
                        gCoinInstArr[i, j] = myCoin;
                    }

                    // Every cell not shown at the start is a hint candidate; RevFillInfo and Hint
                    // remove cells as they are revealed.
                    if (valMatrix[i, j] != 1)
                    {
                        fillInfo.Add(new INDEX(i, j));
                    }
                }
                else
                {
                    gInstArr[i, j] = null;
                }

                // Clears the coin slot for every cell whose state is not 2, holes included.
                if (valMatrix[i, j] != 2)
                {
                    gCoinInstArr[i, j] = null;
                }
            }
        }

        // The word line for this level is comma-separated; every entry, the first included, is
        // searched for in the grid.
        string[] wordArr = GetLevelInfo(dir + "w", currLevel).Split(',');

        // The first word supplies the ring letters, one tile per character, duplicates kept.
        myLetters = BreakStrToLetters(wordArr[0]);


        MessALst(myLetters, 0.9f);


        circlePosArr = GetPos(myLetters.Count);

        int numTouchLetters = myLetters.Count;

        gTouchLetterInsts = new GameObject[numTouchLetters];
        // Tile width is screen width over (ml + 5 × width / 7500). At 750 px wide with 5 letters,
        // ml is 8 and the width is 750 / 8.5 ≈ 88 px; with 7 letters ml becomes 9.
        int ml = 8;
        if (numTouchLetters >= 7)
        {
            ml = numTouchLetters + 2;
        }
        float scW = Screen.width / (ml + 5 * (Screen.width / 7500f));

        gLetterWidth = scW;

        float scL = scW / letterPrefab.GetComponent<SpriteRenderer>().sprite.rect.width;

        for (int i = 0; i < numTouchLetters; i++)
        {
            GameObject inst = InstGO(letterPrefab, circlePosArr[i], 0, myLetters[i], scL, zOrder: Common.LETTER_ZORDER);

            inst.name = "t_" + i;
            gTouchLetterInsts[i] = inst;
        }

        bTouchArr = new bool[numTouchLetters];

        for (int i = 0; i < numTouchLetters; i++)
        {
            bTouchArr[i] = false;
        }

        // A word is tried across the rows first and down the columns only if no row run matched.
        // Words with no match are left out of wlLst, so they need not be found to finish.
        for (int i = 0; i < wordArr.Length; i++)
        {
            Debug.Log(wordArr[i]);

            List<INDEX> matchLst = MatchHorLst(wordArr[i], numRow, numCol);

            if (matchLst.Count == 0)
            {
                matchLst = MatchVerLst(wordArr[i], numRow, numCol);
            }

            if (matchLst.Count > 0)
            {
                WL wl = new WL(wordArr[i], matchLst);
                wlLst.Add(wl);
            }
        }

        // bFoundArr has one flag per word in wlLst. CheckResult indexes it by position in wlLst, and
        // IsDone needs every flag set.
        bFoundArr = new bool[wlLst.Count];
        for (int i = 0; i < wlLst.Count; i++)
        {
            bFoundArr[i] = false;
        }

        // Only lines of 3 to 7 characters are kept, so extra words outside that length never
        // count.
        bigLst = ReadAllLines(bigTexAsset, 3, 7);
    }

    /// <summary>
    /// Finds the first row that holds a maximal run of cells, bounded by holes or the grid edge,
    /// whose letters joined equal str exactly, and returns that run's cells left to right. A word
    /// that is only part of a longer run does not match. An empty list means no row matched.
    /// </summary>
    private List<INDEX> MatchHorLst(string str, int maxRow, int maxCol)
    {
        List<INDEX> find = new List<INDEX>();

        bool found = false;

        for (int i = 0; i < maxRow; i++)
        {
            int j0 = 0;
            int j1 = maxCol;

            int n = 0;

            // j0 walks the row. Holes are skipped one at a time; at a cell, the inner loop moves
            // j0 to the first hole after the run or to the last column.
            while (j0 < j1)
            {
                if (valMatrix[i, j0] < 0)
                {
                    j0++;
                }
                else
                {
                    int l0 = j0;
                    int l1 = j0;

                    // Trace for row states [-1, 0, 0, 0, -1]: j0 skips 0; from j0 = 1 the loop
                    // meets the hole at 4, giving l0 = 1 and l1 = 4, so columns 1 to 3 form the
                    // run. A run reaching the last column sets l1 = maxCol.
                    for (int j = j0 + 1; j < j1; j++)
                    {
                        j0 = j;
                        if (valMatrix[i, j] < 0)
                        {
                            l1 = j;
                            break;
                        }
                        else if (j == j1 - 1)
                        {
                            l1 = j + 1;
                        }
                    }

                    string runStr = "";
                    for (int k = l0; k < l1; k++)
                    {
                        runStr = runStr + strMatrix[i, k];
                    }

                    // On a match the run's cells are added and found stops the row loop after this
                    // row, but the while loop still scans the rest of this row.
                    if (runStr == str)
                    {
                        for (int k = l0; k < l1; k++)
                        {
                            find.Add(new INDEX(i, k));
                        }
                        found = true;
                    }
                    else
                    {
                        // No match: step past the current position; a hole there is then skipped
                        // by the first branch.
                        j0++;
                    }
                }
                n++;
                // Caps each row's scan at 1000 steps, logs a message and moves on to the next row.
                if (n > 1000)
                {
                    Debug.Log("Abnormal break !!!");
                    break;
                }
            }

            if (found)
            {
                break;
            }
        }

        return find;
    }

    /// <summary>
    /// Same scan as MatchHorLst with rows and columns swapped: it walks each column top to bottom
    /// and returns the cells of the first matching vertical run.
    /// </summary>
    private List<INDEX> MatchVerLst(string str, int maxRow, int maxCol)
    {
        List<INDEX> find = new List<INDEX>();

        bool found = false;

        for (int i = 0; i < maxCol; i++)
        {
            int j0 = 0;
            int j1 = maxRow;

            int n = 0;

            while (j0 < j1)
            {
                if (valMatrix[j0, i] < 0)
                {
                    j0++;
                }
                else
                {
                    int l0 = j0;
                    int l1 = j0;

                    for (int j = j0 + 1; j < j1; j++)
                    {
                        j0 = j;
                        if (valMatrix[j, i] < 0)
                        {
                            l1 = j;
                            break;
                        }
                        else if (j == j1 - 1)
                        {
                            l1 = j + 1;
                        }
                    }

                    string runStr = "";
                    for (int k = l0; k < l1; k++)
                    {
                        runStr = runStr + strMatrix[k, i];
                    }

                    if (runStr == str)
                    {
                        for (int k = l0; k < l1; k++)
                        {
                            find.Add(new INDEX(k, i));
                        }
                        found = true;
                    }
                    else
                    {
                        j0++;
                    }
                }
                n++;
                if (n > 1000)
                {
                    Debug.Log("Abnormal break !!!");
                    break;
                }
            }
            if (found)
            {
                break;
            }
        }

        return find;
    }


    /// <summary>
    /// Lays out a maxRow × maxCol grid of square cells centered in the band between BOT_Y and TOP_Y
    /// of the screen height. It returns world positions and passes out the pixel pitch.
    /// </summary>
    private Vector2[,] GetMatrixPos(int maxRow, int maxCol, out float _dw)
    {
        Vector2[,] posM = new Vector2[maxRow, maxCol];

        // The pitch divides the larger of rows and columns, but never fewer than 7, so small grids
        // do not grow past a 7-cell layout.
        int n0 = maxRow;
        if (n0 < maxCol)
        {
            n0 = maxCol;
        }

        if (n0 < 7)
        {
            n0 = 7;
        }

        // At 1000 px wide with a 5 × 5 grid, dw = 940 / 7 ≈ 134 px.
        float maxW = 0.94f * Screen.width;
        float bandH = (Common.TOP_Y - Common.BOT_Y) * Screen.height;

        float dw = (maxW) / n0;

        // If the rows would overflow the band, the pitch is recomputed from the band height
        // instead.
        if (maxRow * dw > bandH)
        {
            dw = (bandH) / n0;
        }

        _dw = dw;

        // Left margin that centers the columns; in the 5 × 5 example it is (1000 − 671) / 2 ≈ 164
        // px, and the first cell center falls at 164 + 67 ≈ 231 px.
        float beginX = (Screen.width - maxCol * dw) / 2;
        float beginY = (bandH - maxRow * dw) / 2;
        // Starts half a cell above the band top, offset by the vertical margin, so after the first
        // dw step the top row's center sits at TOP_Y × height − dw / 2 − beginY and each later row
        // is one pitch lower.
        float currY = Common.TOP_Y * Screen.height + dw / 2 - beginY;

        for (int i = 0; i < maxRow; i++)
        {
            float currX = beginX - (dw / 2);

            currY = currY - dw;

            for (int j = 0; j < maxCol; j++)
            {
                currX = currX + dw;
                posM[i, j] = Camera.main.ScreenToWorldPoint(new Vector2(currX, currY));
            }
        }

        return posM;
    }

    /// <summary>
    /// Stretches the big background to full screen width and height h (pixels over the sprite's
    /// pixel size) at posCenter.
    /// </summary>
    private void InstBigBG(Vector2 posCenter, float h)
    {
        float sc0 = Screen.width / bgBigPrefab.GetComponent<SpriteRenderer>().sprite.rect.width;
        float sc1 = h / bgBigPrefab.GetComponent<SpriteRenderer>().sprite.rect.height;

        GameObject inst = Instantiate(bgBigPrefab, posCenter, Quaternion.identity);
        inst.transform.localScale = new Vector2(sc0, sc1);
        // Half of LETTER_ZORDER puts it behind the letters and the lines.
        inst.GetComponent<SpriteRenderer>().sortingOrder = Common.LETTER_ZORDER / 2;
    }

    /// <summary>
    /// Waits waitTime, then tweens the object's scale to sUp over time seconds.
    /// </summary>
    IEnumerator ScaleUp(float waitTime, GameObject _go, float time, float sUp)
    {
        yield return new WaitForSeconds(waitTime);
        _go.transform.DOScale(sUp, time);
    }

    /// <summary>
    /// Creates one empty fill tile per position at FILL_SCALE × gFillLetterSc.
    /// </summary>
    GameObject[] InitFillLetters(Vector2[] posArr)
    {
        GameObject[] instArr = new GameObject[posArr.Length];

        for (int i = 0; i < posArr.Length; i++)
        {
            instArr[i] = InstGO(fillLetterPrefab, posArr[i], 0, "", Common.FILL_SCALE * gFillLetterSc, Common.LETTER_ZORDER);
        }

        return instArr;
    }

    /// <summary>
    /// Creates a row × col block of letter tiles labeled "X" at gLetterPos with gLetterSc;
    /// GetLetterPos must have run first to set both.
    /// </summary>
    GameObject[,] InitLetters(int row, int col)
    {
        GameObject[,] instArr = new GameObject[row, col];

        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < col; j++)
            {
                instArr[i, j] = InstGO(letterPrefab, gLetterPos[i, j], 0, "X", gLetterSc, Common.LETTER_ZORDER);
            }
        }

        return instArr;
    }

    // Update is called once per frame
    void Update()
    {
        // While touch is blocked, presses, drags and releases are all dropped, including a release
        // that ends a drag begun earlier.
        if (touchAllowed)
        {
            // A press samples at once, so the tile under the finger is picked without waiting for
            // the two-frame step.
            if (Input.GetMouseButtonDown(0))
            {
                isMouseMoving = true;
                CheckMouseOver(Input.mousePosition);
                countMove = 0;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // Release ends the drag and scores whatever was spelled; an empty string matches
                // nothing, since no grid word and no extra word has length 0.
                isMouseMoving = false;
                countMove = 0;
                CheckResult();
            }

            if (isMouseMoving)
            {
                countMove++;
                
                // Sampling on every second frame halves the hit-test work; the rubber-band line is
                // redrawn to the pointer at the same rate.
                if (countMove == 2)
                {
                    CheckMouseOver(Input.mousePosition);
                    countMove = 0;

                    DrawLR(Camera.main.ScreenToWorldPoint(Input.mousePosition));
                }
            }
        }
    }

    /// <summary>
    /// Length of the longest string; the list must hold at least one entry.
    /// </summary>
    private int GetMaxStrLength(List<string> lst)
    {
        int strMaxL = lst[0].Length;

        for (int i = 1; i < lst.Count; i++)
        {
            if (strMaxL < lst[i].Length)
            {
                strMaxL = lst[i].Length;
            }
        }

        return strMaxL;
    }

    /// <summary>
    /// Selection sort by length, shortest first, in place. ["abcd", "ab", "abc"] becomes ["ab",
    /// "abcd", "abc"] after the first pass and ["ab", "abc", "abcd"] after the second. Strings of
    /// equal length may change relative order.
    /// </summary>
    private void ArrangeLst(List<string> lst)
    {
        for (int i = 0; i < lst.Count - 1; i++)
        {
            int vl = i;
            for (int j = i; j < lst.Count; j++)
            {
                if (lst[j].Length < lst[vl].Length)
                {
                    vl = j;
                }
            }

            if (vl != i)
            {
                string keep = lst[i];

                lst[i] = lst[vl];
                lst[vl] = keep;
            }
        }
    }

    /// <summary>
    /// Sums the lengths of each consecutive pair (0,1), (2,3), … and returns the largest sum, at
    /// least 1. With an odd count the last string is not paired.
    /// </summary>
    private void GetMaxLength(List<string> lst, out int _maxL)
    {
        int l = lst.Count / 2;
        int maxL = 1;

        for (int i = 0; i < l; i++)
        {
            int i0 = 2 * i;
            int sum = (lst[i0].Length) + (lst[i0 + 1].Length);


            if (sum > maxL)
            {
                maxL = sum;
            }
        }

        _maxL = maxL;
    }

    /// <summary>
    /// Interleaves the first half with the second half in place and returns the largest pair length
    /// sum. [a, b, c, d, e, f] becomes [a, d, b, e, c, f]; with five entries only [a, c, b, d]
    /// remain, because the last one is not copied back.
    /// </summary>
    private void ReorderLstLengthPair(List<string> lst, out int _maxL)
    {
        List<string> nLst = new List<string>();

        int l = lst.Count;
        int maxL = 1;
        int l1 = l / 2;
        for (int i = 0; i < l / 2; i++)
        {
            nLst.Add(lst[i]);
            nLst.Add(lst[l1 + i]);

            int sum = (lst[i].Length) + (lst[l1 + i].Length);


            if (sum > maxL)
            {
                maxL = sum;
            }
        }

        lst.Clear();
        for (int i = 0; i < nLst.Count; i++)
        {
            lst.Add(nLst[i]);
        }

        _maxL = maxL;
    }

    /// <summary>
    /// Same interleave as the overload above, without the length sum.
    /// </summary>
    private void ReorderLstLengthPair(List<string> lst)
    {
        List<string> nLst = new List<string>();

        int l = lst.Count;
        int l1 = l / 2;
        for (int i = 0; i < l / 2; i++)
        {
            nLst.Add(lst[i]);
            nLst.Add(lst[l1 + i]);
        }

        lst.Clear();
        for (int i = 0; i < nLst.Count; i++)
        {
            lst.Add(nLst[i]);
        }
    }

    /// <summary>
    /// Removes and returns the first string; the list must not be empty.
    /// </summary>
    private string GetStr(List<string> lst)
    {
        string s = lst[0];
        lst.RemoveAt(0);

        return s;
    }

    /// <summary>
    /// Lays out answer rows in the grid band, one position per letter. Up to 5 words take one row
    /// each; 6 to 10 words are packed two per row; more than 10 keep one row each with 5 as the
    /// height divisor.
    /// </summary>
    private List<List<Vector2>> GetLetterFilledPos(List<string> lst, out float _dw)
    {
        List<List<Vector2>> posLst = new List<List<Vector2>>();

        int strMaxL = GetMaxStrLength(lst);

        int maxLL = 5;

        int lines = lst.Count;

        // For 6 to 10 words the rows number (count / 2 + 0.5) truncated, so 7 or 8 words give 4
        // rows. The row width becomes the longest consecutive pair plus one spacer cell.
        if (lines <= 4)
        {
            maxLL = 5;
        }
        else if (lines == 5)
        {
            maxLL = 6;
        }
        else if (lines <= 10)
        {
            maxLL = (int)((lines / 2f) + 0.5f);

            GetMaxLength(lst, out strMaxL);


            strMaxL = strMaxL + 1;

            lines = maxLL;
        }

        float maxW = 0.96f * Screen.width;
        float bandH = (Common.TOP_Y - Common.BOT_Y) * Screen.height;

        // The cell size comes from the band height over maxLL, then shrinks if strMaxL cells would
        // exceed 96% of the width. At 1000 px wide with 7 cells needing 1120 px, dw drops to 960 /
        // 7 ≈ 137 px.
        float dw = (bandH) / maxLL;

        if (dw * strMaxL > maxW)
        {
            dw = (maxW) / strMaxL;
        }

        _dw = dw;

        float beginX = (Screen.width - strMaxL * dw) / 2;

        // Equal vertical gaps: the band height left over after the rows is split into lines + 1
        // gaps.
        float beginY = (bandH - dw * lines) / (lines + 1);

        float currY = Screen.height * Common.TOP_Y - dw / 2;

        for (int i = 0; i < lines; i++)
        {
            List<Vector2> pos = new List<Vector2>();

            float currX = beginX - (dw / 2);

            currY = currY - dw - beginY;

            for (int j = 0; j < strMaxL; j++)
            {
                currX = currX + dw;

                Vector2 vt = Camera.main.ScreenToWorldPoint(new Vector2(currX, currY));
                pos.Add(vt);
            }

            posLst.Add(pos);
        }

        List<List<Vector2>> posLstF = PosFilter(posLst, lst, strMaxL);

        return posLstF;
    }

    /// <summary>
    /// Cuts each full-width row of positions down to the cells its word needs. With up to 5 words,
    /// row i keeps the first Length positions of word i; otherwise each row holds the words at list
    /// positions 2i and 2i + 1.
    /// </summary>
    private List<List<Vector2>> PosFilter(List<List<Vector2>> posLst, List<string> lst, int maxLength)
    {
        List<List<Vector2>> posLstF = new List<List<Vector2>>();

        if (lst.Count <= 5)
        {
            for (int i = 0; i < lst.Count; i++)
            {
                List<Vector2> temp_lst = new List<Vector2>();

                List<Vector2> _temp_lst = posLst[i];

                for (int j = 0; j < lst[i].Length; j++)
                {
                    temp_lst.Add(_temp_lst[j]);
                }

                posLstF.Add(temp_lst);
            }
        }
        else
        {
            int add = 0;
            // The second word of each row starts at a fixed column, one past the length of the
            // second-to-last word, for every row alike.
            int dx = lst[lst.Count - 2].Length + 1;
            for (int i = 0; i < lst.Count / 2; i++)
            {
                List<Vector2> temp_lst_0 = new List<Vector2>();
                List<Vector2> temp_lst_1 = new List<Vector2>();

                List<Vector2> _temp_lst = posLst[i];

                for (int j = 0; j < lst[add].Length; j++)
                {
                    temp_lst_0.Add(_temp_lst[j]);
                }
                add++;
                posLstF.Add(temp_lst_0);

                for (int j = 0; j < lst[add].Length; j++)
                {
                    temp_lst_1.Add(_temp_lst[dx + j]);
                }
                posLstF.Add(temp_lst_1);
                add++;
            }
        }

        return posLstF;
    }

    /// <summary>
    /// Places col fill tiles in one row at screen height y, centered, with a pitch of width / ml,
    /// where ml is max unless col reaches max. sc returns the matching scale for the fill sprite.
    /// </summary>
    private Vector2[] GetFillLetterPos(int col, float y, out float sc, int max = 9)
    {
        Vector2[] posArr = new Vector2[col];

        int ml = max;
        if (col >= max)
        {
            ml = col + 1;
        }

        // Both operands are integers, so the pitch is truncated: 1000 / 9 gives 111, not 111.1. At
        // 900 px with 5 tiles the pitch is 100 and the centers fall at 250 to 650 px.
        float dw = Screen.width / ml;

        float beginX = (Screen.width - col * dw) / 2;
        float currX = beginX - dw / 2;

        for (int j = 0; j < col; j++)
        {
            currX = currX + dw;
            posArr[j] = Camera.main.ScreenToWorldPoint(new Vector2(currX, y));
        }
        sc = dw / fillLetterPrefab.GetComponent<SpriteRenderer>().sprite.rect.width;

        return posArr;
    }

    /// <summary>
    /// Lays out a row × col block inside a square of side min(0.92 × width, 0.54 × height),
    /// starting 14% up the screen. It sets gLetterSc as a side effect.
    /// </summary>
    private Vector2[,] GetLetterPos(int row, int col)
    {
        Vector2[,] posArr = new Vector2[row, col];

        float hH = 0.54f * Screen.height;

        float wW = Screen.width * 0.92f;

        if (wW > hH)
        {
            wW = hH;
        }

        float rate = 0.6f;
        float dw = wW / (col + rate);
        gLetterSc = dw / letterPrefab.GetComponent<SpriteRenderer>().sprite.rect.width;

        // Gaps take 0.6 of one tile width, shared between the col − 1 spaces. With a 900 px side
        // and 4 columns, dw ≈ 195.7 and dx ≈ 39.1, filling exactly 900 px.
        float dx = dw * rate / (col - 1);

        float beginY = (0.14f * Screen.height) + (dw / 2);
        float beginX = (Screen.width - wW) / 2;

        for (int i = 0; i < row; i++)
        {
            float currX = beginX + dw / 2;

            for (int j = 0; j < col; j++)
            {
                posArr[i, j] = Camera.main.ScreenToWorldPoint(new Vector2(currX, beginY));
                currX = currX + dw + dx;
            }

            // Row 0 is the lowest; each later row moves up by one tile plus one gap.
            beginY = beginY + dx + dw;
        }

        return posArr;
    }

    private void ReplaceSprite(GameObject _go, Sprite spr)
    {
        _go.GetComponent<SpriteRenderer>().sprite = spr;
    }

    /// <summary>
    /// Splits on '\n' and strips stray '\r', keeping every line, empty ones and a trailing empty
    /// line included.
    /// </summary>
    private List<string> ReadAllLines(TextAsset textFile)
    {
        List<string> lst = new List<string>();

        string[] lstStr = textFile.text.Split('\n');

        for (int i = 0; i < lstStr.Length; i++)
        {
            lstStr[i] = lstStr[i].Replace("\n", "").Replace("\r", "");
            lst.Add(lstStr[i]);
        }

        return lst;
    }
    /// <summary>
    /// Same split, keeping only lines whose length after stripping lies in [minL, maxL] inclusive.
    /// </summary>
    private List<string> ReadAllLines(TextAsset textFile, int minL, int maxL)
    {
        List<string> lst = new List<string>();

        string[] lstStr = textFile.text.Split('\n');

        for (int i = 0; i < lstStr.Length; i++)
        {
            lstStr[i] = lstStr[i].Replace("\n", "").Replace("\r", "");

            if (lstStr[i].Length <= maxL && lstStr[i].Length >= minL)
            {
                lst.Add(lstStr[i]);
            }
        }

        return lst;
    }

    /// <summary>
    /// Position of cell (i, j) in lst, or -1 if absent.
    /// </summary>
    private int PosInLst(int i, int j, List<INDEX> lst)
    {
        int vl = -1;
        for (int k = 0; k < lst.Count; k++)
        {
            if (i == lst[k].i && j == lst[k].j)
            {
                vl = k;
                break;
            }
        }
        return vl;
    }

    /// <summary>
    /// Builds a random path of up to length cells, starting at a random cell and stepping each time
    /// to a random 8-way neighbor of the last cell that is not already on the path.
    /// </summary>
    private List<INDEX> DFS(int length, int maxRow, int maxCol)
    {
        List<INDEX> gLst = new List<INDEX>();

        int startI = Common.RndInt(0, maxRow);
        int startJ = Common.RndInt(0, maxCol);

        gLst.Add(new INDEX(startI, startJ));

        for (int i = 1; i < length; i++)
        {
            INDEX vt = gLst[gLst.Count - 1];
            List<INDEX> nLst = GetNeighbors(vt.i, vt.j, maxRow, maxCol);
            RevSameIndexFromNeighborLst(gLst, nLst);

            // When every neighbor is already used, that step adds nothing, so the path can come
            // back shorter than length.
            if (nLst.Count > 0)
            {
                int i0 = Common.RndInt(0, nLst.Count);

                gLst.Add(nLst[i0]);
            }
        }

        return gLst;
    }

    /// <summary>
    /// Removes from _neighborLst, in place, every cell already in _searchingLst. The cursor j only
    /// moves on when nothing is removed, so all l original entries are checked once.
    /// </summary>
    private void RevSameIndexFromNeighborLst(List<INDEX> _searchingLst, List<INDEX> _neighborLst)
    {
        int l = _neighborLst.Count;
        int j = 0;

        for (int i = 0; i < l; i++)
        {
            bool b = false;
            for (int k = 0; k < _searchingLst.Count; k++)
            {
                if (IsSameIndex(_searchingLst[k], _neighborLst[j]))
                {
                    b = true;
                    _neighborLst.RemoveAt(j);
                    break;
                }
            }

            if (!b)
            {
                j++;
            }
        }
    }

    private bool IsSameIndex(INDEX index0, INDEX index1)
    {
        if (index0.i == index1.i && index0.j == index1.j)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the in-bounds cells around (i, j), all eight directions, row by row: 3 for a corner,
    /// 5 on an edge, 8 inside.
    /// </summary>
    private List<INDEX> GetNeighbors(int i, int j, int maxRow, int maxCol)
    {
        List<INDEX> lst = new List<INDEX>();

        for (int ii = i - 1; ii <= i + 1; ii++)
        {
            for (int jj = j - 1; jj <= j + 1; jj++)
            {
                bool iok = ii >= 0 && ii < maxRow;
                bool jok = jj >= 0 && jj < maxCol;

                bool sameI = ii == i && jj == j;

                if (iok && jok && !sameI)
                {
                    lst.Add(new INDEX(ii, jj));
                }
            }
        }

        return lst;
    }

    /// <summary>
    /// Hit-tests the pointer against every ring tile not yet picked. A hit plays the touch sound,
    /// records the index, appends the letter, swaps in the pressed sprite, draws the segment from
    /// the previous letter and adds an upper-case preview tile.
    /// </summary>
    private void CheckMouseOver(Vector2 pos)
    {
        for (int i = 0; i < bTouchArr.Length; i++)
        {
            if (!bTouchArr[i])
            {
                Vector2 vt = Camera.main.WorldToScreenPoint(gTouchLetterInsts[i].transform.position);
                // The hit box is a gLetterWidth square centered on the tile's screen position, so
                // nearby tiles can overlap only if the ring is tight.
                Rect rect = new Rect(vt.x - gLetterWidth / 2, vt.y - gLetterWidth / 2, gLetterWidth, gLetterWidth);
                if (rect.Contains(pos))
                {
                    TouchSound();
                    bTouchArr[i] = true;
                    iLst.Add(i);
                    currStr = currStr + myLetters[i];
                    ReplaceSprite(gTouchLetterInsts[i], bgLetterPressedPrefab.GetComponent<SpriteRenderer>().sprite);
                    // Segment index Count − 2 joins the previous pick to this one, replacing the
                    // rubber band that was drawn from the previous pick.
                    if (iLst.Count >= 2)
                    {
                        DrawLR(iLst.Count - 2, iLst[iLst.Count - 2], iLst[iLst.Count - 1]);
                    }

                    // Keeps the preview row centered: each new tile shifts the existing ones left
                    // by d/2 and goes d to the right of the last one. With d = 100, one tile sits
                    // at the center; with two they sit at −50 and +50; with three at −100, 0 and
                    // +100.
                    float dx = 0;
                    Vector2 pos0 = new Vector2();
                    float d = Common.SHOW_L_SC * gLetterWidth;
                    if (letterShowInsts.Count == 0)
                    {
                        dx = 0;
                        pos0 = new Vector2(Screen.width / 2f, Screen.height * Common.MIDDLE_Y);
                    }
                    else
                    {
                        dx = d / 2;
                    }

                    for (int j = 0; j < letterShowInsts.Count; j++)
                    {
                        Vector2 v2 = Camera.main.WorldToScreenPoint(letterShowInsts[j].transform.position);
                        v2.x = v2.x - dx;
                        pos0.x = v2.x + d;
                        pos0.y = v2.y;
                        Vector2 nWV2 = Camera.main.ScreenToWorldPoint(v2);
                        // A 0.001 s tween, so the shift is effectively immediate.
                        letterShowInsts[j].transform.DOMove(nWV2, 0.001f);
                    }

                    pos0 = Camera.main.ScreenToWorldPoint(pos0);

                    // Preview tiles are 88% of the preview spacing wide and draw ten orders above
                    // the letters.
                    float sc = (0.88f * d) / letterPrefab.GetComponent<SpriteRenderer>().sprite.rect.width;
                    GameObject go = InstGO(letterPrefab, pos0, 0, myLetters[i].ToUpper(), sc, zOrder: Common.LETTER_ZORDER + 10);

                    letterShowInsts.Add(go);
                }
            }
        }
    }

    /// <summary>
    /// Segment lI from ring tile i0 to ring tile i1.
    /// </summary>
    private void DrawLR(int lI, int i0, int i1)
    {
        lines[lI].positionCount = 2;
        lines[lI].SetPosition(0, gTouchLetterInsts[i0].transform.position);
        lines[lI].SetPosition(1, gTouchLetterInsts[i1].transform.position);
    }

    /// <summary>
    /// Rubber band from the most recent pick to the pointer, drawn on segment index Count − 1;
    /// nothing is drawn before the first pick.
    /// </summary>
    private void DrawLR(Vector2 currPos)
    {
        int l = iLst.Count;

        if (l > 0)
        {
            lines[l - 1].positionCount = 2;
            lines[l - 1].SetPosition(0, gTouchLetterInsts[iLst[l - 1]].transform.position);
            lines[l - 1].SetPosition(1, currPos);
        }
    }

    /// <summary>
    /// Joins the last two cells of touchIndexLst on the segment of the earlier one, using
    /// gLetterInst positions.
    /// </summary>
    private void DrawLR()
    {
        if (touchIndexLst.Count >= 2)
        {
            int i1 = touchIndexLst.Count - 1;
            int i0 = i1 - 1;
            lines[i0].positionCount = 2;
            lines[i0].SetPosition(0, gLetterInst[touchIndexLst[i0].i, touchIndexLst[i0].j].transform.position);
            lines[i0].SetPosition(1, gLetterInst[touchIndexLst[i1].i, touchIndexLst[i1].j].transform.position);
        }
    }

    /// <summary>
    /// Zero points hides every segment.
    /// </summary>
    private void ResetLR()
    {
        for (int i = 0; i < lines.Length; i++)
        {
            lines[i].positionCount = 0;
        }
    }

    private Sprite GetSprite(GameObject _go)
    {
        return _go.GetComponent<SpriteRenderer>().sprite;
    }

    /// <summary>
    /// Every touched grid cell is cleared, flashes the wrong sprite and returns to normal 0.1 s
    /// later.
    /// </summary>
    private void ResetTouchArr(int numRow, int numCol)
    {
        for (int i = 0; i < numRow; i++)
        {
            for (int j = 0; j < numCol; j++)
            {
                if (touchArr[i, j])
                {
                    touchArr[i, j] = false;

                    ReplaceSprite(gLetterInst[i, j], bgLetterWrongPrefab.GetComponent<SpriteRenderer>().sprite);
                    StartCoroutine(ResetToNormal(0.1f, gLetterInst[i, j]));

                }
            }
        }
    }

    /// <summary>
    /// After waitTime, restores the normal text color and the plain letter sprite.
    /// </summary>
    IEnumerator ResetToNormal(float waitTime, GameObject _go)
    {
        yield return new WaitForSeconds(waitTime);

        _go.GetComponentInChildren<TextMeshPro>().color = Common.normalColor;
        ReplaceSprite(_go, letterPrefab.GetComponent<SpriteRenderer>().sprite);
    }

    /// <summary>
    /// Applies the same opacity to the text and the cell sprite. The Color32 alpha is a byte, so
    /// 0.7 becomes 178 and 1 becomes 255.
    /// </summary>
    private void SetTxt(GameObject _go, string _txt, Color32 _color, float alphaVal)
    {
        _color.a = (byte)(alphaVal * 255);
        _go.GetComponentInChildren<TextMeshPro>().text = _txt;
        _go.GetComponentInChildren<TextMeshPro>().color = _color;

        Color cc0 = _go.GetComponent<SpriteRenderer>().color;
        cc0.a = alphaVal;
        _go.GetComponent<SpriteRenderer>().color = cc0;
    }

    /// <summary>
    /// Reveals a word's cells one at a time, waitTime apart, by chaining a new coroutine for the
    /// next index. With 4 cells and 0.1 s they appear at about 0.1, 0.2, 0.3 and 0.4 s. str must be
    /// at least as long as the index list.
    /// </summary>
    IEnumerator SetMatchStr(float waitTime, int i, List<INDEX> _indexLst, string str)
    {
        if (i < _indexLst.Count)
        {
            yield return new WaitForSeconds(waitTime);

            int _i = _indexLst[i].i;
            int _j = _indexLst[i].j;

            ReplaceSprite(gInstArr[_i, _j], bgLetterFoundPrefab.GetComponent<SpriteRenderer>().sprite);
            SetTxt(gInstArr[_i, _j], str[i].ToString().ToUpper(), Common.whiteColor, 1);

            // Grows each revealed cell to 1.1 × gDW over the sprite width and yoyos back, two
            // loops of 0.2 s.
            float sc0 = gDW / fillLetterPrefab.GetComponent<SpriteRenderer>().sprite.rect.width;
            float fUp = 1.1f * sc0;
            var tween0 = gInstArr[_i, _j].transform.DOScale(fUp, 2 * waitTime);
            tween0.SetLoops(2, LoopType.Yoyo);

            // A coin still on the cell flies to the counter; a coin already destroyed compares
            // equal to null in Unity and is skipped.
            if (valMatrix[_i, _j] == 2 && gCoinInstArr[_i, _j] != null)
            {
                    CoinFly(gCoinInstArr[_i, _j]);
            }

            StartCoroutine(SetMatchStr(waitTime, i + 1, _indexLst, str));
        }
    }

    /// <summary>
    /// Flies a grid coin to the coin icon, pulsing its size on the way. On arrival it destroys the
    /// coin, adds one to the saved total, updates the display and plays the score sound.
    /// </summary>
    private void CoinFly(GameObject _myCoin)
    {
        Vector2 v0 = Camera.main.WorldToScreenPoint(_myCoin.transform.position);
        Vector2 v1 = GameFace.Inst.coinIcon.GetComponent<RectTransform>().position;
        float d = Vector2.Distance(v0, v1);
        // Flight time grows with screen distance: 1000 px takes 0.4 s and 250 px takes 0.1 s.
        float flyTime = d * 0.0004f;
        Vector2 iconPos = GameFace.Inst.coinIcon.transform.position;
        _myCoin.transform.DOMove(iconPos, flyTime).OnComplete(() =>
        {
            Destroy(_myCoin);
            int coinNum = Common.GetInt(Common.KEY_COIN) + 1;
            Common.SetInt(Common.KEY_COIN, coinNum);
            GameFace.Inst.SetTxtCoin(coinNum.ToString());

            ScoreSound();
        });

        // Grows to twice the cell's CELL_SCALE size over half the flight and yoyos back by
        // arrival.
        float sc1 = 2 * Common.CELL_SCALE * gDW / fillLetterPrefab.GetComponent<SpriteRenderer>().sprite.rect.width;
        var tween0 = _myCoin.transform.DOScale(sc1, flyTime / 2);
        tween0.SetLoops(2, LoopType.Yoyo);
    }

    /// <summary>
    /// Compares the spelled word with every extra word case-insensitively. A new one is stored,
    /// announced and pays COIN_EXTRA_BONUS; a repeat only shows a notice. The loop runs through the
    /// whole list, so a word listed twice is handled twice.
    /// </summary>
    private void CheckExtraWords(string _str)
    {
        for(int i = 0; i < bigLst.Count; i++)
        {
            if(bigLst[i].Length == _str.Length && bigLst[i].ToLower() == _str.ToLower())
            {
                if(!IsInLst(extraLst, _str))
                {
                    extraLst.Add(_str);

                    Alert("You found this: " + _str + " as an extra word !", 0.5f, 2);

                    int _coin = Common.GetInt(Common.KEY_COIN) + Common.COIN_EXTRA_BONUS;
                    Common.SetInt(Common.KEY_COIN, _coin);
                    GameFace.Inst.SetTxtCoin(_coin.ToString());
                }
                else
                {
                    Alert("This extra word: " + _str + " was found already !", 0.5f, 2);
                }
            }
        }
    }

    /// <summary>
    /// Same search as the other IsInLst, with the parameters in the opposite order.
    /// </summary>
    private bool IsInLst(List<string> lst, string str)
    {
        bool vl = false;
        for (int i = 0; i < lst.Count; i++)
        {
            if (lst[i] == str)
            {
                vl = true;
                break;
            }
        }
        return vl;
    }

    /// <summary>
    /// Shows a random praise string at 70% of the screen width and moves it from middlePos to
    /// nextPos over 1 s, then destroys it.
    /// </summary>
    private void ShowUpTxt()
    {
        string txt = Common.praiseStrs[Common.RndInt(0, Common.praiseStrs.Length)];

        float sc = (0.7f * Screen.width) / txtShowPrefab.GetComponent<SpriteRenderer>().sprite.rect.width;

        GameObject inst = InstGO(txtShowPrefab, middlePos, txt: txt, sc: sc, zOrder: Common.LETTER_ZORDER * 10);

        inst.transform.DOMove(nextPos, 1).OnComplete(() =>
        {
            Destroy(inst);
        });
    }

    /// <summary>
    /// Grid cells not yet shown, as [row, col] pairs; Hint picks from it.
    /// </summary>
    private List<INDEX> fillInfo = new List<INDEX>();

    /// <summary>
    /// Removes each given cell from fillInfo if present; cells already revealed by Hint are simply
    /// not found.
    /// </summary>
    private void RevFillInfo(List<INDEX> _lst)
    {
        for (int i = 0; i < _lst.Count; i++)
        {
            int k = -1;
            for (int j = 0; j < fillInfo.Count; j++)
            {
                if (_lst[i].i == fillInfo[j].i && _lst[i].j == fillInfo[j].j)
                {
                    k = j;
                    break;
                }
            }

            if(k > -1)
            {
                fillInfo.RemoveAt(k);
            }
        }
    }

    /// <summary>
    /// Scores the finished drag. A new grid word is marked, praised, revealed and removed from the
    /// hint pool; a repeat shows a notice; any other string is checked against the extra words. The
    /// drag state is then reset and input stays off for 0.1 s.
    /// </summary>
    private void CheckResult()
    {
        bool isFound = false;
        bool isNewWord = false;

        // Only the first word equal to currStr, ignoring case, is handled; later equal entries are
        // not checked.
        for (int i = 0; i < wlLst.Count; i++)
        {
            if (wlLst[i].str.ToLower() == currStr.ToLower())
            {
                if (!bFoundArr[i])
                {
                    isFound = true;
                    isNewWord = true;
                    bFoundArr[i] = true;

                    ShowUpTxt();
                    // currStr is passed by value, so clearing it below does not affect the reveal.
                    StartCoroutine(SetMatchStr(0.1f, 0, wlLst[i].indexLst, currStr));

                    RevFillInfo(wlLst[i].indexLst);
                }
                else
                {
                    Alert("This word was found already !", 0.5f, 1);
                    isFound = true;
                }
                break;
            }
        }

        // isFound covers grid words only, so extra words also get the wrong-letter flash below.
        if (!isFound)
        {
            CheckExtraWords(currStr);
        }


        // Lines, pick flags and the string are cleared now, but iLst stays until
        // ResetSpriteToNormal has used it.
        ResetLR();

        for (int i = 0; i < bTouchArr.Length; i++)
        {
            bTouchArr[i] = false;
        }

        currStr = "";

        touchAllowed = false;

        // Marks each picked tile with the wrong sprite until ResetSpriteToNormal restores it 0.1 s
        // later.
        if (!isFound)
        {
            for (int i = 0; i < iLst.Count; i++)
            {
                ReplaceSprite(gTouchLetterInsts[iLst[i]], bgLetterWrongPrefab.GetComponent<SpriteRenderer>().sprite);
            }
        }

        for(int i = 0; i < letterShowInsts.Count; i++)
        {
            Destroy(letterShowInsts[i]);
        }

        letterShowInsts.Clear();

        // Re-enables touch, so it must start after touchAllowed is cleared above.
        StartCoroutine(ResetSpriteToNormal(0.1f));

        // Checked after each release that finds a new word, so the success sequence starts once,
        // two seconds after the last word.
        if(isNewWord && IsDone())
        {
            Debug.Log("Done.");
            StartCoroutine(GameSuccess(2));
        }
    }

    /// <summary>
    /// True when every flag in bFoundArr is set; an empty array gives true, but CheckResult asks
    /// only after a new word.
    /// </summary>
    private bool IsDone()
    {
        bool b = true;
        for (int i = 0; i < bFoundArr.Length; i++)
        {
            if (!bFoundArr[i])
            {
                b = false;
                break;
            }
        }
        return b;
    }

    /// <summary>
    /// After waitTime, restores the plain sprite on every picked tile, empties iLst and re-enables
    /// input.
    /// </summary>
    IEnumerator ResetSpriteToNormal(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        for (int i = 0; i < iLst.Count; i++)
        {
            ReplaceSprite(gTouchLetterInsts[iLst[i]], letterPrefab.GetComponent<SpriteRenderer>().sprite);
        }
        iLst.Clear();

        touchAllowed = true;
    }

    /// <summary>
    /// Reveals keyStr one letter per step on the fill tiles, each with the found background and a
    /// 1.15× scale bump, then starts GameSuccess 1.5 s after the last letter.
    /// </summary>
    IEnumerator ShowResult(float waitTime, int n)
    {
        yield return new WaitForSeconds(waitTime);

        if (n < keyStr.Length)
        {
            ReplaceSprite(gFillLetterInst[n], bgLetterFoundPrefab.GetComponent<SpriteRenderer>().sprite);
            gFillLetterInst[n].GetComponentInChildren<TextMeshPro>().text = keyStr[n].ToString();

            ScaleUp gS = gFillLetterInst[n].GetComponent<ScaleUp>();
            float eSc = Common.FILL_SCALE * gFillLetterSc * 1.15f;
            gS.SU(eSc, 0.1f);
            StartCoroutine(ShowResult(waitTime, n + 1));
        }
        else
        {
            StartCoroutine(GameSuccess(1.5f));
        }
    }

    /// <summary>
    /// After waitTime, hides the shown image, slide text, coin background and hint button, locks
    /// input, hides the banner, then opens the result board after 0.15 s and shows an ad after 0.2
    /// s.
    /// </summary>
    IEnumerator GameSuccess(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        GameFace.Inst.SetShownImgVisible(false);
        GameFace.Inst.SetTxtSlideVisible(false);
        GameFace.Inst.SetBgCoinVisible(false);
        GameFace.Inst.SetBtnHintVisible(false);

        touchAllowed = false;

        Common.HideBanner();

        StartCoroutine(ResultBoard(0.15f));
        StartCoroutine(ShowAds(0.2f));
    }

    IEnumerator ShowAds(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Common.ShowAds();
    }

    private void Disappear(GameObject _go, float time)
    {
        _go.transform.DOScale(0, time).OnComplete(() =>
        {
            Destroy(_go);
        });
    }

    /// <summary>
    /// Opens the result board and settles progress. Only a win on the highest level reached so far
    /// for this type advances the unlocked level and pays COIN_BONUS; replaying an earlier level
    /// hides the bonus text and icon.
    /// </summary>
    IEnumerator ResultBoard(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        GameFace.Inst.SetCanvasResultVisible(true);

        int currLevel = Common.GetInt(Common.KEY_CURR_LEVEL);
        int maxReachLevel = Common.GetInt(Common.KEY_MAX_REACH_ARR[Common.GetInt(Common.KEY_CURR_TYPE)]);

        // Example with a stored KEY_CURR_MAX_LEVEL of 10: winning level 4 while 4 is the highest
        // reached raises it to 5. On level 9 the condition 9 < 9 fails, so nothing unlocks but the
        // bonus is still paid.
        if (currLevel == maxReachLevel)
        {
            if(maxReachLevel < Common.GetInt(Common.KEY_CURR_MAX_LEVEL) - 1)
            {
                Common.SetInt(Common.KEY_MAX_REACH_ARR[Common.GetInt(Common.KEY_CURR_TYPE)], maxReachLevel + 1);
            }
            Common.SetInt(Common.KEY_COIN, Common.GetInt(Common.KEY_COIN) + Common.COIN_BONUS);
        } else
        {
            GameFace.Inst.txtCoinBonus.gameObject.SetActive(false);
            GameFace.Inst.imgCoinIcon.gameObject.SetActive(false);
        }

        GameFace.Inst.SetTxtLevel(Common.GetStr(Common.KEY_CURR_TITLE) + " : LEVEL " + (currLevel + 1));
    }

    /// <summary>
    /// Grants twice COIN_HINT, refreshes the coin text, re-enables input and tells the HUD that the
    /// video has finished.
    /// </summary>
    public void RewardSuccess()
    {
        touchAllowed = true;

        int _coin = Common.GetInt(Common.KEY_COIN) + 2 * Common.COIN_HINT;
        Common.SetInt(Common.KEY_COIN, _coin);
        GameFace.Inst.SetTxtCoin(_coin.ToString());
        GameFace.Inst.WatchVidDone();
    }

    public void SetTouchToggle(bool b)
    {
        touchAllowed = b;
    }

    /// <summary>
    /// Starts the keyStr reveal after 0.1 s, from index 1.
    /// </summary>
    public void ShowHint()
    {
        StartCoroutine(ShowHint(0.1f, 1));
    }

    /// <summary>
    /// Writes keyStr letters onto the fill tiles one per waitTime, with a 1.15× scale bump,
    /// chaining to the next index. The starting n decides which leading letters stay hidden;
    /// ShowHint() passes 1, so index 0 is skipped.
    /// </summary>
    public IEnumerator ShowHint(float waitTime, int n)
    {
        yield return new WaitForSeconds(waitTime);

        if (n < keyStr.Length)
        {
            gFillLetterInst[n].GetComponentInChildren<TextMeshPro>().text = keyStr[n].ToString();

            ScaleUp gS = gFillLetterInst[n].GetComponent<ScaleUp>();
            float eSc = Common.FILL_SCALE * gFillLetterSc * 1.15f;
            gS.SU(eSc, 0.1f);
            StartCoroutine(ShowHint(waitTime, n + 1));
        }
    }

    /// <summary>
    /// Places n letters on a circle centered at 50% width and 29% height, with radius D × height /
    /// 2. Sine drives x and cosine drives y, so letter 0 is at the top and the rest go clockwise.
    /// At 1000 px tall with 4 letters the radius is 145 px: top, right, bottom, left.
    /// </summary>
    private Vector2[] GetPos(int numLetters)
    {
        Vector2[] pos = new Vector2[numLetters];
        float angle = 2 * 3.14f / (1.0f * numLetters);

        float currX = 0.5f * Screen.width;
        float currY = 0.29f * Screen.height;

        centerPos = Camera.main.ScreenToWorldPoint(new Vector2(currX, currY));

        float rr = (D * Screen.height) / 2;

        for (int i = 0; i < numLetters; i++)
        {
            float nX = Mathf.Sin(i * angle) * rr + currX;
            float nY = Mathf.Cos(i * angle) * rr + currY;


            pos[i] = Camera.main.ScreenToWorldPoint(new Vector2(nX, nY));
        }

        return pos;
    }

    /// <summary>
    /// Builds a digit pattern as long as str, starting from all '0' and setting some positions to
    /// '1' or '2' according to Common.RndInt results. Length 3 may set one random slot; length 4
    /// may set the first or last slot to 1 and one free slot to 2; length 5 and every other length
    /// always set the first slot to 1, may set the last, then run 2 or 3 rounds that may mark a
    /// free slot.
    /// </summary>
    private string RndStrVal(string str)
    {
        string vt = MakeStr(str.Length, "0");

        if (str.Length == 3)
        {
            if (Common.RndInt(0, 2) == 0)
            {
                int rI = Common.RndInt(0, str.Length);
                vt = ReplaceStrEle(vt, rI, Common.RndInt(1, 3));
            }
        }
        else if (str.Length == 4)
        {

            if (Common.RndInt(0, 2) == 0)
            {
                vt = ReplaceStrEle(vt, 0, 1);
            }
            if (Common.RndInt(0, 3) == 1)
            {
                vt = ReplaceStrEle(vt, str.Length - 1, 1);
            }

            // Free slots are collected before the RndInt check, so the chosen index refers to the
            // pattern as it stood after the first and last slots were set.
            List<int> freeLst = FreeSlots(vt);
            int l = Common.RndInt(0, freeLst.Count);
            if (Common.RndInt(0, 3) == 1)
            {
                vt = ReplaceStrEle(vt, freeLst[l], 2);
            }
        }
        else if (str.Length == 5)
        {
            vt = ReplaceStrEle(vt, 0, 1);

            if (Common.RndInt(0, 2) == 0)
            {
                vt = ReplaceStrEle(vt, str.Length - 1, 1);
            }

            for (int k = 0; k < 2; k++)
            {
                List<int> freeLst = FreeSlots(vt);
                int l = Common.RndInt(0, freeLst.Count);

                if (k == 0 && Common.RndInt(0, 2) == 0)
                {
                    vt = ReplaceStrEle(vt, freeLst[l], 1);
                }
                else if (k > 0 && Common.RndInt(0, 2) == 0)
                {
                    vt = ReplaceStrEle(vt, freeLst[l], 2);
                }
            }
        }
        else
        {
            vt = ReplaceStrEle(vt, 0, 1);

            if (Common.RndInt(0, 2) == 0)
            {
                vt = ReplaceStrEle(vt, str.Length - 1, 1);
            }


            for (int k = 0; k < 3; k++)
            {
                List<int> freeLst = FreeSlots(vt);
                int l = Common.RndInt(0, freeLst.Count);

                if (k == 0 && Common.RndInt(0, 2) == 0)
                {
                    vt = ReplaceStrEle(vt, freeLst[l], 1);
                }
                else if (k > 0 && Common.RndInt(0, 2) == 0)
                {
                    vt = ReplaceStrEle(vt, freeLst[l], 2);
                }
            }
        }
        return vt;
    }

    /// <summary>
    /// Repeats _char length times; zero gives an empty string.
    /// </summary>
    private string MakeStr(int length, string _char)
    {
        string vl = "";
        for (int i = 0; i < length; i++)
        {
            vl = vl + _char;
        }
        return vl;
    }

    /// <summary>
    /// Copies s with position pos replaced by the digits of val, so ReplaceStrEle("0000", 2, 1)
    /// gives "0010". A pos outside the string returns an unchanged copy.
    /// </summary>
    private string ReplaceStrEle(string s, int pos, int val)
    {
        string vl = "";

        for (int i = 0; i < s.Length; i++)
        {
            if (pos == i)
            {
                vl = vl + val.ToString();
            }
            else
            {
                vl = vl + s[i].ToString();
            }
        }

        return vl;
    }

    /// <summary>
    /// Positions holding '0'; for "1020" that is [1, 3].
    /// </summary>
    private List<int> FreeSlots(string str)
    {
        List<int> lst = new List<int>();

        for (int i = 0; i < str.Length; i++)
        {
            if (str[i].ToString() == "0")
            {
                lst.Add(i);
            }
        }

        return lst;
    }

    /// <summary>
    /// Positions holding '0' or '2'; for "1020" that is [1, 2, 3].
    /// </summary>
    private List<int> AvailSlots(string str)
    {
        List<int> lst = new List<int>();

        for (int i = 0; i < str.Length; i++)
        {
            if (str[i].ToString() != "0" && str[i].ToString() != "2")
            {
                continue;
            }

            lst.Add(i);
        }

        return lst;
    }

    /// <summary>
    /// Writes each string on its own line with no newline after the last. b is StreamWriter's
    /// append flag, so false overwrites the file.
    /// </summary>
    private void SaveToFile(List<string> lst, string fileName, bool b = false)
    {
        StreamWriter arc = new StreamWriter(fileName, b);

        for (int i = 0; i < lst.Count; i++)
        {
            if (i < lst.Count - 1)
            {
                arc.WriteLine(lst[i]);
            }
            else
            {
                arc.Write(lst[i]);
            }
        }

        arc.Close();
    }

    /// <summary>
    /// Reveals one random hidden cell: it flies any coin on it, shows its letter at full opacity,
    /// pulses it for 1.8 s (six 0.3 s yoyo loops), deducts COIN_HINT from the saved total and
    /// removes the cell from the hint pool. Nothing happens once every cell is shown.
    /// </summary>
    public void Hint()
    {
        if(fillInfo.Count > 0)
        {
            int i0 = Common.RndInt(0, fillInfo.Count);

            int _i = fillInfo[i0].i;
            int _j = fillInfo[i0].j;

            if (valMatrix[_i, _j] == 2 && gCoinInstArr[_i, _j] != null)
            {
                    CoinFly(gCoinInstArr[_i, _j]);
            }

            SetTxt(gInstArr[_i, _j], strMatrix[_i, _j], Common.normalColor, 1);

            float sc0 = Common.CELL_SCALE * gDW / fillLetterPrefab.GetComponent<SpriteRenderer>().sprite.rect.width;
            float fUp = 1.2f * sc0;
            var tween0 = gInstArr[_i, _j].transform.DOScale(fUp, 0.3f);
            tween0.SetLoops(6, LoopType.Yoyo);

            Common.SetInt(Common.KEY_COIN, Common.GetInt(Common.KEY_COIN) - Common.COIN_HINT);
            GameFace.Inst.SetTxtCoin(Common.GetInt(Common.KEY_COIN).ToString());

            fillInfo.RemoveAt(i0);
        }
    }

    /// <summary>
    /// Returns the format strings of words not yet found that still have a '0' or '2' slot, adding
    /// each word's index to indexLst in the same order.
    /// </summary>
    private List<string> AvailLst(List<int> indexLst)
    {
        List<string> lst = new List<string>();

        for (int i = 0; i < bFoundArr.Length; i++)
        {
            if (!bFoundArr[i] && AvailSlots(gFormatLst[i]).Count > 0)
            {
                lst.Add(gFormatLst[i]);
                indexLst.Add(i);
            }
        }

        return lst;
    }

    /// <summary>
    /// Slides a message bar 80% of the screen wide down from just above the top edge in time
    /// seconds, holds it for timeDelay seconds, slides it back and destroys it. With 0.5 and 2 it
    /// stays about 3 s.
    /// </summary>
    private void Alert(string mess, float time, float timeDelay)
    {
        float sc = (Screen.width * 0.8f) / bgAlertPrefab.GetComponent<SpriteRenderer>().sprite.rect.width;
        float h = sc * bgAlertPrefab.GetComponent<SpriteRenderer>().sprite.rect.height;

        Vector2 posBorn = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width / 2f, h / 2 + Screen.height));
        Vector2 posShow = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width / 2f, Screen.height - h / 2));

        GameObject instAlert = InstGO(bgAlertPrefab, posBorn, 0, mess, sc, Common.LETTER_ZORDER + 20);

        instAlert.transform.DOMove(posShow, time).OnComplete(() =>
        {
            StartCoroutine(Delay(timeDelay, instAlert, posBorn, time));
        });
    }

    /// <summary>
    /// After waitTime, moves the object to _nextPos over time seconds, then destroys it.
    /// </summary>
    IEnumerator Delay(float waitTime, GameObject _go, Vector2 _nextPos, float time)
    {
        yield return new WaitForSeconds(waitTime);

        _go.transform.DOMove(_nextPos, time).OnComplete(() =>
        {
            Destroy(_go);
        });
    }

    public bool TouchState()
    {
        return touchAllowed;
    }

    /// <summary>
    /// Scores the current selection exactly as a pointer release does.
    /// </summary>
    public void TestBtn()
    {
        CheckResult();
    }

    /// <summary>
    /// Loads a text resource, splits it into lines with '\r' stripped, and returns the line at
    /// index _currLevel; the file must have more lines than that index.
    /// </summary>
    private string GetLevelInfo(string fileName, int _currLevel)
    {
        List<string> lst = new List<string>();
        TextAsset textFile = Resources.Load(fileName) as TextAsset;
        string[] lstStr = textFile.text.Split('\n');

        for (int i = 0; i < lstStr.Length; i++)
        {
            lstStr[i] = lstStr[i].Replace("\n", "").Replace("\r", "");
            lst.Add(lstStr[i]);
        }

        return lst[_currLevel];
    }

    /// <summary>
    /// Reads a comma-separated grid: the row count is the number of lines and the column count
    /// comes from the first line. A row with more entries than the first overflows the array, and a
    /// shorter row leaves its remaining cells null.
    /// </summary>
    private string[,] GetLevelInfo(string fileName, out int maxRow, out int maxCol)
    {
        List<string> lst = new List<string>();
        TextAsset textFile = Resources.Load(fileName) as TextAsset;
        string[] lstStr = textFile.text.Split('\n');

        for (int i = 0; i < lstStr.Length; i++)
        {
            lstStr[i] = lstStr[i].Replace("\n", "").Replace("\r", "");
            lst.Add(lstStr[i]);
        }

        maxRow = lst.Count;
        maxCol = lst[0].Split(',').Length;

        string[,] strM = new string[maxRow, maxCol];

        for (int i = 0; i < lst.Count; i++)
        {
            string[] strArr = lst[i].Split(',');
            for (int j = 0; j < strArr.Length; j++)
            {
                strM[i, j] = strArr[j];
            }
        }

        return strM;
    }
}
