/*
 * Lets each grid piece join the shared drag selection of the game controller as the pointer
 * crosses it, at most once per drag since pieces are compared by id.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MG1PieceCtl : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public string PieceName;
    public Image PieceImg;

    public int PieceId { get; set; }

    public int PieceX { get; set; }

    public int PieceY { get; set; }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!MiniGame1Ctl.Instance.IsSpwipe)
        {
            return;
        }
        if (MiniGame1Ctl.Instance.CurrentSelectPieces.Any(x => x.PieceId == PieceId))
        {
            return;
        }
        // A piece already under the pointer when the press began missed its enter, so leaving it
        // puts it at the head of the chain.
        MiniGame1Ctl.Instance.CurrentSelectPieces.Insert(0, this);
        App.Trace("Pointer Exit " + PieceName + "|" + PieceId);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!MiniGame1Ctl.Instance.IsSpwipe)
        {
            return;
        }
        if (MiniGame1Ctl.Instance.CurrentSelectPieces.Any(x => x.PieceId == PieceId))
        {
            return;
        }
        MiniGame1Ctl.Instance.CurrentSelectPieces.Add(this);
        App.Trace("Pointer Through " + PieceName + "|" + PieceId);
    }
}
