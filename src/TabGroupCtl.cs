/*
 * Keeps two parallel lists, one of registered tabs and one of their upper-cased names, and
 * switches between tabs by name. ChangeTab turns on each tab whose name matches case-insensitively
 * and colors its text with colors[0]. Every other tab is turned off and colored with colors[1].
 * OnEnable opens startTab, or "none" when no start tab is set.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TabGroupCtl : MonoBehaviour
{
    public string startTab;
    public Color[] colors;
    [HideInInspector]
    public List<TabEleCtl> tabEleCtls = new List<TabEleCtl>();
    [HideInInspector]
    public List<string> tabEleStringLs = new List<string>();

    public string currentTabName { get; set; }

    void OnEnable() {
        if (!string.IsNullOrEmpty(startTab)) {
            ChangeTab(startTab);
        }else {
            // Unless a tab is named NONE, this switches every registered tab off and leaves
            // currentTabName unchanged.
            ChangeTab("none");
        }
    }

    public void ChangeTab(string tabName) {
        for (int a = 0; a < tabEleStringLs.Count; a++) {
            if (tabEleStringLs[a].ToUpper() == tabName.ToUpper()){
                tabEleCtls[a].SetOn(true);
                if (tabEleCtls[a].contentText != null) {
                    tabEleCtls[a].contentText.color = colors[0];
                }
                // The name is stored as passed, not upper-cased, so callers get back the casing
                // they used.
                currentTabName = tabName;
            }else{
                if (tabEleCtls[a].contentText != null) {
                    tabEleCtls[a].contentText.color = colors[1];
                }
                tabEleCtls[a].SetOn(false);
            }
        }
    }

    public void AddEle(TabEleCtl tabEleCtl, string name) {
        tabEleCtls.Add(tabEleCtl);
        tabEleStringLs.Add(name);
    }
}
