/*
 * Shows, hides and skins the faces of a coin toss; bgRend exposes the background renderer.
 */
using UnityEngine;
using FENLEREN.UI;

public class CoinTossObject : MonoBehaviour {

    [SerializeField]
    MeshRenderer[] m_Faces;

    [SerializeField]
    Material[] m_Materials;


    [SerializeField]
    MeshRenderer m_BG;

    public MeshRenderer bgRend
    {
        get { return m_BG; }
    }

    public void ToggleFaces(bool v)
    {
        foreach(MeshRenderer rend in m_Faces)
        {
            rend.gameObject.SetActive(v);
        }
    }

    /// <summary>
    /// Face 0 always gets the loser texture and face 1 the winner; winnerIsLocal only swaps which
    /// of the two materials each face uses. Setting mainTexture on sharedMaterial edits the
    /// material asset, so every renderer using it changes too.
    /// </summary>
    public void LoadFaces(Sprite winner, Sprite loser, bool winnerIsLocal)
    {
        if (winnerIsLocal)
        {
            m_Faces[0].sharedMaterial = m_Materials[0];
            m_Faces[1].sharedMaterial = m_Materials[1];
        }
        else
        {
            m_Faces[0].sharedMaterial = m_Materials[1];
            m_Faces[1].sharedMaterial = m_Materials[0];
        }
        m_Faces[0].sharedMaterial.mainTexture = loser.texture;
        m_Faces[1].sharedMaterial.mainTexture = winner.texture;
    }
}
