/*
 * Progress bar for one mission: Init writes the objective and star reward labels and copies the
 * mission's current and target values into the inherited ProgressBar fields.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Battleship.Missions;

namespace Battleship.UI
{
	public class MissionProgressBar : ProgressBar
	{
		#region Unity Inspector Variables

		[SerializeField]
		private Image m_MedalIcon;

		[SerializeField]
		private TextMeshProUGUI m_MissionObjectiveLabel;

		[SerializeField]
		private TextMeshProUGUI m_MissionRewardLabel;


		#endregion



		#region Member Variables

		private Mission m_Mission;

		#endregion

		#region Properties

		public Mission Mission { get { return m_Mission; } }
		public Image MedalIcon { get { return m_MedalIcon; } }

		#endregion

		public void Init(Mission mission, bool wholeNums = false, bool showProgressLabel = true)
		{
			m_Mission = mission;
			m_MissionObjectiveLabel.text = m_Mission.ObjectiveDescription;
			m_MissionRewardLabel.text = m_Mission.starsReward.ToString();

			m_Value = mission.currentValue;
			m_MaxValue = mission.targetValue;
			m_WholeNumbers = wholeNums;
			ShowProgressLabel = showProgressLabel;

			// Called last, once value, maximum, whole-number mode and label visibility are all
			// set.
			_UpdateParams();
		}
	}
}
