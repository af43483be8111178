/*
 * Builds a striped table popup from rows of strings: Show destroys the rows of the previous call,
 * clones the hidden ele template once per row, fills its texts, then reveals the popup with a
 * scale tween. spawnedList is the only record of the clones, so the next Show relies on it to
 * remove them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class PopGameTableList : MonoBehaviour
{
    public Transform body;
    public Transform targetpos;
    public GameObject ele;
    private List<GameObject> spawnedList = new List<GameObject>();
    public int columnCount;
    // Start is called before the first frame update
    void Start()
    {
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        // Keeps the template itself hidden so only the clones appear as rows.
        ele.SetActive(false);
    }

    public void Show(List<List<string>> data)
    {
        if(spawnedList.Count > 0)
        {
            for (int i = 0; i < spawnedList.Count; i++)
            {
                Destroy(spawnedList[i]);
            }
            spawnedList.Clear();
        }
        for (int i = 0; i < data.Count; i++)
        {
            GameObject go = Instantiate(ele, ele.transform.parent, false);
            // The clone is still inactive, so its texts are found only with includeInactive.
            TextMeshProUGUI[] tmps = go.GetComponentsInChildren<TextMeshProUGUI>(true);
            // Each row needs at least columnCount strings and each clone at least columnCount text
            // components, or indexing throws.
            for (int j = 0; j < columnCount; j++)
            {
                tmps[j].text = data[i][j];
            }
            Image[] colors = go.GetComponentsInChildren<Image>(true);
            // Odd rows show the second Image found and hide the first, even rows the reverse: row
            // 0 uses colors[0], row 1 uses colors[1].
            if (i % 2 == 1)
            {
                colors[0].gameObject.SetActive(false);
                colors[1].gameObject.SetActive(true);
            }else
            {
                colors[0].gameObject.SetActive(true);
                colors[1].gameObject.SetActive(false);
            }

             
            spawnedList.Add(go);
            go.SetActive(true);
        }
        transform.position = targetpos.position;
        gameObject.SetActive(true);
        body.localScale = 0.95f * Vector2.one;
        body.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
    }
}
