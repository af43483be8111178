/*
 * Rotates event banners. FillData clones a template image for each custom_event_banner entry in
 * the lobby config, loads its picture from a URL and makes a click open its event link. A
 * repeating timer then hides the current image and pops in the next one. Nothing is built while
 * the lobby reports it is under review.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BannerController : MonoBehaviour {
    public Image    imgToSpawn;
    public Image    oriImg;
    public Sprite[] sprts;

    bool isLoaded = false;
    int             currentId = 0;
    System.Collections.Generic.List<Image> spawedList = new System.Collections.Generic.List<Image> ();
    void Awake () {
        imgToSpawn.gameObject.SetActive (false);
        // The scene's own image is entry 0 of the rotation, so config banners follow it.
        spawedList.Add (oriImg);
    }

    /// <summary>
    /// The first enable builds the banners, and FillData starts the timer after 5 seconds. Later
    /// enables only restart the timer, after 3 seconds, because the clones already exist.
    /// </summary>
    void OnEnable () {
        if (isLoaded) {
            InvokeRepeating ("ChangeImg", 3, 5);
        } else {
            if (LobbyCtl.Instance == null) {
                return;
            }
            if (LobbyCtl.Instance.IsUnderReview) {
                return;
            }
            FillData ();
        }
    }

    private void OnDisable () {
        if (LobbyCtl.Instance.IsUnderReview) {
            return;
        }
        CancelInvoke ("ChangeImg");
    }

    public void FillData () {
        if (LobbyCtl.Instance.IsUnderReview) {
            return;
        }
        isLoaded = true;

        for (int i = 0; i < LobbyCtl.Instance.GameConfig["custom_event_banner"].Count; i++) {
            var img = Instantiate (imgToSpawn, imgToSpawn.transform.parent, false);
            ImageHelper.GetFromUrl (LobbyCtl.Instance.GameConfig["custom_event_banner"][i]["img_link"].str, img, sprts[0]);
            // Copied into a local so each click handler keeps its own banner's link.
            var link = LobbyCtl.Instance.GameConfig["custom_event_banner"][i]["event_link"].str;
            img.gameObject.GetComponent<Button> ().onClick.AddListener (() => {
                Application.OpenURL (link);
            });
            spawedList.Add (img);
        }

        InvokeRepeating ("ChangeImg", 5, 5);
    }

    /// <summary>
    /// Wraps the index: with the original image plus two config banners, ids go 0, 1, 2, 0.
    /// </summary>
    void ChangeImg () {
        spawedList[currentId].gameObject.SetActive (false);
        currentId++;
        if (currentId == spawedList.Count) {
            currentId = 0;
        }
        spawedList[currentId].gameObject.SetActive (true);
        spawedList[currentId].transform.localScale = 0.95f * Vector2.one;
        spawedList[currentId].transform.DOScale (Vector3.one, 0.25f).SetEase (Ease.OutBack);
    }
}
