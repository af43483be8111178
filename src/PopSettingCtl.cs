/*
 * Sound settings popup: each soundStat object is an off indicator, shown when its saved flag is
 * false. SoudOnClick flips it, writes the matching flag, starts or stops the GameOneClt sound and
 * saves; the other buttons open an external page or the feedback popup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class PopSettingCtl : MonoBehaviour
{
    //0: music | 1: fx
    public GameObject[] soundStat;
    public Transform body;
    public Transform targetpos;

    // Start is called before the first frame update
    void Start()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        soundStat[0].SetActive(!LobbyCtl.Instance.localSavedData["sound_bg"].b);
        soundStat[1].SetActive(!LobbyCtl.Instance.localSavedData["sound_fx"].b);

        transform.position = targetpos.position;
        gameObject.SetActive(true);
    }
    public void SoudOnClick(int type)//0: music | 1: fx
    {
        soundStat[type].SetActive(!soundStat[type].activeSelf);

        string typeStr = "sound_bg";
        if(type == 1)
        {
            typeStr = "sound_fx";
        }
        //save status to local
        if (soundStat[type].activeSelf)
        {
            LobbyCtl.Instance.localSavedData[typeStr].b = false;
            GameOneClt.Instance.sounds[type].Stop();

        }else
        {
            //music
            if (type == 0)
            {
                GameOneClt.Instance.sounds[type].Play();
            }
            LobbyCtl.Instance.localSavedData[typeStr].b = true;
        }
        LobbyCtl.Instance.SaveLocalData();
    }

    public void OpenFanpage()
    {
        // The popup is hidden before the app hands off to the page.
        gameObject.SetActive(false);
        Application.OpenURL(Const.fanpageLink);
    }

    public void OpenReply()
    {
        LobbyCtl.Instance.feedBackCtl.Show();
    }
}
