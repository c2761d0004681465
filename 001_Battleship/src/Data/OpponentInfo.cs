/*
 * Holds read-only details about a match opponent: id, display name, star count, whether the match
 * is a fake multiplayer one, and avatar data. Only the avatar sprite can change after
 * construction, through SetAvatar.
 */
using UnityEngine;

namespace Battleship.Data
{
	[System.Serializable]
	public class AvatarData
	{
		public string Id;
		public string Url;

		public AvatarData(string id = "", string url = "")
		{
			Id = id;
			Url = url;
		}
	}

	[System.Serializable]
	public class OpponentInfo
	{
		string m_Id;
		string m_DisplayName;
		int m_Stars;
		Sprite m_Avatar;
		AvatarData m_AvatarData;

		public OpponentInfo(string id, string dName, int stars, bool isFakeMpMatch, AvatarData avatarData)
		{
			m_Id = id;
			m_DisplayName = dName;
			m_Stars = stars;
			IsFakeMPMatch = isFakeMpMatch;
			// No sprite is loaded here; Avatar stays null until SetAvatar is called.
			m_Avatar = null;
			m_AvatarData = avatarData;
		}

		public string Id
		{
			get
			{
				return m_Id;
			}
		}

		public string DisplayName
		{
			get
			{
				return m_DisplayName;
			}
		}

		public int Stars
		{
			get
			{
				return m_Stars;
			}
		}

		public int Rank
		{
			get
			{
				// Computed from the star count on each read rather than stored.
				return Ranks.RankSystem.GetRankFromStars(m_Stars);
			}
		}

		public bool IsFakeMPMatch
		{
			get;
			private set;
		}

		public Sprite Avatar
		{
			get
			{
				return m_Avatar;
			}
		}

		public AvatarData DataAvatar
		{
			get
			{
				return m_AvatarData;
			}
		}

		public void SetAvatar(Sprite s)
		{
			m_Avatar = s;
		}
	}
}
