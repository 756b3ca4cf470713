using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: sets the prefs that the level menu would set, builds the scene as the
/// scene file holds it (GameScene with its prefabs, GameFace with its UI), runs its frames and plays
/// it as a finger and the buttons would. The player and the tests both use it.
/// </summary>
public class SceneHost
{
    public readonly GameScene scene;
    public readonly GameFace face;

    // Praise texts and alerts that appeared since the last screen print.
    public readonly List<string> texts = new List<string>();
    readonly HashSet<GameObject> seen = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);

    /// <summary>
    /// Opens level (from 0) of the pack, or the furthest level reached in it when level is -1.
    /// </summary>
    public SceneHost(int level = -1, int pack = 0)
    {
        Engine.Clear();
        Screen.width = 750;
        Screen.height = 1334;

        string dir = Common.DIRS[pack];
        string[] words = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", dir + "w.txt"));
        Common.SetInt(Common.KEY_CURR_TYPE, pack);
        PlayerPrefs.SetString(Common.KEY_CURR_TITLE, dir.TrimEnd('/').Split('/').Last().ToUpper());
        Common.SetInt(Common.KEY_CURR_MAX_LEVEL, words.Length);
        Common.SetInt(Common.KEY_CURR_LEVEL, level >= 0 ? level : Common.GetInt(Common.KEY_MAX_REACH_ARR[pack]));

        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);

        scene = new GameObject("GameScene").AddComponent<GameScene>();
        scene.bgTxtPrefab = Prefab("bgTxt", false);
        scene.letterPrefab = Prefab("letter", true);
        scene.fillLetterPrefab = Prefab("fillLetter", true);
        scene.bgLetterPressedPrefab = Prefab("bgLetterPressed", false);
        scene.bgLetterWrongPrefab = Prefab("bgLetterWrong", false);
        scene.bgLetterFoundPrefab = Prefab("bgLetterFound", false);
        scene.coinPrefab = Prefab("coin", false);
        scene.bgBigPrefab = Prefab("bgBig", false);
        scene.bgAlertPrefab = Prefab("bgAlert", true);
        scene.txtShowPrefab = Prefab("txtShow", true);
        scene.bigTexAsset = Resources.Load("dictionary") as TextAsset;

        // One line for each letter that a circle of the pack can hold.
        scene.lineRens = new GameObject("lineRens");
        for (int i = 0; i < words.Max(w => w.Split(',')[0].Length); i++)
        {
            new GameObject("line" + i).AddComponent<LineRenderer>().transform.SetParent(scene.lineRens.transform);
        }

        face = new GameObject("GameFace").AddComponent<GameFace>();
        face.coinIcon = Ui("coinIcon");
        face.coinIcon.transform.position = Camera.main.ScreenToWorldPoint(new Vector2(60, Screen.height - 60));
        face.txtCoin = Ui("txtCoin").AddComponent<Text>();
        face.shownImg = Ui("shownImg");
        face.txtSlide = Ui("txtSlide");
        face.bgCoin = Ui("bgCoin");
        face.btnHint = Ui("btnHint");
        face.canvasVideo = Ui("canvasVideo");
        face.canvasVideo.SetActive(false);
        face.canvasResult = Ui("canvasResult");
        face.canvasResult.SetActive(false);
        face.txtLevel = Ui("txtLevel", face.canvasResult).AddComponent<Text>();
        face.txtCoinBonus = Ui("txtCoinBonus", face.canvasResult).AddComponent<Text>();
        face.txtCoinBonus.text = "+" + Common.COIN_BONUS;
        face.imgCoinIcon = Ui("imgCoinIcon", face.canvasResult).AddComponent<Image>();
    }

    // A prefab asset: a blank 100 x 100 sprite, with a TextMeshPro child where GameScene sets text.
    static GameObject Prefab(string name, bool withText)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<SpriteRenderer>().sprite = new Sprite(100, 100);
        if (withText)
        {
            new GameObject("text").AddComponent<TextMeshPro>().transform.SetParent(go.transform);
        }
        return Engine.Asset(go);
    }

    static GameObject Ui(string name, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent?.transform);
        return go;
    }

    public void Run(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / Engine.FrameTime); i++)
        {
            Engine.Frame();
            foreach (GameObject go in Named(scene.bgAlertPrefab).Concat(Named(scene.txtShowPrefab)))
            {
                if (seen.Add(go))
                {
                    texts.Add(go.GetComponentInChildren<TextMeshPro>().text);
                }
            }
        }
    }

    /// <summary>
    /// Drags over the circle letters that spell the word: presses on the first, moves over each
    /// next one and stays a few frames, then releases. A letter that the circle doesn't hold is
    /// passed over.
    /// </summary>
    public void Drag(string word, bool release = true)
    {
        List<GameObject> letters = CircleLetters();
        List<Vector2> points = new List<Vector2>();
        foreach (char ch in word.ToUpper())
        {
            GameObject letter = letters.FirstOrDefault(l => l.GetComponentInChildren<TextMeshPro>().text == ch.ToString());
            if (letter != null)
            {
                letters.Remove(letter);
                points.Add(Camera.main.WorldToScreenPoint(letter.transform.position));
            }
        }
        if (points.Count == 0)
        {
            // A finger on empty space, below the circle.
            points.Add(new Vector2(0, 0));
        }

        Input.Press(points[0]);
        Run(3 * Engine.FrameTime);
        foreach (Vector2 p in points.Skip(1))
        {
            Input.Move(p);
            Run(3 * Engine.FrameTime);
        }
        if (release)
        {
            Input.Release();
            Run(Engine.FrameTime);
        }
    }

    /// <summary>
    /// A typed command: hint, watch or close presses that button where it shows; anything else
    /// is a word to drag.
    /// </summary>
    public void Command(string cmd)
    {
        if (cmd == "hint")
        {
            if (face.btnHint.activeInHierarchy)
            {
                face.BtnHint();
            }
        }
        else if (cmd == "watch" || cmd == "close")
        {
            if (face.canvasVideo.activeInHierarchy)
            {
                if (cmd == "watch")
                {
                    face.BtnWatch();
                }
                else
                {
                    face.BtnClose();
                }
            }
        }
        else if (cmd != "")
        {
            Drag(cmd);
        }
    }

    public List<GameObject> CircleLetters()
    {
        List<GameObject> letters = new List<GameObject>();
        GameObject letter;
        while ((letter = GameObject.Find("t_" + letters.Count)) != null)
        {
            letters.Add(letter);
        }
        return letters;
    }

    /// <summary>
    /// The grid, a row a string: a shown letter, '_' a hidden cell, '$' a hidden cell with a coin,
    /// ' ' a blocked cell.
    /// </summary>
    public List<string> Grid()
    {
        List<GameObject> cells = Named(scene.fillLetterPrefab);
        List<Vector2> coins = Named(scene.coinPrefab).Select(c => (Vector2)c.transform.position).ToList();
        List<float> xs = cells.Select(c => c.transform.position.x).Distinct().OrderBy(x => x).ToList();
        List<float> ys = cells.Select(c => c.transform.position.y).Distinct().OrderBy(y => y).ToList();
        // The cell width: the least step between two columns or two rows.
        float step = xs.Zip(xs.Skip(1), (a, b) => b - a).Concat(ys.Zip(ys.Skip(1), (a, b) => b - a)).DefaultIfEmpty(1).Min();

        int rows = (int)Math.Round((ys.Last() - ys.First()) / step) + 1;
        int cols = (int)Math.Round((xs.Last() - xs.First()) / step) + 1;
        char[,] grid = new char[rows, cols];
        foreach (GameObject cell in cells)
        {
            Vector2 p = cell.transform.position;
            string txt = cell.GetComponentInChildren<TextMeshPro>().text;
            bool coin = coins.Any(c => Vector2.Distance(c, p) < step / 4);
            grid[(int)Math.Round((ys.Last() - p.y) / step), (int)Math.Round((p.x - xs.First()) / step)] = txt != "" ? txt[0] : coin ? '$' : '_';
        }
        return Enumerable.Range(0, rows).Select(i => new string(Enumerable.Range(0, cols).Select(j => grid[i, j] == '\0' ? ' ' : grid[i, j]).ToArray())).ToList();
    }

    static List<GameObject> Named(GameObject prefab)
    {
        return UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Select(sr => sr.gameObject).Where(go => go.name == prefab.name + "(Clone)").ToList();
    }

    /// <summary>
    /// The screen as text; the texts that appeared are printed once.
    /// </summary>
    public string Print()
    {
        StringBuilder sb = new StringBuilder();
        foreach (string row in Grid())
        {
            sb.AppendLine("  " + string.Join(" ", row.ToCharArray()));
        }
        sb.AppendLine("circle: " + string.Join(" ", CircleLetters().Select(l => l.GetComponentInChildren<TextMeshPro>().text)));
        sb.AppendLine("coins: " + face.txtCoin.text);
        foreach (string txt in texts)
        {
            sb.AppendLine("> " + txt);
        }
        texts.Clear();
        if (face.canvasVideo.activeSelf)
        {
            sb.AppendLine("video offer: watch or close");
        }
        if (face.canvasResult.activeSelf)
        {
            sb.AppendLine("result board: " + face.txtLevel.text + (face.txtCoinBonus.gameObject.activeSelf ? "  bonus " + face.txtCoinBonus.text : ""));
        }
        return sb.ToString();
    }
}
