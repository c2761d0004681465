/*
 * Shows one ship in the deploy panel as a small model of square compartment tiles, and keeps that
 * ship's ability cost labels current. Init stores the deploy view, ship, cost entries and
 * largest-ship bounds, then CreateModel builds the tiles, scaled so the largest ship's bounds fit
 * the slot. SetDocked flips the selected state, then recolours the tiles and refreshes the labels.
 * UpdateState changes the button only while the ship is docked. Each cost is worked out against
 * every slot in the deploy view, so this slot's labels depend on which other ships are out of the
 * dock.
 */
using System.Collections.Generic;
using Battleship.Data;
using Battleship.Data.Descriptor;
using Battleship.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Battleship.View.Deploy
{
  public class UIPlayerShipSlot : MonoBehaviour
  {
    public Transform m_CompartmentPrefab;

    [SerializeField]
    Image m_AbilityIcon;

    List<GameObject> m_Compartments = new List<GameObject>();
    RectTransform m_ModelRectTransform;
    TextMeshProUGUI m_Text;

    Image m_Image;

    UIPlayerDeployView m_DeployView;

    /// <summary>
    /// Stays -1 until Init stores the slot's position.
    /// </summary>
    int m_Index = -1;
    /// <summary>
    /// True means the ship has been taken out of the dock; shipIsDocked returns the negation.
    /// </summary>
    bool m_Selected;
    bool m_DynamicCost;
    ShipDesc m_Ship;
    RectTransform m_RectTransform;
    Coord m_LargestShip;
    List<AbilityCost> m_CostEntries;
    Button m_Button;
    GameObject m_Model;

    /// <summary>
    /// Applied twice: the model rect is shrunk by this amount once, and the tile area is then
    /// shrunk by it again on each side.
    /// </summary>
    float modelPadding = 15.0f;

    public bool IsInteractable
    {
      get { return m_Button != null && m_Button.interactable; }
    }

    public int index
    {
      get { return m_Index; }
    }

    public ShipDesc shipDesc
    {
      get { return m_Ship; }
    }

    public bool shipIsDocked
    {
      get { return !m_Selected; }
    }

    public void Init(UIPlayerDeployView deployView, ShipDesc ship, List<AbilityCost> costEntries, Coord largestShipBounds, int i, bool dynamicCost)
    {
      m_DeployView = deployView;
      m_CostEntries = costEntries;
      m_Ship = ship;
      m_Index = i;
      m_Text = GetComponentInChildren<TextMeshProUGUI>();
      m_Image = GetComponent<Image>();
      m_RectTransform = GetComponent<RectTransform>();
      m_DynamicCost = dynamicCost;
      m_LargestShip = largestShipBounds;
      m_Button = GetComponent<Button>();

      CreateModel();
    }

    /// <summary>
    /// Has no effect while the ship is out of the dock. Otherwise the button is enabled only when
    /// valid is false.
    /// </summary>
    public void UpdateState(bool valid)
    {
      if (m_Selected)
      {
        return;
      }

      m_Button.interactable = !valid;
    }

    public void SetDocked(bool docked)
    {
      m_Selected = !docked;

      UpdateColour();
      UpdateLabel();
    }

    void UpdateColour()
    {

      Color colour = m_Selected ? Color.red : Color.gray;

      for (int j = 0; j < m_Compartments.Count; j++)
      {
        GameObject compartment = m_Compartments[j];
        compartment.GetComponent<Image>().color = colour;
      }

      colour = m_Selected ? Color.red : Color.white;
    }

    public void UpdateLabel()
    {
      // With dynamic cost on, each ability writes its cost to its own entry (the entries come in
      // the order of the ship's abilities).
      for (int i = 0; i < m_Ship.abilities.Length; i++)
      {
        AbilityDesc abilityDesc = m_Ship.abilities[i];
        if (m_DynamicCost)
        {
          if (m_CostEntries != null)
          {
            string cost = GetAssumedCostForAbility(abilityDesc).ToString();

            m_CostEntries[i].UpdateCost(cost);
          }
        }
      }
    }

    /// <summary>
    /// Starts from the ship's static cost, or its dynamic cost when that mode is on. It then
    /// subtracts, for every non-null undocked slot (this one included), how many times that slot's
    /// ship carries the ability. For example, a dynamic cost of 3 with two undocked ships each
    /// carrying the ability once gives 1. Nothing clamps the result, so it can go below zero.
    /// </summary>
    public int GetAssumedCostForAbility(AbilityDesc abilityDesc)
    {
      List<UIPlayerShipSlot> shipSlots = m_DeployView.slots;

      int cost = abilityDesc.cost;
      if (m_DynamicCost)
      {
        cost = abilityDesc.dynamicCost;
      }

      for (int j = 0; j < shipSlots.Count; j++)
      {
        UIPlayerShipSlot shipSlot = shipSlots[j];
        if (shipSlot == null) continue;

        if (!shipSlot.shipIsDocked)
        {
          cost -= shipSlot.shipDesc.GetCountForAbility(abilityDesc);
        }
      }

      return (cost);
    }

    void CreateModel()
    {
      ClearModel();

      // Uses the cell size of the deploy view's GridLayoutGroup, or 120x120 when the view has
      // none.
      Vector2 size = m_DeployView.GetComponent<GridLayoutGroup>() != null ? ((GridLayoutGroup)m_DeployView.GetComponent<GridLayoutGroup>()).cellSize : new Vector2(120, 120);

      // The model object is built only on the first call; later calls reuse it and only rebuild
      // the tiles.
      if (m_ModelRectTransform == null)
      {
        m_Model = new GameObject("model");
        m_Model.transform.SetParent(transform);
        m_Model.transform.localPosition = Vector3.zero;
        m_Model.transform.localScale = Vector3.one;
        m_ModelRectTransform = m_Model.AddComponent<RectTransform>();
        m_ModelRectTransform.anchorMin = m_ModelRectTransform.anchorMax = m_ModelRectTransform.pivot = new Vector2(0.5f, 0.5f);
        m_ModelRectTransform.sizeDelta = size - Vector2.one * modelPadding;
      }

      float containerSize = m_ModelRectTransform.rect.width - (modelPadding * 2.0f);

      // The tile count is the larger of the two bounds, so tiles stay square and the largest ship
      // fits. For bounds (4,1) and a 120 cell: width is 105, containerSize is 75, and each tile is
      // 18.75.
      int containerCount = m_LargestShip.x >= m_LargestShip.y ? (int)m_LargestShip.x : (int)m_LargestShip.y;

      float containerPos = containerSize / containerCount;
      Vector3 offset = new Vector3(-(containerPos * ((float)m_LargestShip.x / 2)), -(containerSize / 2) + (containerPos * ((float)m_LargestShip.y / 2)));

      for (int j = 0; j < m_Ship.compartments.Length; j++)
      {
        ShipCompartmentDesc compRef = m_Ship.compartments[j];
        Coord gridCoord = compRef.id;

        Transform container = Instantiate(m_CompartmentPrefab, m_Model.transform);

        // The y coordinate is negated so that higher grid rows are placed further down in the UI.
        container.localPosition = (Vector3)(offset + new Vector3(gridCoord.x * containerPos, -gridCoord.y * containerPos));
        container.localScale = Vector3.one;

        RectTransform rect = container.GetComponent<RectTransform>();
        rect.sizeDelta = Vector2.one * containerPos;

        m_Compartments.Add(container.gameObject);
      }

      UpdateColour();
      UpdateLabel();
    }

    /// <summary>
    /// Destroys only the tiles; the model object and its rect are kept for reuse.
    /// </summary>
    void ClearModel()
    {
      for (int i = 0; i < m_Compartments.Count; i++)
        Destroy(m_Compartments[i]);

      m_Compartments.Clear();
    }
  }
}
