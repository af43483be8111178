/*
 * Loads a named scene additively while a slider and a timer show progress, then makes that scene
 * active. A separate static coroutine, LoadAssetBundle, downloads a .dlc data file into local
 * storage when it is not already there. It shows percent and elapsed time and keeps LobbyCtl's
 * dataIsLoading flag set while it runs.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;

public class LoadingCtl : MonoBehaviour
{
    public Slider slider;
    public TextMeshProUGUI txtTime;
    public string LoadToSceneWithName;
    private float timeToLoad = 0;

    void Awake()
    {
        slider.value = 0;

        DG.Tweening.DOTween.Init();
        txtTime.text = string.Empty;
    }

    private void Start()
    {
        StartCoroutine(LoadSceneAsync());
    }

    IEnumerator LoadSceneAsync()
    {

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(LoadToSceneWithName, LoadSceneMode.Additive);
        asyncLoad.allowSceneActivation = true;
        // Wait until the asynchronous scene fully loads
        while (!asyncLoad.isDone)
        {

            // The slider works in whole percent, so a progress of 0.45 shows as 45.
            slider.value = (int)(100 * asyncLoad.progress);


            timeToLoad += Time.deltaTime;
            txtTime.text = "LOADING: " + timeToLoad.ToString("0.00");
            yield return null;
        }

        
        txtTime.text = "TOTAL: " + timeToLoad.ToString("0.00");
        slider.value = 100;

        try
        {
            var loadedScene = SceneManager.GetSceneByName(LoadToSceneWithName);
            if (loadedScene.isLoaded)
            {
                // Once this scene is active, objects created without a parent go into the loaded
                // scene. Any failure here is ignored and the current scene stays active.
                SceneManager.SetActiveScene(loadedScene);
            }
        }
        catch
        {

        }


    }

    public static IEnumerator LoadAssetBundle(string fileName, Image slider, Image imgToBlack, TextMeshProUGUI text, TextMeshProUGUI txtTime)
    {
        LobbyCtl.Instance.dataIsLoading = true;
        float timeToLoad = 0;


        var path = Const.loadDataPath + fileName  + ".dlc";
        slider.transform.parent.gameObject.SetActive(true);
        // An existing file is kept as it is: nothing is downloaded, and the bar is hidden again in
        // the same frame.
        if (!File.Exists(path))
        {

            App.Trace("Start download bunndle " + path, DebugColor.normal);
            App.Trace("FILE NOT EXITS", DebugColor.yellow);

            WWW www = new WWW(Const.loadDataUrl + fileName + ".dlc");
            imgToBlack.color = LobbyCtl.Instance.colors[1];
            // The loop stops on completion or on the first error; a progress of 0.456 shows as
            // 45.6%.
            while (!www.isDone && string.IsNullOrEmpty(www.error))
            {
                text.text = (100.0f * www.progress).ToString("N1") + "%";
                slider.fillAmount = www.progress;


                timeToLoad += Time.deltaTime;
                txtTime.text = "DOWNLOADING..." + timeToLoad.ToString("0.00");
                yield return null;
            }

            // Only a download without an error is saved, so a failed one leaves no file and the
            // next call tries again.
            if (string.IsNullOrEmpty(www.error))
            {
                Directory.CreateDirectory(Const.loadDataPath);

                File.WriteAllBytes(path, www.bytes);
            }
            www.Dispose();

        }

        LobbyCtl.Instance.dataIsLoading = false;
        slider.transform.parent.gameObject.SetActive(false);
        imgToBlack.color = LobbyCtl.Instance.colors[0];
    }
}
