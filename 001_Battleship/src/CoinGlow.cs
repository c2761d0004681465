/*
 * Keeps the Animator disabled from Awake until StartGlow switches it on.
 */
using UnityEngine;

public class CoinGlow : MonoBehaviour {

    void Awake()
    {
        GetComponent<Animator>().enabled = false;
    }

    public void StartGlow()
    {
        GetComponent<Animator>().enabled = true;
    }
}
