/*
 * Shows a piece as one of two sprites and plays a Run-trigger animation on demand. The Animator
 * stays disabled from Awake until PlayFx runs, and SetStatActive(false) disables it again.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class PieceIcon : MonoBehaviour
{
    public string piece_name;
    public Image img;
    public Sprite[] sprts;
    public Animator anim;
    public float animationSpeed;
    int animHash = Animator.StringToHash("Run");

    private void Awake()
    {
        if(anim != null)
        {
            anim.speed = animationSpeed;
            anim.enabled = false;
        }

    }

    public void SetStatActive(bool isActive, bool playFx = false)
    {
       
        if (isActive)
        {
            img.sprite = sprts[0];

            if(playFx) PlayFx();
         
        }
        else
        {
            if(anim != null) anim.enabled = false;
            img.sprite = sprts[1];
        }
    }

    public void PlayFx()
    {
        if (anim != null) anim.enabled = true;
        // Turning the object off and on runs its disable and enable again before the trigger is
        // set.
        gameObject.SetActive(false);
        gameObject.SetActive(true);
        if (anim != null) anim.SetTrigger(animHash);
      
    }
   
}
