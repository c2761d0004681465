/*
 * Holds one side of a match: identity, fleet, grid, abilities, energy, stats and the logic that
 * drives it, plus runtime view references that are not serialized. Only the serializable data
 * survives a save or a network transfer. Resolve must then be called with the owning Game to link
 * the fleet and the grid again and to rebuild the PlayerLogic from its stored type name. Most
 * queries walk the fleet's ships and compartments. Ability lookup and costs switch on the game's
 * DynamicAbilityCosts modifier, which needs the Game that Resolve sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Battleship.Data.Action;
using Battleship.GameLogic;
using Battleship.GameLogic.Player;
using Battleship.View;
using Battleship.Prototyping;
using Battleship.Data.Descriptor;
using Battleship.Data.Logic;
using Battleship.View.Grid;
using Newtonsoft.Json;
using Battleship.Missions;

namespace Battleship.Data
{
    [Serializable]
    public class GamePlayer
    {
        public enum ELogicType
        {
            Human,
            AI,
            Remote
        };

        public enum EState
        {
            SingleShot,
            Sonar,
            Bomb,
            Mine,
            AirStrike,
            Torpedo,
            Projectiles,
            Salvo,
            SurgicalStrike,
            Radar,
            Shield,
            Corvus,
            Jammer,
            GuidedProjectiles,
            NearMissDetector,
            DeployFleet,
            Decoy,
            Bombardment,
            Archers,
            NumStates,
            /// <summary>
            /// Declared after NumStates, so its value is greater than NumStates.
            /// </summary>
            MoveShip
        };

        [SerializeField]
		private string m_PlayerId;
        [SerializeField]
        private string m_PlayerDisplayName;
        [SerializeField]
        private Ship[] m_Fleet= new Ship[0];
        [SerializeField]
        private Grid m_Grid;
        [SerializeField]
        private Ability[] m_Abilities= new Ability[0];
        [SerializeField]
        private string m_CommanderId;
        [SerializeField]
        private string m_FleetDescId;
        [SerializeField]
        private string m_ArenaDescId;
        /// <summary>
        /// Full type name of the logic class; Resolve turns it back into an instance, so this
        /// string, not m_PlayerLogic, carries a player's logic across serialization.
        /// </summary>
        [SerializeField]
        public string m_PlayerLogicType;

        [NonSerialized]
        private PlayerFeedback m_PlayerFeedback;
		[NonSerialized]
		private PlayerLogic m_PlayerLogic;
        [NonSerialized]
        private UIPlayerView m_PlayerView;
        [NonSerialized]
        private IGridView m_UIGridView;
        [NonSerialized]
        private PlayerBanner[] m_PlayerBanners = new PlayerBanner[0];

        private EState m_State;

        /// <summary>
        /// Only SetLogicTypeEnum sets this; the Set*Logic methods leave it unchanged.
        /// </summary>
        public ELogicType logicType { get; private set; }

        public string playerId
        {
            get { return m_PlayerId; }
            set { m_PlayerId = value; }
        }

        public string playerdisplayName
        {
            get { return m_PlayerDisplayName; }
            set { m_PlayerDisplayName = value; }
        }

        public Ship[] fleet
        {
            get { return m_Fleet; }
            set { m_Fleet = value; }
        }

        public string commanderId
        {
            get { return m_CommanderId; }
            set { m_CommanderId = value; }
        }

        public string fleetDescId
        {
            get { return m_FleetDescId; }
            set { m_FleetDescId = value; }
        }

        public string ArenaDescId
        {
            get { return m_ArenaDescId; }
            set { m_ArenaDescId = value; }
        }

        public Grid grid
        {
            get { return m_Grid; }
            set { m_Grid = value; }
        }

		public EState state
		{
			get { return m_State; }
			set { m_State = value; }
		}

        /// <summary>
        /// Only rises to a positive value are reported to missionStats as gained energy: going from
        /// 3 to 5 reports 2, while going from 5 to 2, or to zero or below, reports nothing.
        /// </summary>
        public int Energy
        {
            get
            {
                return m_Energy;
            }
            set
            {
                if(value > 0 && value > m_Energy)
                {
                    int gain = value - m_Energy;
                    missionStats.GiveEnergy(gain);
                }
                m_Energy = value;
            }
        }

        //-------------------------------------
        [JsonIgnore]
        public UIPlayerView View
        {
            get { return m_PlayerView; }
        }

        [JsonIgnore]
        public IGridView UIGridView
        {
            get { return m_UIGridView; }
        }

        [JsonIgnore]
        public PlayerBanner[] UIPlayerBanners
        {
            get { return m_PlayerBanners; }
        }
        
        [JsonIgnore]
        public PlayerLogic Logic
		{ 
			get { return m_PlayerLogic; }
        }

        [NonSerialized]
        public User User;
        [NonSerialized]
        private FleetDesc m_FleetDesc;

        /// <summary>
        /// Loaded on the first call and kept for later calls.
        /// </summary>
        public FleetDesc GetFleetDescriptor()
        {
            if (m_FleetDesc == null)
                m_FleetDesc = DataStore.LoadFleetDesc(fleetDescId);
            return m_FleetDesc;
        }

        /// <summary>
        /// Acts only with dynamic ability costs. It builds one Ability per distinct id found across
        /// all ship descriptors of the fleet, and the first occurrence of an id wins. It reads the
        /// game's modifiers, so Resolve must run first.
        /// </summary>
        public void LoadAbilities()
        {
            if (m_Game.GameModifiers.DynamicAbilityCosts)
            {
                FleetDesc fData = GetFleetDescriptor();
                ShipDesc[] shipDescs = fData.allShips;

                List<Ability> abList = new List<Ability>();

                for (int j = 0; j < shipDescs.Length; j++)
                {
                    for (int k = 0; k < shipDescs[j].abilities.Length; k++)
                    {
                        if (!_ListHasAbility(abList, shipDescs[j].abilities[k].id))
                        {
                            abList.Add(AbilityDesc.CreateAbilityInstance(shipDescs[j].abilities[k], m_Game.GameModifiers.DynamicAbilityCosts));
                        }
                    }
                }

                m_Abilities = abList.ToArray();
            }
        }

        private bool _ListHasAbility(List<Ability> list, string ability)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].id == ability)
                { 
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Game.UpdatePlayer sets it after replacing the fleet.
        /// </summary>
        public bool FleetDirty;
		private int m_Energy;
        
        public void Destroy()
		{
			if(this.View != null) { this.View.Destroy(); }
			if(this.Logic != null)
			{
				this.Logic.Destroy();
				m_PlayerLogicType = null;
				m_PlayerLogic = null;
			}
		}

        [NonSerialized]
        private Game m_Game;

        [SerializeField]
        public GamePlayerStats PlayerStats = new GamePlayerStats();
		
        /// <summary>
        /// Forwards to the player logic, which must already be set.
        /// </summary>
        public void Notify(GameAction action)
        {
            Logic.Notify(action);
        }

        public void Notify(List<GameAction> chain)
        {
            Logic.Notify(chain);
        }

        public MissionStats missionStats;

        /// <summary>
        /// missionStats is created here, before any Energy change can report to it.
        /// </summary>
        public GamePlayer()
        {
            this.missionStats = new MissionStats(this);
        }

        public void SetLogicTypeEnum(ELogicType t)
		{
            logicType = t;
		}
		
 		/// <summary>
 		/// Records the concrete type name so that Resolve can create the same logic class again.
 		/// </summary>
 		public void SetPlayerLogic(PlayerLogic logic, Game game)
		{
			m_PlayerLogicType = logic.GetType().ToString();
			m_PlayerLogic = logic;
		}

        public void SetUIGridView(IGridView gridView)
        {
            m_UIGridView = gridView;
        }

        public void SetUIPlayerBanners(PlayerBanner[] playerBanners)
        {
            m_PlayerBanners = playerBanners;
        }

        public void SetView(UIPlayerView view)
        {
            m_PlayerView = view;
        }
		 
		/// <summary>
		/// Each of these stores a type name and a fresh instance without calling Init; Resolve
		/// later replaces that instance with a new one made from the name and calls Init on it.
		/// </summary>
		public void SetHumanPlayerLogic()
		{
			m_PlayerLogicType = typeof(HumanPlayerLogic).ToString();
			m_PlayerLogic = new HumanPlayerLogic();
		}
        
		public void SetRemotePlayerLogic()
		{
			m_PlayerLogicType = typeof(RemotePlayerLogic).ToString();
			m_PlayerLogic = new RemotePlayerLogic();
		}
		
		public void SetAIPlayerLogic()
		{
			m_PlayerLogicType = typeof(AIPlayerLogic).ToString();
			m_PlayerLogic = new AIPlayerLogic();
		}
		
		public Ship[] FindShipsWithAbility(string abilityId)
		{
			List<Ship> ships = new List<Ship>();

			Ship s=null;
			for(int i=0;i<m_Fleet.Length;i++)
			{
				s = m_Fleet[i];
				if(s.FindAbility(abilityId) != null)
				{
					ships.Add(s);
				}
			}

			return ships.ToArray();
		}

        public Ability[] FindAbilities(string abilityId)
        {
            List<Ability> foundAblist = new List<Ability>();
            Ship s = null;

            for (int i = 0; i < m_Fleet.Length; i++)
            {
                s = m_Fleet[i];
                foundAblist.AddRange(s.FindAbilities(abilityId));
            }

            return foundAblist.ToArray();
        }

		/// <summary>
		/// Without dynamic costs, returns the first match in fleet order; with them, searches the
		/// list built by LoadAbilities. Returns null when nothing matches.
		/// </summary>
		public Ability FindAbility(string abilityId)
		{
            bool dynamicCosts = m_Game.GameModifiers.DynamicAbilityCosts;
            Ability ability = null;

            if (!dynamicCosts)
            {
                for (int i = 0; i < m_Fleet.Length; i++)
                {
                    ability = m_Fleet[i].FindAbility(abilityId);
                    if (ability != null)
                    {
                        return ability;
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_Abilities.Length; i++)
                {
                    if (m_Abilities[i].id == abilityId)
                    {
                        return m_Abilities[i];
                    }
                }
            }

			return null;
		}

        /// <summary>
        /// Returns null when GetNumIntactCompartments(true) finds none; otherwise draws a random
        /// ship and compartment from GameController.s_Random, again and again, until one has state
        /// INTACT.
        /// </summary>
        public ShipCompartment GetRandomIntactCompartment()
        {
            if(GetNumIntactCompartments(true) == 0)
            {
                return null;
            }

            int shipIdx = GameController.s_Random.Next(m_Fleet.Length);
            int compartIdx = GameController.s_Random.Next(m_Fleet[shipIdx].compartmentList.Length);
            while (m_Fleet[shipIdx].compartmentList[compartIdx].state != ShipCompartment.State.INTACT)
            {
                shipIdx = GameController.s_Random.Next(m_Fleet.Length);
                compartIdx = GameController.s_Random.Next(m_Fleet[shipIdx].compartmentList.Length);
            }

            return m_Fleet[shipIdx].compartmentList[compartIdx];
        }

        public int GetNumCompartments()
        {
            int num = 0;
            for (int i = 0; i < m_Fleet.Length; i++)
            {
                num += m_Fleet[i].compartmentList.Length;
            }
            return num;
        }

        /// <summary>
        /// Only compartments on active ships are counted.
        /// </summary>
        public int GetNumHitCompartments()
        {
            int num = 0;
            for (int i = 0; i < m_Fleet.Length; i++)
            {
                for(int j = 0;j < m_Fleet[i].compartmentList.Length; ++j)
                {
                    if(m_Fleet[i].IsActive() && m_Fleet[i].compartmentList[j].IsHit())
                    {
                        ++num;
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Counts active ships that are not intact; the break makes each ship count once.
        /// </summary>
        public int GetUnderAttackShips()
        {
            int num = 0;
            for (int i = 0; i < m_Fleet.Length; i++)
            {
                for (int j = 0; j < m_Fleet[i].compartmentList.Length; ++j)
                {
                    if(m_Fleet[i].IsActive() && !m_Fleet[i].IsIntact())
                    {
                        ++num;
                        break;
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Counts the ships that GridLogic does not consider destroyed.
        /// </summary>
        public int GetNumShips()
        {
            int num = 0;
            for (int i = 0; i < m_Fleet.Length; i++)
            {
                if(!GridLogic.IsShipDestroyed(m_Fleet[i]))
                {
                    ++num;
                }
            }
            return num;
        }

        public int GetNumIntactShips()
        {
            int num = 0;
            for (int i = 0; i < m_Fleet.Length; i++)
            {
                if(m_Fleet[i].IsIntact())
                {
                    ++num;
                }
            }
            return num;
        }

        /// <summary>
        /// With dynamic costs, each ship carrying the ability lowers the price by one: a base cost
        /// of 5 with 2 such ships gives 3. No lower bound is applied.
        /// </summary>
        public int GetCostForAbility(Ability ability)
        {
            if (!m_Game.GameModifiers.DynamicAbilityCosts)
            {
                return ability.cost;
            }
            int numShips = FindShipsWithAbility(ability.id).Length;
            return ability.cost - numShips;
        }

        /// <summary>
        /// Always applies the per-ship reduction, whatever the DynamicAbilityCosts setting.
        /// </summary>
        public int GetCostForAbility(AbilityDesc abilityDesc)
        {
            int numShips = FindShipsWithAbility(abilityDesc.id).Length;
            return abilityDesc.cost - numShips;
        }

        public List<Ship> GetActiveShips()
        {
            List<Ship> activeShips = new List<Ship>();

            for(int i=0;i<m_Fleet.Length;i++)
            {
                if(m_Fleet[i].IsActive())
                {
                    activeShips.Add(m_Fleet[i]);
                }
            }

            return activeShips;
        }

		/// <summary>
		/// Counts compartments not yet hit; those on shield or broken-shield cells count only when
		/// includeShields is true. It reads cells from the grid, so the grid must be resolved
		/// first.
		/// </summary>
		public int GetNumIntactCompartments(bool includeShields)
        {
            int num = 0;
            for (int i = 0; i < m_Fleet.Length; i++)
            {
                for (int j = 0; j < m_Fleet[i].compartmentList.Length; ++j)
                {
                    ShipCompartment sc = m_Fleet[i].compartmentList[j];
                    Cell cell = m_Grid[sc.GetGridCoord()];
                    if (!sc.IsHit())
                    {
                        if(cell.state == Cell.State.SHIELD || cell.state == Cell.State.BROKEN_SHIELD)
                        {
                            if(includeShields) { ++num; }
                        }
                        else
                        {
                            ++num;
                        }
                    }
                }
            }
            return num;
        }
		
		public void ResolveFleet()
		{
            for (int i = 0; i < m_Fleet.Length; i++)
            {
                m_Fleet[i].Resolve(this);
            }
        }
		
		/// <summary>
		/// Links the game, the fleet and the grid first, then rebuilds the logic from
		/// m_PlayerLogicType and calls Init, so the logic sees a linked player. A human player also
		/// takes the app's current User.
		/// </summary>
		public void Resolve(Game game)
		{
            m_Game = game;
            missionStats.SetGame(m_Game);
            ResolveFleet();

            m_Grid.Resolve(this);

			Type playerLogicType = Type.GetType(m_PlayerLogicType);
			m_PlayerLogic = Activator.CreateInstance(playerLogicType) as PlayerLogic;
			m_PlayerLogic.Init(game, this);

            if (playerLogicType == typeof(HumanPlayerLogic))
            {
                User = AppController.Instance.User;
            }
		}
	}
}
