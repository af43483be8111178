/*
 * Lists app install offers from the lobby's game config, one cloned row per metadata entry, each
 * with a title, a description, a remote image and a button that opens its link. Show rebuilds the
 * list from scratch on each call and shows nothing when the entry is disabled. OnDisable destroys
 * the rows, so a closed panel keeps none.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InstallAppCtl : MonoBehaviour
{
    public GameObject ele;
   

    List<GameObject> spawnedGoj = new List<GameObject>();

    public void Show()
    {
       
        ele.SetActive(false);

        for (int i = 0; i < spawnedGoj.Count; i++)
        {
            Destroy(spawnedGoj[i]);
        }
        spawnedGoj.Clear();

        // Rows are cleared before this check, so turning the feature off leaves the list empty.
        if (!LobbyCtl.Instance.GameConfig["custom_install_app"]["enable"].b)
        {
            return;
        }

        for (int i = 0; i < LobbyCtl.Instance.GameConfig["custom_install_app"]["metadata"].Count; i++)
        {
            var goj = (GameObject)Instantiate(ele, ele.transform.parent, false);

            var txts = goj.GetComponentsInChildren<TextMeshProUGUI>();

            txts[0].text = LobbyCtl.Instance.GameConfig["custom_install_app"]["metadata"][i]["title"].str.ToUpper();
            txts[1].text = LobbyCtl.Instance.GameConfig["custom_install_app"]["metadata"][i]["des"].str;

            // This takes the first Image found, which is the clone's own if its root has one.
            var img = goj.GetComponentsInChildren<Image>()[0];

            ImageHelper.GetFromUrl(LobbyCtl.Instance.GameConfig["custom_install_app"]["metadata"][i]["img"].str, img);

            var btn = goj.GetComponentInChildren<Button>();
            btn.onClick.RemoveAllListeners();
            // mI keeps this row's index, and the link is read from the config when the button is
            // clicked, not when the row is built.
            var mI = i;
            btn.onClick.AddListener(() =>
            {
                Application.OpenURL(LobbyCtl.Instance.GameConfig["custom_install_app"]["metadata"][mI]["link"].str);
            });

            spawnedGoj.Add(goj);
            goj.SetActive(true);
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < spawnedGoj.Count; i++)
        {
            Destroy(spawnedGoj[i]);
        }
        spawnedGoj.Clear();
    }
}
