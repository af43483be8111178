/*
 * Settings popup with two sound toggles: OnEnable paints the buttons from the saved sound_fx and
 * sound_bg flags, and each Change method flips one flag, updates its sprite and saves through
 * LobbyCtl. Only the music toggle also starts or stops LobbyCtl's sound source.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class SettingCtl : MonoBehaviour
{
    public Button[] btns;
    public Sprite[] sprts; //on sfx, off sfx, on music, off music
    public Transform body;

    // Start is called before the first frame update
    void Start()
    {
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        // With no LobbyCtl instance the sprites are left as they are.
        if (LobbyCtl.Instance == null) return;
        if (LobbyCtl.Instance.localSavedData["sound_fx"].b)
        {
            btns[0].image.sprite = sprts[0];
        }else
        {
            btns[0].image.sprite = sprts[1];
        }
        if (LobbyCtl.Instance.localSavedData["sound_bg"].b)//music sound is on
        {
            btns[1].image.sprite = sprts[2];
        }
        else
        {
            btns[1].image.sprite = sprts[3];
        }
    }

    public void Show()
    {
        transform.position = LobbyCtl.Instance.popUpTargetPos.position;
        body.localScale = 0.5f * Vector2.one;
        body.DOScale(Vector3.one, 0.125f).SetEase(Ease.OutBack);
        // Activating last triggers OnEnable, which refreshes the sprites each time the popup opens
        // from hidden.
        gameObject.SetActive(true);
    }

    public void ChangeFxSound()
    {
        LobbyCtl.Instance.localSavedData["sound_fx"].b = !LobbyCtl.Instance.localSavedData["sound_fx"].b;
        if (LobbyCtl.Instance.localSavedData["sound_fx"].b)
        {
            btns[0].image.sprite = sprts[0];
        }else
        {
            btns[0].image.sprite = sprts[1];
        }
        LobbyCtl.Instance.SaveLocalData();
    }
    public void ChangeBgSound()
    {
        LobbyCtl.Instance.localSavedData["sound_bg"].b = !LobbyCtl.Instance.localSavedData["sound_bg"].b;
        if (LobbyCtl.Instance.localSavedData["sound_bg"].b)
        {
            btns[1].image.sprite = sprts[2];
            LobbyCtl.Instance.sounds.Play();
        }else
        {
            btns[1].image.sprite = sprts[3];
            LobbyCtl.Instance.sounds.Stop();
        }
        LobbyCtl.Instance.SaveLocalData();
    }

    public void OpenFanpage()
    {
        // An empty fanpage entry in the config turns the button into a no-op.
        if (LobbyCtl.Instance.GameConfig["fanpage"].str.Length == 0) return;
        Application.OpenURL(LobbyCtl.Instance.GameConfig["fanpage"].str);
    }

    public void ReplyToAdmin()
    {
        if (LobbyCtl.Instance == null) return;
        // The settings popup closes once the feedback popup has been asked to show.
        LobbyCtl.Instance.feedBackCtl.Show();
        gameObject.SetActive(false);
    }
}
