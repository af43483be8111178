/*
 * Runs a timed matching game on a six-by-four grid. When a drag is released, a chain of same-named
 * pieces, each sharing a row or column with the previous one, scores, is drawn with line sprites
 * and is replaced. Awake publishes the singleton the pieces report to, Update opens and closes
 * each drag, and CheckLine judges it. ChangeUI picks the prefab set, stored in player prefs, that
 * every spawn draws from, and a restartable coroutine counts down the time and shows game over at
 * zero.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MiniGame1Ctl : MonoBehaviour
{
    public MG1PieceCtl[] piece_prbs1, piece_prbs2, piece_prbs3;
    public GameObject[] line_prbs;
    public Transform pieceNet;
    public GameObject popIAP, popStart, popHelpt, popGameOver;
    public Transform popTargetPos;

    [Header("--- TEXT")]
    public TextMeshProUGUI levelText;
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI timeCountText;
    public TextMeshProUGUI gameOVerText;

    /// <summary>
    /// Every instantiated piece, so ChangeUI can destroy them all and SpawnPiece can look up
    /// inactive ones by name.
    /// </summary>
    private List<MG1PieceCtl> spawnedObjs = new List<MG1PieceCtl>();
    /// <summary>
    /// Prefabs of the active UI set; SpawnPiece picks from it at random.
    /// </summary>
    private List<MG1PieceCtl> piece_target_list = new List<MG1PieceCtl>();

    public static MiniGame1Ctl Instance;

    private int currentPieceId, level, score, scoreTarget;
    private IEnumerator countDownThread;
    /// <summary>
    /// Points needed to reach level 2; later targets double through level 3 and then grow by half.
    /// </summary>
    private const int LEVEL_SCORE_ORI = 60;

    public bool IsSpwipe { get; private set; }

    public List<MG1PieceCtl> CurrentSelectPieces { get; set; }

    int time = 120;

    void Awake()
    {
        Instance = this;
        popStart.transform.position = popTargetPos.position;
    }

    // Use this for initialization
    void Start()
    {
        popIAP.SetActive(false);
        popIAP.transform.position = popTargetPos.position;
        popHelpt.transform.position = popTargetPos.position;
        popHelpt.SetActive(false);
        popGameOver.SetActive(false);

        // The clock only starts with PrepareForNewGame(true) or a level-up.
        PrepareForNewGame(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Each press starts a new chain; pieces then add themselves while IsSpwipe is true.
            CurrentSelectPieces.Clear();
            IsSpwipe = true;
        }

        if (Input.GetMouseButtonUp(0))
        {
            IsSpwipe = false;
            StartCoroutine(CheckLine());
        }
    }

    public void PrepareForNewGame(bool needCountDown)
    {
        level = 1;
        score = 0;
        scoreTarget = LEVEL_SCORE_ORI;

        levelText.text = "LEVEL: " + level;
        scoreText.text = score.ToString();

        IsSpwipe = false;
        currentPieceId = 0;

        var current_ui = PlayerPrefs.GetInt("current_ui", 0);
        // Must run before spawning: it destroys the old pieces and fills piece_target_list, which
        // SpawnPiece indexes.
        ChangeUI(current_ui);

        if (CurrentSelectPieces == null)
            CurrentSelectPieces = new List<MG1PieceCtl>();

        for (int i = 0; i < 6; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                var newPiece = SpawnPiece();

                while (newPiece == null)
                {
                    newPiece = SpawnPiece();
                }

                // Columns are 184 apart and rows 168, so i = 2, j = 1 lands at (396, 193); ids run
                // from 1 to 24.
                newPiece.GetComponent<RectTransform>().anchoredPosition = new Vector2(28 + 184 * i, 25 + 168 * j);
                currentPieceId++;
                newPiece.PieceId = currentPieceId;
                newPiece.PieceX = i;
                newPiece.PieceY = j;
                newPiece.gameObject.SetActive(true);
            }
        }

        if (needCountDown)
        {
            ResetTime();
        }
    }

    /// <summary>
    /// With no name it instantiates a random prefab of the active set and records it; given a name
    /// it returns an inactive recorded piece with exactly that name, or null.
    /// </summary>
    private MG1PieceCtl SpawnPiece(string name = "")
    {
        if (name == string.Empty)
        {
            var randomCell = Instantiate(piece_target_list[UnityEngine.Random.Range(0, piece_target_list.Count)], pieceNet, false);
            spawnedObjs.Add(randomCell);
            return randomCell;
        }

        for (int i = 0; i < spawnedObjs.Count; i++)
        {
            if (!spawnedObjs[i].gameObject.activeInHierarchy && spawnedObjs[i].name == name)
            {
                return spawnedObjs[i];
            }
        }

        return null;
    }

    IEnumerator CheckLine()
    {
        if (CurrentSelectPieces.Count < 2)
        {
            yield break;
        }

        bool isTrue = true;
        for (int i = 0; i < CurrentSelectPieces.Count; i++)
        {
            App.Trace("- " + CurrentSelectPieces[i].PieceName);
            if (i == 0)
            {
                continue;
            }

            if (CurrentSelectPieces[i].PieceName != CurrentSelectPieces[i - 1].PieceName)
            {
                isTrue = false;
                break;
            }

            // Consecutive pieces must share a column or a row, at any distance along it.
            if (CurrentSelectPieces[i].PieceX != CurrentSelectPieces[i - 1].PieceX &&
                CurrentSelectPieces[i].PieceY != CurrentSelectPieces[i - 1].PieceY)
            {
                isTrue = false;
                break;
            }
        }

        if (isTrue)
        {
            var firstPos = Vector2.zero;
            var secondPos = Vector2.zero;

            for (int i = 0; i < CurrentSelectPieces.Count; i++)
            {
                secondPos = CurrentSelectPieces[i].transform.localPosition;
                if (i > 0)
                {
                    // Same column means a vertical link, which uses the second line prefab
                    // stretched six times in height; otherwise the first prefab is stretched six
                    // times in width.
                    var isVertical = CurrentSelectPieces[i].PieceX == CurrentSelectPieces[i - 1].PieceX;
                    var newLine = Instantiate(line_prbs[isVertical ? 1 : 0], pieceNet, false);
                    if (isVertical)
                    {
                        newLine.transform.localScale = new Vector3(1, 6);
                    }
                    else
                    {
                        newLine.transform.localScale = new Vector3(6, 1);
                    }

                    // Placed at the midpoint of the two pieces, shifted by a fixed (67, 54), and
                    // removed after the same 0.75 s that the refill waits.
                    newLine.transform.localPosition = new Vector2((firstPos.x + secondPos.x) / 2 + 67, (firstPos.y + secondPos.y) / 2 + 54);
                    Destroy(newLine, 0.75f);
                }

                firstPos = secondPos;
                App.Trace(CurrentSelectPieces[i].PieceX + "|" + CurrentSelectPieces[i].PieceY + "|" + CurrentSelectPieces[i].transform.localPosition.x + "|" + CurrentSelectPieces[i].transform.localPosition.y);
            }

            // Chains of up to four earn two points per piece and longer chains one per piece:
            // three pieces give 6, four give 8, five give 5.
            score += CurrentSelectPieces.Count > 4 ? CurrentSelectPieces.Count : 2 * CurrentSelectPieces.Count;
            scoreText.text = score.ToString();

            if (score >= scoreTarget)
            {
                // Targets run 60, 120, 240, 480 for levels 1 to 4 and 720 for level 5, since only
                // levels above 3 multiply by 1.5; one release raises at most one level.
                scoreTarget = level > 3 ? (int)(1.5f * scoreTarget) : (2 * scoreTarget);
                level++;
                levelText.text = "LEVEL: " + level;
                ResetTime();
            }

            // The refill works on a copy, since a press during the wait clears the shared list.
            var pieces = CurrentSelectPieces.ToList();
            yield return new WaitForSeconds(0.75f);

            for (int i = 0; i < pieces.Count; i++)
            {
                pieces[i].gameObject.SetActive(false);

                // The name asked for is a random index as text; when no inactive piece has that
                // name, the loop below instantiates a fresh random one instead.
                var newPiece = SpawnPiece(UnityEngine.Random.Range(0, piece_target_list.Count).ToString());

                while (newPiece == null)
                {
                    newPiece = SpawnPiece();
                }

                currentPieceId++;
                newPiece.PieceId = currentPieceId;
                newPiece.PieceX = pieces[i].PieceX;
                newPiece.PieceY = pieces[i].PieceY;
                // The new piece takes over the old cell, is drawn behind its siblings, and pops
                // from 0.75 to full size over 0.25 s.
                newPiece.transform.localPosition = pieces[i].transform.localPosition;
                newPiece.transform.localScale = Vector2.one * 0.75f;
                newPiece.transform.SetAsFirstSibling();
                newPiece.gameObject.SetActive(true);
                newPiece.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
            }
        }
    }

    public void ChangeUI(int type)
    {
        PlayerPrefs.SetInt("current_ui", type);
        PlayerPrefs.Save();
        piece_target_list.Clear();
        for (int i = 0; i < spawnedObjs.Count; i++)
        {
            Destroy(spawnedObjs[i].gameObject);
        }

        spawnedObjs.Clear();

        switch (type)
        {
            case 0:
                piece_target_list.AddRange(piece_prbs1);
                break;
            case 1:
                piece_target_list.AddRange(piece_prbs2);
                break;
            case 2:
                piece_target_list.AddRange(piece_prbs3);
                break;
        }
        popIAP.SetActive(false);
        popStart.SetActive(true);
    }

    private void ResetTime()
    {
        if (countDownThread != null)
        {
            StopCoroutine(countDownThread);
        }

        time = 60 * 2;
        countDownThread = TimeCountDown();
        StartCoroutine(countDownThread);
    }

    IEnumerator TimeCountDown()
    {
        while (time > 0)
        {
            // Minutes and seconds from the remaining count: 75 gives 1 and 15.
            timeCountText.text = App.FormatNumberWithZero(time / 60) + ":" + App.FormatNumberWithZero(time % 60);
            yield return new WaitForSeconds(1);
            time--;
        }

        timeCountText.text = "0:00";
        ShowGameOver();
    }

    void ShowGameOver()
    {
        gameOVerText.text = "Score: " + App.FormatMoney(score);
        popGameOver.transform.position = popTargetPos.position;
        popGameOver.SetActive(true);
    }
}
