/*
 * Builds the MiniGame1 scene: a Canvas with MiniGame1Ctl, a HUD, the board and four pop-ups, plus
 * a separate inactive Prefabs root. The start pop-up holds the play, piece-set and help buttons.
 * Play and again both call PrepareForNewGame and then hide their own pop-up. The three piece sets
 * in Sets become MG1PieceCtl prefab arrays, and each set's first piece gives its set button a
 * picture.
 */
using System;
using UnityEngine;

/// <summary>
/// The match-line mini game (MiniGame1): the HUD, the board, the start, piece-set, help and
/// game-over pop-ups, and the prefabs (three piece sets, the two lines) in an inactive holder.
/// </summary>
public static class MiniGame1Scene
{
    /// <summary>
    /// Three sets of five names; each name is also the prefab's object name and, lowercased, its
    /// sprite name.
    /// </summary>
    static readonly string[][] Sets =
    {
        new[] { "Apple", "Grape", "Lemon", "Cherry", "Melon" },
        new[] { "Ruby", "Emerald", "Sapphire", "Topaz", "Pearl" },
        new[] { "Heart", "Spade", "Club", "Diamond", "Star" },
    };

    public static void Create()
    {
        var canvas = Build.Go("Canvas").transform;
        var game = canvas.gameObject.AddComponent<MiniGame1Ctl>();
        game.popTargetPos = Build.Go("PopTargetPos", canvas).transform;
        var hud = Build.Go("Hud", canvas).transform;
        game.levelText = Build.Text("TxtLevel", hud);
        game.scoreText = Build.Text("TxtScore", hud);
        game.timeCountText = Build.Text("TxtTime", hud, "02:00");
        game.pieceNet = Build.Go("Board", canvas).transform;

        game.popStart = Build.Go("PopStart", canvas);
        var start = game.popStart.transform;
        // Two listeners run in order: PrepareForNewGame(true), then the start pop-up hides itself.
        Build.Button("BtnPlay", start, game, nameof(MiniGame1Ctl.PrepareForNewGame), true)
            .onClick.AddPersistentListener(game.popStart, nameof(GameObject.SetActive), false);

        game.popIAP = Build.Go("PopIAP", canvas);
        Build.Button("BtnSets", start, game.popIAP, nameof(GameObject.SetActive), true);
        for (int i = 0; i < Sets.Length; i++)
            Build.Button("BtnSet" + (i + 1), game.popIAP.transform, game, nameof(MiniGame1Ctl.ChangeUI), i).image.sprite = Build.Sprite(Sets[i][0].ToLower());
        LobbyScene.Close(game.popIAP.transform, game.popIAP);

        game.popHelpt = Build.Go("PopHelp", canvas);
        Build.Button("BtnHelp", start, game.popHelpt, nameof(GameObject.SetActive), true);
        Build.Text("TxtHelp", game.popHelpt.transform, "Vuốt qua các ô giống nhau cùng hàng hoặc cùng cột để ghi điểm. Đủ điểm thì lên cấp và được thêm 2 phút.");
        LobbyScene.Close(game.popHelpt.transform, game.popHelpt);

        game.popGameOver = Build.Go("PopGameOver", canvas);
        game.gameOVerText = Build.Text("TxtScore", game.popGameOver.transform);
        // Again passes false to PrepareForNewGame, then hides the game-over pop-up.
        Build.Button("BtnAgain", game.popGameOver.transform, game, nameof(MiniGame1Ctl.PrepareForNewGame), false)
            .onClick.AddPersistentListener(game.popGameOver, nameof(GameObject.SetActive), false);

        // Prefabs are assets in Unity: here they wait in a hidden holder, active themselves so their clones are.
        var prefabs = Build.Go("Prefabs", null, false).transform;
        game.piece_prbs1 = Pieces(Sets[0], prefabs);
        game.piece_prbs2 = Pieces(Sets[1], prefabs);
        game.piece_prbs3 = Pieces(Sets[2], prefabs);
        game.line_prbs = new[] { Build.Image("LineH", prefabs, "mg1_line_h").gameObject, Build.Image("LineV", prefabs, "mg1_line_v").gameObject };
    }

    /// <summary>
    /// ConvertAll keeps the names' order, so piece k of a set is names[k]; for example "Ruby" makes
    /// an object Ruby with the sprite ruby.
    /// </summary>
    static MG1PieceCtl[] Pieces(string[] names, Transform prefabs) => Array.ConvertAll(names, name =>
    {
        var image = Build.Image(name, prefabs, name.ToLower());
        var piece = image.gameObject.AddComponent<MG1PieceCtl>();
        piece.PieceName = name;
        piece.PieceImg = image;
        return piece;
    });
}
