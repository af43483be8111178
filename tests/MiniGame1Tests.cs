/*
 * Loads the MiniGame1 scene with the scene command in the constructor, so each test starts on a
 * newly dealt board, and resets the scene manager in Dispose. Pieces are found by their PieceX and
 * PieceY, and swipes are replayed as pointer commands on hierarchy paths that PathOf builds. Named
 * overwrites PieceName on chosen cells, so a test can set up exact matches whatever was dealt.
 * Score, level and time are all read from the HUD texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The match-line mini game, loaded by name as the player does: board, piece sets, swipes, levels, timer.</summary>
public class MiniGame1Tests : IDisposable
{
    const string Scene = "MiniGame1/Canvas/";

    public MiniGame1Tests()
    {
        Harness.Reset();
        Do("scene MiniGame1", "");
    }

    public void Dispose() => SceneManager.Reset();

    static void Do(params string[] commands) => Harness.Do(commands);

    static string Text(string path) => Harness.Text(Scene + path);

    static bool Shown(string path) => Harness.Shown(Scene + path);

    static MG1PieceCtl[] Board => Commands.Find(Scene + "Board").GetComponentsInChildren<MG1PieceCtl>();

    /// <summary>
    /// Single throws when no piece, or more than one, sits on that cell.
    /// </summary>
    static MG1PieceCtl Cell(int x, int y) => Board.Single(p => p.PieceX == x && p.PieceY == y);

    static string PathOf(Component c)
    {
        var board = c.transform.parent;
        // The index among siblings of the same name matches the [n] suffix that Commands.Find
        // takes.
        var same = Enumerable.Range(0, board.childCount).Select(board.GetChild).Where(t => t.name == c.name).ToList();
        return $"{Scene}Board/{c.name}[{same.IndexOf(c.transform)}]";
    }

    /// <summary>Press, leave the first piece, pass through the others, release; then the refill's wait.</summary>
    static void Swipe(params MG1PieceCtl[] path)
    {
        // The chain starts when the pointer leaves the first piece; each later piece is entered
        // and then left, and the release ends the swipe.
        var commands = new List<string> { "press", "exit " + PathOf(path[0]) };
        foreach (var piece in path.Skip(1))
            commands.AddRange(new[] { "enter " + PathOf(piece), "exit " + PathOf(piece) });
        Do(commands.Append("release").ToArray());
        // 0.8 s covers the pause before the refill.
        Harness.Run(0.8f);
    }

    static MG1PieceCtl[] Named(string name, params (int x, int y)[] cells) =>
        cells.Select(c => { var p = Cell(c.x, c.y); p.PieceName = name; return p; }).ToArray();

    static int Score => int.Parse(Text("Hud/TxtScore"));

    [Fact]
    public void TheBoardIsSixByFourOfTheChosenSetAndTheChoiceIsKept()
    {
        var ctl = MiniGame1Ctl.Instance;
        // 24 pieces with x from 0 to 5 and y from 0 to 3, in order column by column: i = 5 gives
        // (1, 1).
        Assert.Equal(Enumerable.Range(0, 24).Select(i => (i / 4, i % 4)), Board.Select(p => (p.PieceX, p.PieceY)));
        Assert.All(Board, p => Assert.Contains(p.PieceName, ctl.piece_prbs1.Select(s => s.PieceName)));
        Assert.True(Shown("PopStart") && !Shown("PopIAP"));

        Do($"click {Scene}PopStart/BtnSets", $"click {Scene}PopIAP/BtnSet3");
        // The third set is stored as 2.
        Assert.Equal(2, PlayerPrefs.GetInt("current_ui"));
        // Choosing a set empties the board until Play deals it again.
        Assert.Empty(Board);
        Assert.False(Shown("PopIAP"));
        Do($"click {Scene}PopStart/BtnPlay");
        Assert.False(Shown("PopStart"));
        Assert.Equal(24, Board.Length);
        Assert.All(Board, p => Assert.Contains(p.PieceName, ctl.piece_prbs3.Select(s => s.PieceName)));

        Do("scene MiniGame1", "");
        // Loading the scene again deals from the kept third set.
        Assert.All(Board, p => Assert.Contains(p.PieceName, MiniGame1Ctl.Instance.piece_prbs3.Select(s => s.PieceName)));
    }

    [Fact]
    public void ASwipeOverEqualPiecesInARowScoresDrawsItsLineAndRefillsAfterAPause()
    {
        // Six pieces of five kinds: every row holds a pair.
        var pair = Enumerable.Range(0, 6).Select(x => Cell(x, 0)).GroupBy(p => p.PieceName).First(g => g.Count() > 1).Take(2).ToArray();
        Do("press", "exit " + PathOf(pair[0]), "enter " + PathOf(pair[1]), "release");
        // Two equal pieces in a row score two each, 4 in all.
        Assert.Equal(4, Score);
        var board = Commands.Find(Scene + "Board").transform;
        // The match draws exactly one horizontal line.
        Assert.Equal(new[] { "LineH(Clone)" }, Enumerable.Range(0, board.childCount).Select(board.GetChild).Where(t => t.name.StartsWith("Line")).Select(t => t.name));
        Harness.Run(0.7f);
        // The matched pieces are still shown 0.7 s after the swipe.
        Assert.All(pair, p => Assert.True(p.gameObject.activeSelf));
        // the next swipe's press during the pause leaves this refill whole
        Do("press", "release");
        Harness.Run(0.1f);
        // The refill is done 0.1 s later, and a press and release during the pause did not cut it
        // short.
        Assert.All(pair, p => Assert.False(p.gameObject.activeSelf));
        Assert.DoesNotContain(Enumerable.Range(0, board.childCount).Select(board.GetChild), t => t.name.StartsWith("Line"));
        // After the refill every one of the 24 cells is filled once.
        Assert.Equal(24, Board.Select(p => (p.PieceX, p.PieceY)).Distinct().Count());
    }

    [Fact]
    public void OnlyEqualPiecesSharingARowOrColumnScoreTwoEachUpToFourThenOneEach()
    {
        Swipe(Named("X", (0, 0)));
        Swipe(Named("X", (0, 1)).Concat(Named("Y", (1, 1))).ToArray());
        Swipe(Named("X", (0, 2), (1, 3)));
        // A single piece, two different names, and equal pieces sharing neither row nor column all
        // score nothing.
        Assert.Equal(0, Score);
        // (0,0)-(0,3) share column 0, (0,3)-(5,3) share row 3 and (5,3)-(5,1) share column 5: four
        // pieces at two each make 8.
        Swipe(Named("X", (0, 0), (0, 3), (5, 3), (5, 1)));
        Assert.Equal(8, Score);
        // A chain of five scores one each: 8 + 5 = 13.
        Swipe(Named("X", (0, 0), (1, 0), (1, 1), (1, 2), (4, 2)));
        Assert.Equal(13, Score);
    }

    [Fact]
    public void EachScoreTargetRaisesTheLevelAndRestartsTheTimer()
    {
        Do($"click {Scene}PopStart/BtnPlay");
        // Visits all 24 cells column by column, reversing y on every other column so each step
        // shares a column or row: i = 4 gives (1, 3); each such swipe scores 24.
        var snake = Enumerable.Range(0, 24).Select(i => (i / 4, i / 4 % 2 == 0 ? i % 4 : 3 - i % 4)).ToArray();
        var targets = new[] { 60, 120, 240, 480, 720 };
        while (Score < 720)
        {
            Harness.Run(5);
            // Waiting 5 s first moves the timer off 02:00, so a restart of the timer shows up.
            Assert.NotEqual("02:00", Text("Hud/TxtTime"));
            int before = targets.Count(t => Score >= t);
            Swipe(Named("X", snake));
            int after = targets.Count(t => Score >= t);
            Assert.Equal("LEVEL: " + (1 + after), Text("Hud/TxtLevel"));
            // The level is 1 plus the number of targets reached, and the timer returns to 02:00
            // only on the swipe that reaches a new target.
            Assert.Equal(after > before, Text("Hud/TxtTime") == "02:00");
        }
    }

    [Fact]
    public void TheTimerStartsWithPlayAndItsEndShowsTheScore()
    {
        Harness.Run(125);
        // 125 s before Play pass without a game over, so the timer is not running yet.
        Assert.False(Shown("PopGameOver"));
        Do($"click {Scene}PopStart/BtnPlay");
        Harness.Run(119.5f);
        // Half a second before the end the HUD shows 00:01; at the end it shows 0:00 and the
        // pop-up gives the score.
        Assert.Equal("00:01", Text("Hud/TxtTime"));
        Assert.False(Shown("PopGameOver"));
        Harness.Run(1);
        Assert.Equal("0:00", Text("Hud/TxtTime"));
        Assert.Equal("Score: 0", Text("PopGameOver/TxtScore"));
        Do($"click {Scene}PopGameOver/BtnAgain");
        // Again hides the game-over pop-up and brings back the start pop-up.
        Assert.True(!Shown("PopGameOver") && Shown("PopStart"));
    }
}
