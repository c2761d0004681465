/*
 * Puts each sprite raised by the Facebook picture event into this object's UI Image; a non-Sprite
 * argument becomes null and clears it.
 */
using UnityEngine;
using FENLEREN.UI;
using Battleship;
using Battleship.Facebook;
using UnityEngine.UI;
using GameSparks.Api;
using Battleship.GameSparks;
using FENLEREN.Debugging;

public class DebugImageFB : MonoBehaviour {

    void Start()
    {
        AppController.Instance.facebook.OnGetFBPicture += _SetFBSprite;
    }

    private void _SetFBSprite(object o)
    {
        Sprite fbsprite = o as Sprite;
        GetComponent<Image>().sprite = fbsprite;
    }

    void Update()
    {

    }


}
