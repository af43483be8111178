/*
 * Deactivates its GameObject timeToHide seconds after each enable, restarting the countdown on
 * re-enable.
 */
using UnityEngine;

public class HideSmtAfter : MonoBehaviour
{
    public float timeToHide;

    private void OnEnable()
    {
        CancelInvoke("Hide");
        Invoke("Hide", timeToHide);
    }

    private void Hide()
    {
        gameObject.SetActive(false);
    }
}
