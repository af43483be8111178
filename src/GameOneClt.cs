/*
 * Runs a five-reel, three-row slot machine screen with 20 pay lines. A spin request either goes to
 * the server or, in practice mode, picks a canned result, and the result JSON drives the reel
 * animation and the win display. Spin starts one coroutine per column that scrolls pooled icons
 * and stops on the result, while ShowRs waits for the reels, shows win popups and highlights the
 * paying lines. completeRun (5 once every reel has stopped) and slotGameState together gate each
 * new spin, the auto-spin loop and leaving the screen. Socket and lobby events are subscribed in
 * Start and unsubscribed in BackToHome.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Linq;
using SLOTGAME;
using Spine.Unity;
using DG.Tweening;

public class GameOneClt : MonoBehaviour
{
    /// <summary>
    /// Static handle to the controller. Awake overwrites it, so the most recently woken instance
    /// wins.
    /// </summary>
    public static GameOneClt Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        // Caps rendering at 60 frames per second while this screen is loaded.
        Application.targetFrameRate = 60;
    }

    #region Fake
    /// <summary>
    /// Canned results for practice mode, picked at random by StartSendRequestSpin. Each entry has
    /// result_full (15 icon names, row by row, five per row), win_icon entries whose icon text is a
    /// count followed by the icon name and whose line_num is 1-based, total_prize, win_chips and
    /// sometimes spec_prize. These entries have no chips, jackpot or pay_lines fields, which is why
    /// ShowRs reads chips and jackpot only outside practice mode and reads win_icon instead of
    /// pay_lines.
    /// </summary>
    List<JSONObject> fakeData = new List<JSONObject>()
    {
        new JSONObject("{\"result_full\":[\"icon 7\", \"icon 5\", \"icon 5\", \"icon 2\", \"icon 3\", \"icon 3\", \"icon 3\", \"icon 6\", \"icon 4\", \"icon 7\", \"icon 3\", \"icon 6\", \"icon 5\", \"icon 6\", \"icon 7\"],\"result_line\": [[\"icon 2\",\"icon 3\",\"icon 5\",\"icon 5\",\"icon 7\"],[\"icon 3\",\"icon 3\",\"icon 4\",\"icon 6\",\"icon 7\"],[\"icon 3\",\"icon 5\",\"icon 6\",\"icon 6\",\"icon 7\"],[\"icon 3\",\"icon 3\",\"icon 4\",\"icon 5\",\"icon 7\"],[\"icon 3\",\"icon 3\",\"icon 4\",\"icon 5\",\"icon 7\"],[\"icon 2\",\"icon 3\",\"icon 5\",\"icon 6\",\"icon 7\"],[\"icon 3\",\"icon 6\",\"icon 6\",\"icon 6\",\"icon 7\"],[\"icon 3\",\"icon 5\",\"icon 6\",\"icon 6\",\"icon 7\"],[\"icon 2\",\"icon 3\",\"icon 5\",\"icon 5\",\"icon 7\"],[\"icon 2\",\"icon 3\",\"icon 5\",\"icon 5\",\"icon 7\"],[\"icon 3\",\"icon 3\",\"icon 4\",\"icon 5\",\"icon 7\"],[\"icon 3\",\"icon 3\",\"icon 4\",\"icon 5\",\"icon 7\"],[\"icon 2\",\"icon 3\",\"icon 6\",\"icon 6\",\"icon 7\"],[\"icon 3\",\"icon 5\",\"icon 6\",\"icon 6\",\"icon 7\"],[\"icon 3\",\"icon 3\",\"icon 4\",\"icon 6\",\"icon 7\"],[\"icon 2\",\"icon 3\",\"icon 5\",\"icon 5\",\"icon 7\"],[\"icon 3\",\"icon 3\",\"icon 4\",\"icon 6\",\"icon 7\"],[\"icon 3\",\"icon 5\",\"icon 6\",\"icon 6\",\"icon 7\"],[\"icon 2\",\"icon 3\",\"icon 3\",\"icon 6\",\"icon 6\"],[\"icon 5\",\"icon 6\",\"icon 6\",\"icon 7\",\"icon 7\"]],\"win_icon\": [{\"icon\":\"3 icon 6\",\"value\":\"2\",\"line_num\":7}],\"total_prize\":2,\"win_chips\":200}",-2,false,false),
        new JSONObject("{\"result_full\":[\"icon 4\", \"icon 2\", \"icon 1\", \"icon 7\", \"icon 2\", \"icon 3\", \"icon 4\", \"icon 4\", \"icon 4\", \"icon 4\", \"icon 7\", \"icon 6\", \"icon 7\", \"icon 2\", \"icon 4\"],\"result_line\": [[\"icon 1\",\"icon 2\",\"icon 2\",\"icon 4\",\"icon 7\"],[\"icon 3\",\"icon 4\",\"icon 4\",\"icon 4\",\"icon 4\"],[\"icon 2\",\"icon 4\",\"icon 6\",\"icon 7\",\"icon 7\"],[\"icon 1\",\"icon 3\",\"icon 4\",\"icon 4\",\"icon 4\"],[\"icon 3\",\"icon 4\",\"icon 4\",\"icon 4\",\"icon 7\"],[\"icon 2\",\"icon 2\",\"icon 4\",\"icon 4\",\"icon 7\"],[\"icon 2\",\"icon 4\",\"icon 4\",\"icon 6\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 2\",\"icon 4\",\"icon 6\"],[\"icon 2\",\"icon 4\",\"icon 7\",\"icon 7\",\"icon 7\"],[\"icon 2\",\"icon 3\",\"icon 4\",\"icon 7\",\"icon 7\"],[\"icon 1\",\"icon 4\",\"icon 4\",\"icon 4\",\"icon 7\"],[\"icon 2\",\"icon 4\",\"icon 4\",\"icon 4\",\"icon 7\"],[\"icon 3\",\"icon 4\",\"icon 4\",\"icon 6\",\"icon 7\"],[\"icon 2\",\"icon 2\",\"icon 3\",\"icon 4\",\"icon 4\"],[\"icon 4\",\"icon 4\",\"icon 4\",\"icon 4\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 3\",\"icon 4\",\"icon 7\"],[\"icon 2\",\"icon 4\",\"icon 4\",\"icon 4\",\"icon 4\"],[\"icon 2\",\"icon 3\",\"icon 4\",\"icon 6\",\"icon 7\"],[\"icon 2\",\"icon 4\",\"icon 6\",\"icon 7\",\"icon 7\"],[\"icon 2\",\"icon 2\",\"icon 4\",\"icon 4\",\"icon 4\"]],\"win_icon\": [{\"icon\":\"4 icon 4\",\"value\":\"20\",\"line_num\":2},{\"icon\":\"3 icon 4\",\"value\":\"4\",\"line_num\":4},{\"icon\":\"3 icon 4\",\"value\":\"4\",\"line_num\":5},{\"icon\":\"3 icon 4\",\"value\":\"4\",\"line_num\":11},{\"icon\":\"3 icon 4\",\"value\":\"4\",\"line_num\":12},{\"icon\":\"4 icon 4\",\"value\":\"20\",\"line_num\":15},{\"icon\":\"4 icon 4\",\"value\":\"20\",\"line_num\":17},{\"icon\":\"3 icon 4\",\"value\":\"4\",\"line_num\":20}],\"total_prize\":80,\"win_chips\":800000}",-2,false,false),
        new JSONObject("{\"result_full\":[\"icon 3\", \"icon 6\", \"icon 2\", \"icon 1\", \"icon 1\", \"icon 2\", \"icon 4\", \"icon 2\", \"icon 1\", \"icon 5\", \"icon 5\", \"icon 1\", \"icon 1\", \"icon 3\", \"icon 7\"],\"result_line\": [[\"icon 1\",\"icon 1\",\"icon 2\",\"icon 3\",\"icon 6\"],[\"icon 1\",\"icon 2\",\"icon 2\",\"icon 4\",\"icon 5\"],[\"icon 1\",\"icon 1\",\"icon 3\",\"icon 5\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 2\",\"icon 4\",\"icon 5\"],[\"icon 1\",\"icon 1\",\"icon 2\",\"icon 4\",\"icon 5\"],[\"icon 1\",\"icon 1\",\"icon 2\",\"icon 3\",\"icon 6\"],[\"icon 1\",\"icon 2\",\"icon 3\",\"icon 5\",\"icon 7\"],[\"icon 1\",\"icon 1\",\"icon 2\",\"icon 3\",\"icon 3\"],[\"icon 1\",\"icon 1\",\"icon 5\",\"icon 6\",\"icon 7\"],[\"icon 1\",\"icon 1\",\"icon 2\",\"icon 5\",\"icon 6\"],[\"icon 1\",\"icon 2\",\"icon 4\",\"icon 5\",\"icon 7\"],[\"icon 1\",\"icon 1\",\"icon 1\",\"icon 3\",\"icon 4\"],[\"icon 1\",\"icon 1\",\"icon 2\",\"icon 2\",\"icon 5\"],[\"icon 2\",\"icon 2\",\"icon 3\",\"icon 5\",\"icon 6\"],[\"icon 1\",\"icon 2\",\"icon 4\",\"icon 5\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 2\",\"icon 5\",\"icon 6\"],[\"icon 1\",\"icon 1\",\"icon 2\",\"icon 3\",\"icon 4\"],[\"icon 1\",\"icon 1\",\"icon 2\",\"icon 3\",\"icon 5\"],[\"icon 1\",\"icon 1\",\"icon 1\",\"icon 2\",\"icon 5\"],[\"icon 2\",\"icon 3\",\"icon 3\",\"icon 6\",\"icon 7\"]],\"win_icon\": [{\"icon\":\"3 icon 1\",\"value\":\"5\",\"line_num\":12},{\"icon\":\"3 icon 1\",\"value\":\"5\",\"line_num\":19}],\"total_prize\":10,\"win_chips\":100000}",-2,false,false),
        new JSONObject("{\"result_full\":[\"icon 1\", \"icon 1\", \"icon 3\", \"icon 6\", \"icon 6\", \"icon 1\", \"icon 6\", \"icon 6\", \"icon 1\", \"icon 3\", \"icon 2\", \"icon 3\", \"icon 5\", \"icon 5\", \"icon 4\"],\"result_line\": [[\"icon 1\",\"icon 1\",\"icon 3\",\"icon 6\",\"icon 6\"],[\"icon 1\",\"icon 1\",\"icon 3\",\"icon 6\",\"icon 6\"],[\"icon 2\",\"icon 3\",\"icon 4\",\"icon 5\",\"icon 5\"],[\"icon 1\",\"icon 1\",\"icon 3\",\"icon 3\",\"icon 6\"],[\"icon 1\",\"icon 1\",\"icon 3\",\"icon 5\",\"icon 6\"],[\"icon 1\",\"icon 1\",\"icon 6\",\"icon 6\",\"icon 6\"],[\"icon 2\",\"icon 3\",\"icon 4\",\"icon 5\",\"icon 6\"],[\"icon 1\",\"icon 3\",\"icon 3\",\"icon 5\",\"icon 6\"],[\"icon 1\",\"icon 2\",\"icon 4\",\"icon 5\",\"icon 6\"],[\"icon 1\",\"icon 1\",\"icon 3\",\"icon 5\",\"icon 6\"],[\"icon 1\",\"icon 2\",\"icon 3\",\"icon 4\",\"icon 6\"],[\"icon 1\",\"icon 1\",\"icon 5\",\"icon 6\",\"icon 6\"],[\"icon 1\",\"icon 3\",\"icon 3\",\"icon 6\",\"icon 6\"],[\"icon 1\",\"icon 1\",\"icon 3\",\"icon 5\",\"icon 6\"],[\"icon 1\",\"icon 2\",\"icon 4\",\"icon 6\",\"icon 6\"],[\"icon 1\",\"icon 1\",\"icon 3\",\"icon 3\",\"icon 6\"],[\"icon 1\",\"icon 1\",\"icon 6\",\"icon 6\",\"icon 6\"],[\"icon 1\",\"icon 3\",\"icon 3\",\"icon 5\",\"icon 5\"],[\"icon 2\",\"icon 3\",\"icon 6\",\"icon 6\",\"icon 6\"],[\"icon 1\",\"icon 1\",\"icon 4\",\"icon 5\",\"icon 6\"]],\"win_icon\": [{\"icon\":\"3 icon 6\",\"value\":\"2\",\"line_num\":6},{\"icon\":\"3 icon 6\",\"value\":\"2\",\"line_num\":17},{\"icon\":\"3 icon 6\",\"value\":\"2\",\"line_num\":19}],\"total_prize\":6,\"win_chips\":60000}",-2,false,false),
        new JSONObject("{\"result_full\":[\"icon 7\", \"icon 2\", \"icon 1\", \"icon 6\", \"icon 1\", \"icon 2\", \"icon 1\", \"icon 2\", \"icon 7\", \"icon 7\", \"icon 7\", \"icon 1\", \"icon 3\", \"icon 2\", \"icon 6\"],\"result_line\": [[\"icon 1\",\"icon 1\",\"icon 2\",\"icon 6\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 2\",\"icon 7\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 3\",\"icon 6\",\"icon 7\"],[\"icon 1\",\"icon 1\",\"icon 2\",\"icon 7\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 3\",\"icon 7\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 2\",\"icon 6\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 2\",\"icon 6\",\"icon 7\"],[\"icon 1\",\"icon 1\",\"icon 1\",\"icon 2\",\"icon 7\"],[\"icon 2\",\"icon 3\",\"icon 6\",\"icon 6\",\"icon 7\"],[\"icon 2\",\"icon 2\",\"icon 3\",\"icon 6\",\"icon 7\"],[\"icon 1\",\"icon 1\",\"icon 6\",\"icon 7\",\"icon 7\"],[\"icon 1\",\"icon 1\",\"icon 3\",\"icon 7\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 2\",\"icon 6\",\"icon 7\"],[\"icon 2\",\"icon 2\",\"icon 2\",\"icon 2\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 6\",\"icon 7\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 2\",\"icon 6\",\"icon 7\"],[\"icon 1\",\"icon 1\",\"icon 2\",\"icon 7\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 2\",\"icon 3\",\"icon 7\"],[\"icon 1\",\"icon 1\",\"icon 2\",\"icon 6\",\"icon 7\"],[\"icon 2\",\"icon 2\",\"icon 2\",\"icon 6\",\"icon 7\"]],\"win_icon\": [{\"icon\":\"3 icon 1\",\"value\":\"5\",\"line_num\":8},{\"icon\":\"4 icon 2\",\"value\":\"\",\"line_num\":14},{\"icon\":\"3 icon 2\",\"value\":\"\",\"line_num\":20}],\"total_prize\":605,\"win_chips\":6050000,\"spec_prize\":\"BIGWIN\"}",-2,false,false),
        new JSONObject("{\"result_full\":[\"icon 6\", \"icon 3\", \"icon 3\", \"icon 7\", \"icon 5\", \"icon 3\", \"icon 2\", \"icon 3\", \"icon 2\", \"icon 2\", \"icon 6\", \"icon 6\", \"icon 7\", \"icon 1\", \"icon 2\"],\"result_line\": [[\"icon 3\",\"icon 3\",\"icon 5\",\"icon 6\",\"icon 7\"],[\"icon 2\",\"icon 2\",\"icon 2\",\"icon 3\",\"icon 3\"],[\"icon 1\",\"icon 2\",\"icon 6\",\"icon 6\",\"icon 7\"],[\"icon 2\",\"icon 2\",\"icon 2\",\"icon 3\",\"icon 3\"],[\"icon 2\",\"icon 2\",\"icon 2\",\"icon 3\",\"icon 7\"],[\"icon 3\",\"icon 3\",\"icon 5\",\"icon 6\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 3\",\"icon 6\",\"icon 6\"],[\"icon 1\",\"icon 3\",\"icon 5\",\"icon 6\",\"icon 6\"],[\"icon 2\",\"icon 3\",\"icon 6\",\"icon 7\",\"icon 7\"],[\"icon 2\",\"icon 3\",\"icon 3\",\"icon 7\",\"icon 7\"],[\"icon 2\",\"icon 2\",\"icon 2\",\"icon 3\",\"icon 6\"],[\"icon 2\",\"icon 2\",\"icon 5\",\"icon 6\",\"icon 7\"],[\"icon 2\",\"icon 3\",\"icon 3\",\"icon 6\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 3\",\"icon 3\",\"icon 3\"],[\"icon 2\",\"icon 2\",\"icon 2\",\"icon 3\",\"icon 6\"],[\"icon 2\",\"icon 3\",\"icon 3\",\"icon 3\",\"icon 7\"],[\"icon 2\",\"icon 2\",\"icon 3\",\"icon 5\",\"icon 6\"],[\"icon 1\",\"icon 2\",\"icon 3\",\"icon 6\",\"icon 7\"],[\"icon 3\",\"icon 5\",\"icon 6\",\"icon 6\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 3\",\"icon 3\",\"icon 6\"]],\"win_icon\": [{\"icon\":\"3 icon 2\",\"value\":\"\",\"line_num\":2},{\"icon\":\"3 icon 2\",\"value\":\"\",\"line_num\":4},{\"icon\":\"3 icon 2\",\"value\":\"\",\"line_num\":5},{\"icon\":\"3 icon 2\",\"value\":\"\",\"line_num\":11},{\"icon\":\"3 icon 3\",\"value\":\"\",\"line_num\":14},{\"icon\":\"3 icon 2\",\"value\":\"\",\"line_num\":15},{\"icon\":\"3 icon 3\",\"value\":\"\",\"line_num\":16}],\"total_prize\":540,\"win_chips\":5400000,\"spec_prize\":\"BONUS\"}",-2,false,false),
        new JSONObject("{\"result_full\":[\"icon 2\", \"icon 7\", \"icon 1\", \"icon 2\", \"icon 4\", \"icon 4\", \"icon 6\", \"icon 7\", \"icon 1\", \"icon 2\", \"icon 1\", \"icon 2\", \"icon 2\", \"icon 5\", \"icon 2\"],\"result_line\": [[\"icon 1\",\"icon 2\",\"icon 2\",\"icon 4\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 4\",\"icon 6\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 2\",\"icon 2\",\"icon 5\"],[\"icon 1\",\"icon 1\",\"icon 2\",\"icon 4\",\"icon 6\"],[\"icon 1\",\"icon 2\",\"icon 2\",\"icon 4\",\"icon 6\"],[\"icon 2\",\"icon 2\",\"icon 4\",\"icon 7\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 2\",\"icon 5\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 2\",\"icon 4\",\"icon 5\"],[\"icon 1\",\"icon 2\",\"icon 2\",\"icon 2\",\"icon 7\"],[\"icon 2\",\"icon 2\",\"icon 2\",\"icon 4\",\"icon 7\"],[\"icon 1\",\"icon 1\",\"icon 1\",\"icon 2\",\"icon 6\"],[\"icon 1\",\"icon 2\",\"icon 2\",\"icon 4\",\"icon 6\"],[\"icon 2\",\"icon 2\",\"icon 2\",\"icon 4\",\"icon 7\"],[\"icon 2\",\"icon 4\",\"icon 5\",\"icon 7\",\"icon 7\"],[\"icon 1\",\"icon 1\",\"icon 2\",\"icon 6\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 2\",\"icon 4\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 4\",\"icon 6\",\"icon 7\"],[\"icon 2\",\"icon 2\",\"icon 2\",\"icon 4\",\"icon 5\"],[\"icon 1\",\"icon 2\",\"icon 2\",\"icon 4\",\"icon 7\"],[\"icon 2\",\"icon 2\",\"icon 5\",\"icon 7\",\"icon 7\"]],\"win_icon\": [{\"icon\":\"3 icon 2\",\"value\":\"\",\"line_num\":3},{\"icon\":\"3 icon 2\",\"value\":\"\",\"line_num\":9},{\"icon\":\"3 icon 2\",\"value\":\"\",\"line_num\":10},{\"icon\":\"3 icon 1\",\"value\":\"5\",\"line_num\":11},{\"icon\":\"3 icon 2\",\"value\":\"\",\"line_num\":13},{\"icon\":\"3 icon 2\",\"value\":\"\",\"line_num\":18}],\"total_prize\":505,\"win_chips\":5050000,\"spec_prize\":\"BIGWIN\"}",-2,false,false),
        new JSONObject("{\"result_full\":[\"icon 1\", \"icon 1\", \"icon 5\", \"icon 1\", \"icon 1\", \"icon 6\", \"icon 5\", \"icon 1\", \"icon 5\", \"icon 2\", \"icon 4\", \"icon 6\", \"icon 2\", \"icon 5\", \"icon 4\"],\"result_line\": [[\"icon 1\",\"icon 1\",\"icon 1\",\"icon 1\",\"icon 5\"],[\"icon 1\",\"icon 2\",\"icon 5\",\"icon 5\",\"icon 6\"],[\"icon 2\",\"icon 4\",\"icon 4\",\"icon 5\",\"icon 6\"],[\"icon 2\",\"icon 5\",\"icon 5\",\"icon 5\",\"icon 6\"],[\"icon 2\",\"icon 2\",\"icon 5\",\"icon 5\",\"icon 6\"],[\"icon 1\",\"icon 1\",\"icon 1\",\"icon 1\",\"icon 1\"],[\"icon 1\",\"icon 4\",\"icon 4\",\"icon 5\",\"icon 6\"],[\"icon 1\",\"icon 1\",\"icon 5\",\"icon 5\",\"icon 6\"],[\"icon 1\",\"icon 1\",\"icon 2\",\"icon 4\",\"icon 4\"],[\"icon 1\",\"icon 1\",\"icon 2\",\"icon 2\",\"icon 6\"],[\"icon 4\",\"icon 4\",\"icon 5\",\"icon 5\",\"icon 5\"],[\"icon 1\",\"icon 1\",\"icon 2\",\"icon 5\",\"icon 5\"],[\"icon 1\",\"icon 1\",\"icon 2\",\"icon 6\",\"icon 6\"],[\"icon 1\",\"icon 1\",\"icon 2\",\"icon 5\",\"icon 6\"],[\"icon 1\",\"icon 4\",\"icon 4\",\"icon 5\",\"icon 5\"],[\"icon 1\",\"icon 1\",\"icon 2\",\"icon 5\",\"icon 6\"],[\"icon 1\",\"icon 1\",\"icon 1\",\"icon 5\",\"icon 5\"],[\"icon 2\",\"icon 2\",\"icon 5\",\"icon 6\",\"icon 6\"],[\"icon 1\",\"icon 1\",\"icon 1\",\"icon 4\",\"icon 6\"],[\"icon 1\",\"icon 1\",\"icon 1\",\"icon 4\",\"icon 5\"]],\"win_icon\": [{\"icon\":\"4 icon 1\",\"value\":\"30\",\"line_num\":1},{\"icon\":\"3 icon 5\",\"value\":\"3\",\"line_num\":4},{\"icon\":\"5 icon 1\",\"value\":\"JACKPOT\",\"line_num\":6},{\"icon\":\"3 icon 5\",\"value\":\"3\",\"line_num\":11},{\"icon\":\"3 icon 1\",\"value\":\"5\",\"line_num\":17},{\"icon\":\"3 icon 1\",\"value\":\"5\",\"line_num\":19},{\"icon\":\"3 icon 1\",\"value\":\"5\",\"line_num\":20}],\"total_prize\":5051,\"win_chips\":50510000,\"spec_prize\":\"JACKPOT\"}",-2,false,false),
        new JSONObject("{\"result_full\":[\"icon 4\", \"icon 1\", \"icon 1\", \"icon 1\", \"icon 6\", \"icon 4\", \"icon 6\", \"icon 7\", \"icon 5\", \"icon 2\", \"icon 1\", \"icon 7\", \"icon 1\", \"icon 5\", \"icon 1\"],\"result_line\": [[\"icon 1\",\"icon 1\",\"icon 1\",\"icon 4\",\"icon 6\"],[\"icon 2\",\"icon 4\",\"icon 5\",\"icon 6\",\"icon 7\"],[\"icon 1\",\"icon 1\",\"icon 1\",\"icon 5\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 4\",\"icon 5\",\"icon 6\"],[\"icon 1\",\"icon 2\",\"icon 4\",\"icon 5\",\"icon 6\"],[\"icon 1\",\"icon 1\",\"icon 4\",\"icon 6\",\"icon 7\"],[\"icon 1\",\"icon 1\",\"icon 5\",\"icon 7\",\"icon 7\"],[\"icon 1\",\"icon 4\",\"icon 5\",\"icon 6\",\"icon 7\"],[\"icon 1\",\"icon 1\",\"icon 1\",\"icon 1\",\"icon 1\"],[\"icon 1\",\"icon 1\",\"icon 1\",\"icon 2\",\"icon 4\"],[\"icon 1\",\"icon 1\",\"icon 1\",\"icon 5\",\"icon 6\"],[\"icon 1\",\"icon 4\",\"icon 5\",\"icon 6\",\"icon 6\"],[\"icon 1\",\"icon 2\",\"icon 4\",\"icon 7\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 4\",\"icon 5\",\"icon 7\"],[\"icon 1\",\"icon 1\",\"icon 5\",\"icon 6\",\"icon 7\"],[\"icon 1\",\"icon 1\",\"icon 1\",\"icon 2\",\"icon 4\"],[\"icon 4\",\"icon 5\",\"icon 6\",\"icon 6\",\"icon 7\"],[\"icon 1\",\"icon 2\",\"icon 4\",\"icon 5\",\"icon 7\"],[\"icon 1\",\"icon 1\",\"icon 6\",\"icon 7\",\"icon 7\"],[\"icon 1\",\"icon 1\",\"icon 4\",\"icon 5\",\"icon 7\"]],\"win_icon\": [{\"icon\":\"3 icon 1\",\"value\":\"5\",\"line_num\":1},{\"icon\":\"3 icon 1\",\"value\":\"5\",\"line_num\":3},{\"icon\":\"5 icon 1\",\"value\":\"JACKPOT\",\"line_num\":9},{\"icon\":\"3 icon 1\",\"value\":\"5\",\"line_num\":10},{\"icon\":\"3 icon 1\",\"value\":\"5\",\"line_num\":11},{\"icon\":\"3 icon 1\",\"value\":\"5\",\"line_num\":16}],\"total_prize\":5025,\"win_chips\":50250000,\"spec_prize\":\"JACKPOT\"}",-2,false,false)
    };
    #endregion

    const float timePerRunOri = 1;
    public LineIcon[] lineIcons;
    /// <summary>
    /// Copy of lineIcons, sorted in Start by the number printed on each icon, so SetLines can
    /// address a line by its zero-based position.
    /// </summary>
    List<LineIcon> _lineIcons = new List<LineIcon>();
    /// <summary>
    /// One moving container per reel column. Spin scrolls each one down, and the next spin shifts
    /// it back to y = 0.
    /// </summary>
    public Transform[] pieceNets;
    /// <summary>
    /// Parent for icons that are idle in the pool or being moved between reel containers.
    /// </summary>
    public Transform poolingNet;
    public Transform pieceStartPos;
    public Transform pieceEndPos;
    public Transform[] targetPosPos;

    public PieceIcon[] pieceIcons;
    /// <summary>
    /// Every icon ever created. SpawnPieceIcon treats any icon whose GameObject is inactive as free
    /// to reuse.
    /// </summary>
    List<PieceIcon> pooledPieceIcons = new List<PieceIcon>();
    /// <summary>
    /// Icons currently on each column's strip, in spawn order from bottom to top. After a spin
    /// settles, each column's list holds only the three visible icons.
    /// </summary>
    Dictionary<int, List<PieceIcon>> pieceIconsInOneSpin = new Dictionary<int, List<PieceIcon>>();
    /// <summary>
    /// The 15 visible result icons, indexed like result_full: row-major, top row first, five per
    /// row.
    /// </summary>
    List<PieceIcon> _pieceIconsInOneSpin = new List<PieceIcon>();

    public Transform btnSpinFx;
    /// <summary>
    /// Pay-line overlays, indexed by line number minus one.
    /// </summary>
    public GameObject[] connectedRsLines;

    /// <summary>
    /// Bet per line. It is 0 in practice mode, and the total bet is this value times the number of
    /// selected lines.
    /// </summary>
    long CurrentBet = 100;
    public TextMeshProUGUI rsWinASpinValue;

    [Header("--- HEADER ---")]
    public TextMeshProUGUI txtUserMoney;
    public TextMeshProUGUI txtCurrentChestValue;

    [Header("--- FOTTER ---")]
    public TextMeshProUGUI txtSelectedLinesCount;
    public TextMeshProUGUI txtCurrentBet;
    public TextMeshProUGUI txtTotalBet;
    public TextMeshProUGUI txtTotalWin;
    public TextMeshProUGUI txtReeSpinsNum;
    public Image btnAutoSpinFx;
    public Button[] btns;

    [Header("--- POPPUP ---")]
    public Transform targetPopupPos;
    public PotBreakBigWinCtl potBreakCtl;
    public PotBreakBigWinCtl bigWinCtl;
    public PotBreakBigWinCtl bonusCtl;
    public PopLineSelectCtl popLineSelectCtl;
    public PopGameTableList popGloryCtl;
    public PopGameTableList popHisCtl;
    public PopUpSimpleCtl popHelpCtl;
    public PopSelectBet popBetSelectCtl;
    public PopGoldRushCtl popGoldRushCtl;
    public GameObject popNorRs;
    public DialogCtl popNoti;

    [Header("Sound")]
    public AudioSource[] sounds;
    public AudioClip[] soundClips;
    public AudioClip bgClips;

    [Header("--- OTHER ---")]
    public Sprite[] sprts;
    public Animator characterAnimator;
    public SkeletonGraphic skeletonAnimation;

    /// <summary>
    /// Selection flag per pay line: 1 means selected and 0 means not. Index i is line i + 1.
    /// </summary>
    int[] currlineSelectList = new int[20];

    /// <summary>
    /// Each lineN lists the five grid cells of pay line N, one per column, as indexes into the
    /// 15-cell row-major grid. Cells 0–4 are the top row, 5–9 the middle row and 10–14 the bottom
    /// row, so line4 uses the middle row except for the top cell in the third column.
    /// </summary>
    int[] line1 = { 0, 1, 2, 3, 4 };
    int[] line2 = { 5, 6, 7, 8, 9 };
    int[] line3 = { 10, 11, 12, 13, 14 };
    int[] line4 = { 5, 6, 2, 8, 9 };
    int[] line5 = { 5, 6, 12, 8, 9 };
    int[] line6 = { 0, 1, 7, 3, 4 };
    int[] line7 = { 10, 11, 7, 13, 14 };
    int[] line8 = { 0, 11, 2, 13, 4 };
    int[] line9 = { 10, 1, 12, 3, 14 };
    int[] line10 = { 5, 1, 12, 3, 9 };
    int[] line11 = { 10, 6, 2, 8, 14 };
    int[] line12 = { 0, 6, 12, 8, 4 };
    int[] line13 = { 5, 11, 7, 3, 9 };
    int[] line14 = { 5, 1, 7, 13, 9 };
    int[] line15 = { 10, 6, 7, 8, 14 };
    int[] line16 = { 5, 1, 2, 3, 9 };
    int[] line17 = { 0, 6, 7, 8, 4 };
    int[] line18 = { 5, 11, 12, 13, 9 };
    int[] line19 = { 10, 11, 7, 3, 4 };
    int[] line20 = { 0, 1, 7, 13, 14 };

    /// <summary>
    /// Pay-line cell lists in line order. ShowRs looks up line_num - 1 here to find which result
    /// icons belong to a winning line.
    /// </summary>
    List<int[]> lsToCompare = new List<int[]>();

    float timePerRun;
    /// <summary>
    /// Number of reel columns that have finished their scroll tween. 5 means the reels are idle,
    /// and Spin sets it to 0.
    /// </summary>
    int completeRun = 5;
    int currentSeletedLinesCount = 0;
    long currentChestValue = 0;
    long currentUserMoney = 0;
    /// <summary>
    /// Before the first spin the reel containers are still at y = 0, so Spin skips shifting them
    /// back.
    /// </summary>
    bool isFirstSpin = true;
    bool autoSpin = false;
    bool isTestSpin = false;
    /// <summary>
    /// Set when a joined room reports free spins. The next request then skips the balance check
    /// once.
    /// </summary>
    bool nextSpinIsFree = false;

    SlotGameState slotGameState;
    /// <summary>
    /// The running ShowRs coroutine. Spin stops it so that a new spin cuts short the display of the
    /// previous result.
    /// </summary>
    IEnumerator showRsThread;
    IEnumerator chestValueThread;
    IEnumerator userMoneytThread;

    private void Start()
    {
        // sounds[0] is the background music source and sounds[1] is the effects source used by
        // PlaySound.
        sounds[0].clip = bgClips;
       
        if (LobbyCtl.Instance.localSavedData["sound_bg"].b)
        {
            sounds[0].Play();
        }

        // Listeners go in first so that server replies arriving while the screen is set up are
        // handled.
        AddResponseListener();
        slotGameState = SlotGameState.ready;
        btnAutoSpinFx.sprite = sprts[0];
        CurrentBet = 100;
        currentSeletedLinesCount = 20;
        txtSelectedLinesCount.text = currentSeletedLinesCount.ToString();
        txtCurrentBet.text = App.FormatMoney(CurrentBet);
        txtTotalBet.text = App.FormatMoney(CurrentBet * currentSeletedLinesCount);
        txtTotalWin.text = "0";
        txtReeSpinsNum.text = Const.currentRoom["freeSpin"].i.ToString();
        currentUserMoney = LobbyCtl.Instance.me.gold;
        txtUserMoney.text = App.FormatMoney(currentUserMoney);
        // The chest starts at 0 here, so any positive room fund tweens up from zero.
        SetChestValue(Const.currentRoom["room"]["funds"].i);
        popNorRs.SetActive(false);

        lsToCompare = new List<int[]>()
        {
            line1, line2, line3, line4, line5, line6, line7, line8, line9, line10, line11, line12, line13, line14, line15, line16, line17, line18, line19, line20
        };
        timePerRun = timePerRunOri;

        _lineIcons.AddRange(lineIcons);
        // int.Parse needs every line icon's text to be a plain integer, otherwise Start throws at
        // this point.
        _lineIcons = _lineIcons.OrderBy(x => int.Parse(x.txt.text)).ToList();

        // One strip list per column must exist before SpawnFirstEles and Spin add icons to it.
        for (int i = 0; i < 5; i++)
        {
            pieceIconsInOneSpin.Add(i, new List<PieceIcon>());
        }

        // All 20 lines start selected, matching the count of 20 set above.
        for (int i = 0; i < 20; i++)
        {
            currlineSelectList[i] = 1;
        }


        SpawnFirstEles();

        // Starts the spin-button shine after 1 s and repeats it every 3 s. ActiveFxForBtnSpin
        // plays it only while the reels are idle.
        InvokeRepeating("ActiveFxForBtnSpin", 1f, 3);

        // The bet picker opens straight away, so the player chooses a room stake or practice mode
        // before spinning.
        ShowPopBetSelect();
    }

    /// <summary>
    /// type is the zero-based line index into the sorted line icons.
    /// </summary>
    public void SetLines(int type, bool active)
    {
        _lineIcons[type].SetActive(active);
    }

    /// <summary>
    /// Starts a spin from a result object, from the server reply or from the canned list. It
    /// refuses unless the game is ready, all five reels are idle and at least one line is selected.
    /// </summary>
    void Spin(JSONObject data)
    {
        FadeVolume(0.5f, 0.1f);

        if (slotGameState != SlotGameState.ready) return;
        if (completeRun != 5) return;
        if (currentSeletedLinesCount == 0) return;

        // Marking the game as running and turning off the two buttons blocks any second spin until
        // ShowRs puts the game back to ready.
        slotGameState = SlotGameState.running;
        SetInItASpin(false);
        // Turns the spin button's parent six full turns over 5 s, the same time ShowRs waits
        // before showing the result.
        btnSpinFx.parent.DOLocalRotate(new Vector3(0, 0, 360 * 6), 5, RotateMode.FastBeyond360).SetEase(Ease.OutQuint);

        txtTotalWin.text = "0";
        if (!isFirstSpin)
        {
            // Setting transform.parent keeps world position. Each column's icons are lifted out,
            // the container is moved back to y = 0 and the icons are put back, so they keep their
            // place on screen and their local y becomes relative to y = 0 again. For example,
            // after a scroll of -3600, an icon at local 3060 comes back at local -540.
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < pieceIconsInOneSpin[i].Count; j++)
                {
                    pieceIconsInOneSpin[i][j].transform.parent = poolingNet;
                }
                pieceNets[i].localPosition -= new Vector3(0, pieceNets[i].localPosition.y);
                for (int j = 0; j < pieceIconsInOneSpin[i].Count; j++)
                {
                    pieceIconsInOneSpin[i][j].transform.parent = pieceNets[i];
                }
            }
        }
        isFirstSpin = false;

        completeRun = 0;
        // If a previous result display is still running, its highlighted icons are dimmed before
        // the coroutine is stopped, so none stay lit.
        if (showRsThread != null)
        {
            for (int i = 0; i < 15; i++)
            {
                _pieceIconsInOneSpin[i].SetStatActive(false);
            }
            StopCoroutine(showRsThread);
        }
        _pieceIconsInOneSpin.Clear();

        // Fills 15 empty slots so the column coroutines can write their result icons straight to
        // their grid index.
        for (int i = 0; i < 15; i++)
        {
            _pieceIconsInOneSpin.Add(null);
        }

        PlaySound(1);
        // One coroutine per column. Each column starts 0.5 s after the previous one.
        for (int i = 0; i < 5; i++)
        {
            StartCoroutine(Spin(i, 20, data));
        }

        // 5 s covers the last column: it starts after 2 s and its tween runs 3 s.
        showRsThread = ShowRs(5f, data);
        StartCoroutine(showRsThread);
    }

    /// <summary>
    /// Fills one column's strip with num - 3 random icons and then the three result icons above
    /// them, scrolls the container down by num icon heights, and pools the icons that scrolled
    /// past. With num = 20, the strip gains 20 icons on top of the 3 already visible. Removing the
    /// first 20 afterwards leaves exactly the 3 result icons.
    /// </summary>
    IEnumerator Spin(int column, int num, JSONObject data)
    {
        yield return new WaitForSeconds(column * 0.5f);
        // Random filler, stacked upward from pieceStartPos at 180 units per icon.
        for (int i = 0; i < num - 3; i++)
        {
            PieceIcon icon = SpawnPieceIcon();
            icon.SetStatActive(true);
            icon.transform.parent = pieceNets[column];
            icon.transform.localPosition = pieceStartPos.localPosition + new Vector3(0, i * 180);
            icon.gameObject.SetActive(true);
            pieceIconsInOneSpin[column].Add(icon);
        }

        for (int i = 0; i < 3; i++)
        {
            // i = 0 is the lowest of the three icons and maps to the bottom row. For column 1, i =
            // 0 gives index 11, i = 1 gives 6 and i = 2 gives 1, which is the top row of
            // result_full.
            int index = 5 * (2 - i) + column;
            PieceIcon icon = SpawnPieceIcon(data["result_full"][index].str);
            icon.SetStatActive(true);
            icon.transform.parent = pieceNets[column];
            // The result icons sit at heights 17–19 times 180. After the 3600 scroll they land at
            // -540, -360 and -180, the same spots SpawnFirstEles uses.
            icon.transform.localPosition = pieceStartPos.localPosition + new Vector3(0, (num - 3 + i) * 180);
            icon.gameObject.SetActive(true);
            pieceIconsInOneSpin[column].Add(icon);
            _pieceIconsInOneSpin[index] = icon;
        }

        int piceNumToDel = 20;
        // The scroll distance is fixed at 20 icon heights. It only lines up with the result
        // because the caller passes num = 20.
        pieceNets[column].DOLocalMoveY(-180 * 20, 3).SetEase(Ease.OutQuint).OnComplete(() =>
        {
            // Removing from the front takes out the oldest icons: the previous three and the
            // random filler. Each one is hidden, parented to the pool and reset to the origin, so
            // SpawnPieceIcon can reuse it.
            for (int i = 0; i < piceNumToDel; i++)
            {
                pieceIconsInOneSpin[column][0].gameObject.SetActive(false);
                pieceIconsInOneSpin[column][0].transform.parent = poolingNet;
                pieceIconsInOneSpin[column][0].transform.localPosition = Vector2.zero;
                pieceIconsInOneSpin[column].RemoveAt(0);
            }
            // When all five columns reach this point, completeRun becomes 5 and the reels count as
            // idle.
            completeRun++;
        });
        App.Trace("POOLED SIZE: " + pooledPieceIcons.Count, DebugColor.normal);
    }

    /// <summary>
    /// Flips auto spin and its button sprite. It then tries to spin on either toggle;
    /// StartSendRequestSpin still refuses unless the game is ready and the reels are idle.
    /// </summary>
    public void SetAutoSpin()
    {
        autoSpin = !autoSpin;
        btnAutoSpinFx.sprite = sprts[autoSpin ? 1 : 0];
        if ((slotGameState == SlotGameState.ready) || (completeRun == 5))
        {
            StartSendRequestSpin();
        }
    }

    /// <summary>
    /// Returns a free pooled icon, or creates one if none fits. With an empty name any inactive
    /// icon will do. With a name, the inactive icon must have a matching piece_name. The icon comes
    /// back inactive, so callers activate it straight away so that the next call cannot hand out
    /// the same one.
    /// </summary>
    PieceIcon SpawnPieceIcon(string name = "")
    {
        for (int i = 0; i < pooledPieceIcons.Count; i++)
        {
            if (!pooledPieceIcons[i].gameObject.activeInHierarchy)
            {
                if (name == string.Empty) return pooledPieceIcons[i];
                if (pooledPieceIcons[i].piece_name == name) return pooledPieceIcons[i];
            }
        }
        PieceIcon ele = null;
        if (name == string.Empty)
        {
            // Random.Range with integers excludes the upper bound, so this picks among prefabs 0
            // to 6.
            ele = Instantiate(pieceIcons[UnityEngine.Random.Range(0, 7)], poolingNet, false);
        }
        else
        {
            for (int i = 0; i < pieceIcons.Length; i++)
            {
                if (pieceIcons[i].piece_name == name)
                {
                    ele = Instantiate(pieceIcons[i], poolingNet, false);
                    break;
                }
            }
        }
        
        // Every newly created icon is recorded so the pool can reuse it once it is deactivated.
        pooledPieceIcons.Add(ele);
        return ele;
    }

    /// <summary>
    /// Puts three random icons in each column at the three visible slots (-540, -360 and -180 from
    /// pieceStartPos). Spin later scrolls these away like any earlier result.
    /// </summary>
    void SpawnFirstEles()
    {
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                PieceIcon icon = SpawnPieceIcon();
                icon.SetStatActive(true);
                icon.transform.parent = pieceNets[i];
                icon.transform.localPosition = pieceStartPos.localPosition + new Vector3(0, -180 * 3 + j * 180);
                icon.gameObject.SetActive(true);
                pieceIconsInOneSpin[i].Add(icon);
            }
        }
    }

    /// <summary>
    /// After the reels stop, shows the win, restores the game state, and highlights the paying
    /// lines, first all together and then one by one if auto spin is off. It then either opens the
    /// bonus round or, with auto spin on, asks for the next spin.
    /// </summary>
    IEnumerator ShowRs(float waitFor, JSONObject data)
    {
        if (waitFor > 0)
            yield return new WaitForSeconds(waitFor);

        if (!isTestSpin)
        {
            // Outside practice mode the server sends the current jackpot, and SetChestValue only
            // ever tweens it upward.
            SetChestValue(data["jackpot"].i);
        }

        // Maps spec_prize to a level: 9 for JACKPOT, 7 for BIGWIN, 3 for BONUS, and 0 when the
        // field is absent or has another value. The branches below use thresholds 6 and 8.
        int rand = 0;
        if (data.HasField("spec_prize"))
        {
            if (data["spec_prize"].str == "JACKPOT") rand = 9;
            if (data["spec_prize"].str == "BIGWIN") rand = 7;
            if (data["spec_prize"].str == "BONUS") rand = 3;
        }


        // Levels 0 and 3 show the plain win popup. BIGWIN goes to the bigWin popup and JACKPOT to
        // the potBreak popup. Outside practice mode, both of those set the shown balance to the
        // chips field.
        if (rand < 6 && data.HasField("win_chips"))
        {
            PlaySound(2);
            ShowNorRs(data["win_chips"].i);
        }
        else if (rand < 8)
        {
            PlaySound(3);
            StartCoroutine(txtTotalWin.TweenNum(0, data["win_chips"].i, 3, 1.5f));
            ShowSpecicalWinPopup("bigWin", data["win_chips"].i, isTestSpin ? 0 : data["chips"].i);
        }
        else
        {
            PlaySound(4);
            StartCoroutine(txtTotalWin.TweenNum(0, data["win_chips"].i, 3, 1.5f));
            ShowSpecicalWinPopup("potBreak", data["win_chips"].i, isTestSpin ? 0 : data["chips"].i);
        }
        if (data.HasField("free_spins") && !isTestSpin)
        {
            txtReeSpinsNum.text = data["free_spins"].i.ToString();
        }
        // Buttons come back here, but a bonus outside practice mode keeps the game out of ready
        // until the gold rush popup has been opened below.
        SetInItASpin(true);
        if (rand != 3 || isTestSpin)
        {
            slotGameState = SlotGameState.ready;
        }

        //Fisrt show all
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < pieceIconsInOneSpin[i].Count; j++)
            {
                pieceIconsInOneSpin[i][j].SetStatActive(false);
            }
        }

        // Practice results list their wins under win_icon, and server results list them under
        // pay_lines; both hold 1-based line numbers.
        if (isTestSpin)
        {
            if (data.HasField("win_icon"))
            {
                for (int i = 0; i < data["win_icon"].Count; i++)
                {
                    int temp = (int)(data["win_icon"][i]["line_num"].i - 1);
                    connectedRsLines[temp].SetActive(true);
                    for (int k = 0; k < 5; k++)
                    {
                        // Substring(2, 6) drops the leading count and space, so "3 icon 6" becomes
                        // "icon 6". Only cells on the line that hold that icon are lit.
                        if (_pieceIconsInOneSpin[lsToCompare[temp][k]].piece_name == data["win_icon"][i]["icon"].str.Substring(2, 6))
                        {
                            _pieceIconsInOneSpin[lsToCompare[temp][k]].SetStatActive(true, true);
                        }
                    }
                }
            }
        }
        else
        {
            if (data.HasField("pay_lines"))
            {
                for (int i = 0; i < data["pay_lines"].Count; i++)
                {
                    int temp = (int)(data["pay_lines"][i]["line_num"].i - 1);
                    connectedRsLines[temp].SetActive(true);
                    for (int k = 0; k < 5; k++)
                    {
                        if (_pieceIconsInOneSpin[lsToCompare[temp][k]].piece_name == data["pay_lines"][i]["icon"].str.Substring(2, 6))
                        {
                            _pieceIconsInOneSpin[lsToCompare[temp][k]].SetStatActive(true, true);
                        }
                    }
                }
            }
        }


        // Pause with all winning lines lit together. Under auto spin this is the only highlight
        // pass.
        yield return new WaitForSeconds(1f);
        if (!autoSpin)
        {

            for (int i = 0; i < 15; i++)
            {
                _pieceIconsInOneSpin[i].SetStatActive(false);
            }

            yield return new WaitForSeconds(1f);

            //Then Show eachn
            if (isTestSpin)
            {
                if (data.HasField("win_icon"))
                {
                    for (int i = 0; i < data["win_icon"].Count; i++)
                    {
                        int temp = (int)(data["win_icon"][i]["line_num"].i - 1);
                        connectedRsLines[temp].SetActive(true);
                        // Dims every result icon before lighting the next line, so only one line's
                        // icons are lit during each 1.2 s step.
                        for (int k1 = 0; k1 < 15; k1++)
                        {
                            _pieceIconsInOneSpin[k1].SetStatActive(false);
                        }
                        for (int k = 0; k < 5; k++)
                        {
                            if (_pieceIconsInOneSpin[lsToCompare[temp][k]].piece_name == data["win_icon"][i]["icon"].str.Substring(2, 6))
                            {
                                _pieceIconsInOneSpin[lsToCompare[temp][k]].SetStatActive(true, true);
                            }
                        }
                        yield return new WaitForSeconds(1.2f);
                    }
                }
            }
            else
            {
                if (data.HasField("pay_lines"))
                {
                    for (int i = 0; i < data["pay_lines"].Count; i++)
                    {
                        int temp = (int)(data["pay_lines"][i]["line_num"].i - 1);
                        connectedRsLines[temp].SetActive(true);
                        for (int k1 = 0; k1 < 15; k1++)
                        {
                            _pieceIconsInOneSpin[k1].SetStatActive(false);
                        }
                        for (int k = 0; k < 5; k++)
                        {
                            if (_pieceIconsInOneSpin[lsToCompare[temp][k]].piece_name == data["pay_lines"][i]["icon"].str.Substring(2, 6))
                            {
                                _pieceIconsInOneSpin[lsToCompare[temp][k]].SetStatActive(true, true);
                            }
                        }
                        yield return new WaitForSeconds(1.2f);
                    }
                }
            }

            //Disable all at then end
            for (int i = 0; i < 15; i++)
            {
                _pieceIconsInOneSpin[i].SetStatActive(false);
            }
            yield return new WaitForSeconds(1f);
        }

        //Enale all
        for (int i = 0; i < 15; i++)
        {
            _pieceIconsInOneSpin[i].SetStatActive(true);
        }
        // Raises the background music back to the level that Spin lowered.
        FadeVolume(0.1f, 0.5f);
        // A bonus ends auto spin and opens the gold rush round. The game becomes ready only after
        // that popup is started. In practice mode the round is skipped and auto spin goes on.
        if (rand == 3 && !isTestSpin)
        {
            if (!isTestSpin)
            {
                autoSpin = false;
                btnAutoSpinFx.sprite = sprts[0];
                // The callback gets the bonus round's winnings and shows them through the bonus
                // popup, which also adds them to the balance.
                popGoldRushCtl.Show((int)data["bonus_num"].i, (!isTestSpin), (value) =>
                {
                    ShowSpecicalWinPopup("bonus", value);
                });
            }
            

            slotGameState = SlotGameState.ready;
        }
        else
        {
            if (autoSpin)
            {
                // Gives the result 2 s on screen before auto spin requests the next spin. The
                // state is set to ready first because StartSendRequestSpin checks it.
                yield return new WaitForSeconds(2f);
                slotGameState = SlotGameState.ready;
                StartSendRequestSpin();
            }
        }
    }

    /// <summary>
    /// Shows the small win popup for a plain win and tweens the total-win text. A win of 0 shows
    /// nothing.
    /// </summary>
    void ShowNorRs(long value)
    {
        if (value == 0) return;
        rsWinASpinValue.text = string.Empty;
        popNorRs.transform.position = targetPopupPos.position;
        popNorRs.SetActive(true);
        StartCoroutine(rsWinASpinValue.TweenNum(0, value, 3, 1.5f, 0, () =>
        {
            popNorRs.SetActive(false);
        }));
        StartCoroutine(txtTotalWin.TweenNum(0, value, 3, 1.5f));
        if (!isTestSpin)
        {
            // Adds the win to the balance shown before the spin (chips minus win_chips, set in
            // Wc_OnSlotStart) and passes the result to the lobby.
            var tmpMoney = currentUserMoney + value;
            LobbyCtl.Instance.OnUserGoldChanging(tmpMoney);
        }
    }

    /// <summary>
    /// Dispatches button actions by name. Unknown names do nothing, and line selection is blocked
    /// with a notice in practice mode.
    /// </summary>
    public void DoAction(string type)
    {
        switch (type)
        {
            case "his": ShowHis(); break;
            case "glory": ShowGlory(); break;
            case "help": ShowHelp(); break;
            case "selectLine":
                if (isTestSpin)
                {
                    LobbyCtl.Instance.dialogCtl.Show("Không thể dùng tính năng này khi chơi thử.", "ĐỒNG Ý", null);
                    return;
                }
                ShowPopLineSelect(); break;
            case "betSelect": ShowPopBetSelect(); break;
        }
    }

    #region 

    /// <summary>
    /// Opens the popup that matches type and updates the balance outside practice mode. bigWin and
    /// potBreak replace the balance with the total from the server, while bonus adds winChip to the
    /// current balance.
    /// </summary>
    void ShowSpecicalWinPopup(string type, long winChip, long currentTotalChip = 0)
    {
        if (type == "bigWin")
        {
            bigWinCtl.Show(winChip);
            if (!isTestSpin)
            {
                currentUserMoney = currentTotalChip;
                LobbyCtl.Instance.OnUserGoldChanging(currentUserMoney);
            }
        }
        if (type == "potBreak")
        {
            potBreakCtl.Show(winChip);
            if (!isTestSpin)
            {
                currentUserMoney = currentTotalChip;
                LobbyCtl.Instance.OnUserGoldChanging(currentUserMoney);
            }
        }
        if (type == "bonus")
        {
            if (!isTestSpin)
            {
                currentUserMoney += winChip;
                LobbyCtl.Instance.OnUserGoldChanging(currentUserMoney);
            }
            bonusCtl.Show(winChip);
        }
    }

    void ShowPopLineSelect()
    {
        // The popup reports changes through (alone, data). When alone is 999, data[0] is one line
        // index to toggle. Otherwise data holds all 20 flags and alone is the new selected count.
        popLineSelectCtl.Show(currlineSelectList, (alone, data) =>
        {
            if (alone == 999)
            {
                // 1 - x flips a flag between 0 and 1, and the count moves with it. The clamp keeps
                // it within 0–20.
                currlineSelectList[data[0]] = 1 - currlineSelectList[data[0]];
                if (currlineSelectList[data[0]] == 1)
                {
                    SetLines(data[0], true);
                    currentSeletedLinesCount++;
                }
                else
                {
                    SetLines(data[0], false);
                    currentSeletedLinesCount--;
                }
                currentSeletedLinesCount = Mathf.Clamp(currentSeletedLinesCount, 0, 20);
                txtSelectedLinesCount.text = currentSeletedLinesCount.ToString();
            }
            else
            {
                for (int i = 0; i < currlineSelectList.Length; i++)
                {
                    currlineSelectList[i] = data[i];
                    SetLines(i, currlineSelectList[i] == 1);
                }
                currentSeletedLinesCount = alone;
                txtSelectedLinesCount.text = currentSeletedLinesCount.ToString();
            }
            // The total bet always follows the selection; for example, 100 per line times 15 lines
            // shows 1,500.
            txtTotalBet.text = App.FormatMoney(CurrentBet * currentSeletedLinesCount);
        });
    }

    /// <summary>
    /// Shows the jackpot history table. Each server row becomes time with backslashes removed, the
    /// name cut to 15 characters, bet, win and description. Without data the table is filled with
    /// fixed placeholder rows.
    /// </summary>
    void ShowGlory(JSONObject jsonData = null)
    {
        List<List<string>> lsData = null;
        if (jsonData != null)
        {
            lsData = new List<List<string>>();
            for (int i = 0; i < jsonData["slotHistory"].Count; i++)
            {
                lsData.Add(new List<string>()
                {
                    jsonData["slotHistory"][i]["time"].str.Replace("\\", string.Empty),jsonData["slotHistory"][i]["displayName"].str.Length > 15 ? jsonData["slotHistory"][i]["displayName"].str.Substring(0, 15) : jsonData["slotHistory"][i]["displayName"].str, App.FormatMoney(jsonData["slotHistory"][i]["bet"].i),App.FormatMoney(jsonData["slotHistory"][i]["win"].i),jsonData["slotHistory"][i]["desc"].str
                });
            }
        }
        else
        {
            lsData = new List<List<string>>()
            {
                new List<string>(){ "2018-08-22 11:30","player01","10,000", "999,999","Nổ hũ" },
                new List<string>(){ "2018-08-22 11:30","player01","1,000", "99,999","Thắng lớn" },
                new List<string>(){ "2018-08-22 11:30","player01","10,000", "999,999","Nổ hũ"   },
                new List<string>(){ "2018-08-22 11:30","player01","1,000", "99,999","Thắng lớn" },
                new List<string>(){ "2018-08-22 11:30","player01","10,000", "999,999","Nổ hũ" },
                new List<string>(){ "2018-08-22 11:30","player01","1,000", "99,999","Thắng lớn" },
                new List<string>(){ "2018-08-22 11:30","player01","10,000", "999,999","Nổ hũ" },
                new List<string>(){ "2018-08-22 11:30","player01","1,000", "99,999","Thắng lớn" }
            };
        }
        popGloryCtl.Show(lsData);
    }

    /// <summary>
    /// Shows the player's own spin history. Each server row becomes a #id, the cleaned time, a
    /// remark and the total.
    /// </summary>
    void ShowHis(JSONObject jsonData = null)
    {
        App.Trace("- Current bet " + CurrentBet);

        List<List<string>> lsData = null;
        if (jsonData != null)
        {
            lsData = new List<List<string>>();
            for (int i = 0; i < jsonData["slotHistory"].Count; i++)
            {
                // The remark is the formatted bet, with " - FREE" added when desc is FREE. Rows
                // with code -99 replace it with a fixed label.
                string rmk = jsonData["slotHistory"][i]["desc"].str == "FREE" ? App.FormatMoney(jsonData["slotHistory"][i]["bet"].i) + " - FREE" : App.FormatMoney(jsonData["slotHistory"][i]["bet"].i);
                if (jsonData["slotHistory"][i]["code"].i == -99)
                {
                    rmk = "ĐÀO VÀNG";
                }
                lsData.Add(new List<string>()
                {
                    "#" + jsonData["slotHistory"][i]["id"].i, jsonData["slotHistory"][i]["time"].str.Replace("\\", string.Empty), rmk, App.FormatMoney(jsonData["slotHistory"][i]["total"].i)
                });
            }
        }
        else
        {
            lsData = new List<List<string>>()
            {
                new List<string>(){ "#999999","2018-08-22 11:30","10,000", "999,999"},
                new List<string>(){ "#999999","2018-08-22 11:30","10,000", "999,999"},
                new List<string>(){ "#999999","2018-08-22 11:30","10,000", "999,999"},
                new List<string>(){ "#999999","2018-08-22 11:30","10,000", "999,999"},
                new List<string>(){ "#999999","2018-08-22 11:30","10,000", "999,999"},
                new List<string>(){ "#999999","2018-08-22 11:30","10,000", "999,999"},
                new List<string>(){ "#999999","2018-08-22 11:30","10,000", "999,999"},
                new List<string>(){ "#999999","2018-08-22 11:30","10,000", "999,999"}
            };
        }
        popHisCtl.Show(lsData);
    }

    void ShowHelp()
    {
        popHelpCtl.Show();
    }

    /// <summary>
    /// Offers the stakes of the first three rooms. The callback sets the per-line bet and switches
    /// between real play and practice.
    /// </summary>
    void ShowPopBetSelect()
    {
        popBetSelectCtl.Show(new long[3] { Const.currentRoomList[0].funds, Const.currentRoomList[1].funds, Const.currentRoomList[2].funds}, value =>
        { //value = 0 => PLAY TEST
            CurrentBet = value;
            if (value > 0)
            {
                txtCurrentBet.text = App.FormatMoney(value);
                isTestSpin = false;
            }
            else
            {
                txtCurrentBet.text = "CHƠI THỬ";
                isTestSpin = true;
                // Practice mode shows a random chest value from 500000 to 699999 without touching
                // currentChestValue, and forces all 20 lines on, since line selection is blocked
                // in that mode.
                txtCurrentChestValue.text = App.FormatMoney(UnityEngine.Random.Range(500000, 700000));
                txtSelectedLinesCount.text = 20.ToString();
                for (int i = 0; i < 20; i++)
                {
                    currlineSelectList[i] = 1;
                    SetLines(i, true);
                }
                currentSeletedLinesCount = 20;
            }

            txtTotalBet.text = App.FormatMoney(CurrentBet * currentSeletedLinesCount);
        });
    }

    #endregion

    /// <summary>
    /// Called by InvokeRepeating every 3 s. While the reels are idle it slides the shine across the
    /// spin button and then snaps it back to its start, tagged so DisableBtnSpinFx can kill the
    /// tween.
    /// </summary>
    void ActiveFxForBtnSpin()
    {
        if (completeRun == 5)
        {
            btnSpinFx.gameObject.SetActive(true);
            btnSpinFx.DOLocalMove(new Vector2(254, -141), 0.5f).SetDelay(0.1f).OnComplete(() =>
            {
                btnSpinFx.localPosition = new Vector2(-279f, 151);
            }).SetId("G1_BtnSpin");
        }

    }

    /// <summary>
    /// Stops the repeating shine, kills its tween without running OnComplete, and hides it.
    /// </summary>
    void DisableBtnSpinFx()
    {
        CancelInvoke("ActiveFxForBtnSpin");
        DOTween.Kill("G1_BtnSpin", false);
        btnSpinFx.gameObject.SetActive(false);
    }

    /// <summary>
    /// Turns the first two footer buttons on or off together.
    /// </summary>
    void SetInItASpin(bool active)
    {
        btns[0].interactable = active;
        btns[1].interactable = active;
    }

    void Test()
    {
    }

    /// <summary>
    /// Tweens the chest text only when the new value is higher, restarting any tween still running.
    /// For example, 1000 then 1500 tweens 1000→1500, but a later 1200 is ignored. Wc_OnJoinRoomDone
    /// resets currentChestValue to 0 so a lower value from a new room still shows.
    /// </summary>
    void SetChestValue(long toNum)
    {
        if (toNum > currentChestValue)
        {
            if (chestValueThread != null)
            {
                StopCoroutine(chestValueThread);
            }
            long from = currentChestValue;
            currentChestValue = toNum;
            chestValueThread = txtCurrentChestValue.TweenNum(from, toNum, 3, 1.1f);
            StartCoroutine(chestValueThread);
        }
    }

    /// <summary>
    /// Entry point for a spin. It checks the same guards as Spin, then runs a canned result in
    /// practice mode, or checks the balance and sends the request. The server's reply comes back
    /// through Wc_OnSlotStart.
    /// </summary>
    public void StartSendRequestSpin()
    {
        App.Trace("completeRun " + completeRun + "|" + slotGameState, DebugColor.y);
        if (slotGameState != SlotGameState.ready) return;
        if (completeRun != 5) return;
        if (currentSeletedLinesCount == 0) return;

        if (isTestSpin)
        {
            Spin(fakeData[UnityEngine.Random.Range(0, fakeData.Count)]);
            return;
        }


        List<int> lineSelectList = new List<int>();
        for (int i = 0; i < 20; i++)
        {
            if (currlineSelectList[i] == 1)
            {
                lineSelectList.Add(i + 1);
            }
        }
        // The total stake must fit the lobby balance. For example, 100 per line times 20 lines
        // needs at least 2000. A pending free spin skips the check once.
        if (CurrentBet * currentSeletedLinesCount > LobbyCtl.Instance.me.gold && !nextSpinIsFree)
        {
            popNoti.Show("Không đủ tiền cược", "ĐỒNG Ý", null);
            return;
        }
        nextSpinIsFree = false;
        SocketRequest.SLOT_Spin(1, lineSelectList, () =>
        {
            App.Trace("SLOT SPIN TIME OUT");
        });
    }

    public void SendUserHistoryRequest()
    {
        SocketRequest.SLOT_GetUserHistory(() =>
        {
            App.Trace("GET SLOT HISTORY FAILED");
        });
    }

    public void SendGloryHistoryRequest()
    {
        SocketRequest.SLOT_GetSlotHistory(() =>
        {
            App.Trace("GET SLOT GLORY HISTORY FAILED");
        });
    }

    /// <summary>
    /// Subscribes to the socket and lobby events this screen handles. Each one is matched by a
    /// removal in RemoveResponseListener.
    /// </summary>
    void AddResponseListener()
    {
        WebSocketClient.Ws.OnSlotStart += new WebSocketClient.SlotStartMatchDelegate(Wc_OnSlotStart);
        WebSocketClient.Ws.OnSlotStartFailed += new WebSocketClient.SlotStartFailed(Wc_OnSlotStartFailed);
        WebSocketClient.Ws.OnUserHistory += new WebSocketClient.UserHistoryDelegate(Wc_OnUserHistory);
        WebSocketClient.Ws.OnJackpotHistory += new WebSocketClient.JackpotHistoryDelegate(Wc_OnJackpotHistory);
        WebSocketClient.Ws.OnLeaveRoom += new WebSocketClient.LeaveRoomDelegate(Wc_OnLeaveRoom);
        WebSocketClient.Ws.OnJoinRoomDone += new WebSocketClient.JoinRoomDoneDelegate(Wc_OnJoinRoomDone);
        WebSocketClient.Ws.OnRoomStateChanged += new WebSocketClient.RoomStateChangedDelegate(OnRoomStateChanged);
        LobbyCtl.Instance.OnUserGoldChange += new LobbyCtl.UserGoldChange(SetUserMoney);
    }

    /// <summary>
    /// Removing with a new delegate instance works because delegates with the same target and
    /// method compare equal.
    /// </summary>
    void RemoveResponseListener()
    {
        WebSocketClient.Ws.OnSlotStart -= new WebSocketClient.SlotStartMatchDelegate(Wc_OnSlotStart);
        WebSocketClient.Ws.OnSlotStartFailed -= new WebSocketClient.SlotStartFailed(Wc_OnSlotStartFailed);
        WebSocketClient.Ws.OnUserHistory -= new WebSocketClient.UserHistoryDelegate(Wc_OnUserHistory);
        WebSocketClient.Ws.OnJackpotHistory -= new WebSocketClient.JackpotHistoryDelegate(Wc_OnJackpotHistory);
        WebSocketClient.Ws.OnLeaveRoom -= new WebSocketClient.LeaveRoomDelegate(Wc_OnLeaveRoom);
        WebSocketClient.Ws.OnJoinRoomDone -= new WebSocketClient.JoinRoomDoneDelegate(Wc_OnJoinRoomDone);
        WebSocketClient.Ws.OnRoomStateChanged -= new WebSocketClient.RoomStateChangedDelegate(OnRoomStateChanged);
        LobbyCtl.Instance.OnUserGoldChange -= new LobbyCtl.UserGoldChange(SetUserMoney);
    }

    /// <summary>
    /// Handles a spin result from the server. Gold rush results are ignored here, and outside free
    /// spins the balance text is set before the reels start.
    /// </summary>
    void Wc_OnSlotStart(JSONObject data)
    {
        if (data.HasField("desc") && data["desc"].str == "gold_rush")
        {
            return;
        }

        App.Trace("[RECV] SLOT START DATA " + App.FormatMoney(data["chips"].i) + "|" + data.ToString(), DebugColor.yellow);

        if (data.HasField("desc") && data["desc"].str == "current_is_free_spin")
        {

        }
        else
        {
            // chips is the balance after the spin. Subtracting win_chips shows the balance after
            // the stake only; the win is added when the result is shown. Any running balance tween
            // is stopped so it does not overwrite this value.
            currentUserMoney = data["chips"].i - data["win_chips"].i;
            if (userMoneytThread != null)
            {
                StopCoroutine(userMoneytThread);
            }
            txtUserMoney.text = App.FormatMoney(currentUserMoney);
        }

        Spin(data);
    }

    void Wc_OnSlotStartFailed()
    {
        popNoti.Show("Không đủ tiền cược", "ĐỒNG Ý", null);
    }

    void Wc_OnUserHistory(JSONObject data)
    {
        if (!data.HasField("slotHistory"))
        {
            return;
        }

        App.Trace("[RECV] SLOT USER HIS", DebugColor.normal);

        ShowHis(data);
    }

    void Wc_OnJackpotHistory(JSONObject data)
    {
        if (!data.HasField("slotHistory"))
        {
            return;
        }

        App.Trace("[RECV] SLOT JACPOT HIS" + data.ToString() , DebugColor.normal);

        ShowGlory(data);
    }

    /// <summary>
    /// A status of 0 rejoins with the current per-line bet, which changes room when the bet
    /// changes.
    /// </summary>
    void Wc_OnLeaveRoom(Room room, int status)
    {
        if (status == 0)
        {
            SocketRequest.JoinRoom(1, (int)CurrentBet);
        }
    }

    /// <summary>
    /// After joining a room for a new bet, this copies the room data, shows its free spins and
    /// jackpot, saves the jackpot against that stake's room entry, and resets line selection to all
    /// 20.
    /// </summary>
    void Wc_OnJoinRoomDone(WarpResponseResultCode status, JSONObject data)
    {
        if (status == WarpResponseResultCode.SUCCESS)
        {
            App.Trace("[RECV] JOIN ROOM FROM CHANGE BET DONE: ");
            Const.currentRoom = data;
            txtTotalWin.text = "0";
            txtReeSpinsNum.text = data["freeSpin"].i.ToString();
            if (data["freeSpin"].i > 0)
            {
                nextSpinIsFree = true;
            }
            var jackpot = Const.currentRoom["room"]["funds"].i;
            // Resetting to 0 lets SetChestValue accept the new room's jackpot even when it is
            // lower than the old one.
            currentChestValue = 0;
            SetChestValue(jackpot);

            int indexToSave = 0;
            // Stakes 1000 and 10000 map to room entries 1 and 2; any other stake maps to entry 0.
            switch (CurrentBet)
            {
                case 1000:
                    indexToSave = 1;
                    break;
                case 10000:
                    indexToSave = 2;
                    break;
            }

            // currentChestValue now holds the jackpot just set, so the room list keeps the latest
            // fund for the bet picker.
            if (currentChestValue > 0)
            {
                Const.currentRoomList[indexToSave].funds = currentChestValue;
            }

            txtSelectedLinesCount.text = 20.ToString();
            for (int i = 0; i < 20; i++)
            {
                currlineSelectList[i] = 1;
                SetLines(i, true);
            }

            currentSeletedLinesCount = 20;
            txtTotalBet.text = App.FormatMoney(CurrentBet * currentSeletedLinesCount);
        }
    }

    /// <summary>
    /// The server pushes jackpot updates; they only move the chest value upward.
    /// </summary>
    void OnRoomStateChanged(JSONObject data)
    {
        App.Trace("JACKPOT CHANGED " + data.ToString(), DebugColor.y);
        SetChestValue(data["jackpot"].i);
    }

    #region SOUND

    /// <summary>
    /// Plays an effect clip on sounds[1], cutting off any clip already playing. Nothing plays when
    /// effects are turned off in the saved settings.
    /// </summary>
    void PlaySound(int type)
    {
        if (!LobbyCtl.Instance.localSavedData["sound_fx"].b) return;

        if (sounds[1].isPlaying) sounds[1].Stop();
        sounds[1].clip = soundClips[type];
        sounds[1].Play();
    }

    void FadeVolume(float current, float target)
    {
        StartCoroutine(_FadeVolume(current, target));
    }

    /// <summary>
    /// Moves the background volume by 0.04 every 0.1 s until it is within 0.01 of the target. For
    /// example, 0.5 to 0.1 takes about ten steps, roughly one second.
    /// </summary>
    IEnumerator _FadeVolume(float current, float target)
    {
        float amount = 0.04f;
        if (current > target)
        {
            amount = -0.04f;
        }
        while (Mathf.Abs(current - target) > 0.01f)
        {
            current += amount;
            sounds[0].volume = current;
            App.Trace(current);
            yield return new WaitForSeconds(0.1f);
        }
    }

    #endregion

    /// <summary>
    /// line is zero-based, as with connectedRsLines elsewhere.
    /// </summary>
    public void PreviewConnectedLines(int line)
    {
        connectedRsLines[line].SetActive(true);
    }

    /// <summary>
    /// Leaves to the lobby only when no spin is running and the reels are idle. It stops this
    /// screen's coroutines and listeners, resumes the lobby music if enabled, and unloads the
    /// scene.
    /// </summary>
    public void BackToHome()
    {
        if (slotGameState != SlotGameState.ready) return;
        if (completeRun != 5) return;
        if (currentSeletedLinesCount == 0) return;

        StopAllCoroutines();
        RemoveResponseListener();
        if (LobbyCtl.Instance.localSavedData["sound_bg"].b)
            LobbyCtl.Instance.sounds.Play();
        LobbyCtl.Instance.FakePot();
        LobbyCtl.Instance.CurrPlayerPos = "Lobby";
        StartCoroutine(UnLoadSceneAsynce());
    }

    /// <summary>
    /// Lobby gold-change handler. It tweens the balance from the last known value to the new one,
    /// stopping any tween still running.
    /// </summary>
    void SetUserMoney(long value)
    {
        long from = currentUserMoney;
        currentUserMoney = value;
        if (userMoneytThread != null)
        {
            StopCoroutine(userMoneytThread);
        }
        userMoneytThread = txtUserMoney.TweenNum(from, value, 3, 1.5f);
        StartCoroutine(userMoneytThread);
    }

    /// <summary>
    /// Unloads the active scene by name and calls Unload(true) on the lobby's first loaded-data
    /// entry, then yields once per frame until the scene unload completes.
    /// </summary>
    IEnumerator UnLoadSceneAsynce()
    {
        AsyncOperation asyncLoad = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

        if (LobbyCtl.Instance.dataLoaded[0] != null) LobbyCtl.Instance.dataLoaded[0].Unload(true);

        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }
}
