using UnityEngine;
using UnityEngine.UI;

namespace Battleship.UI.MenuSystem
{
	/// <summary>
	/// Example menu that is opened by hand instead of through the menu transitions.
	/// </summary>
	public class SampleMenu : Menu<SampleMenu> {

		public class SampleArgs
		{
			public Color color;
			public int number;

		};
		SampleArgs m_MenuArgs;

		[SerializeField] private Image m_Background;
		[SerializeField] private Text m_Label;

		/// <summary>
		/// Setup dereferences args, so a null args throws there.
		/// </summary>
		public static void Show(SampleArgs args = null)
		{
			//Call parent's static Open method
			Menu<SampleMenu>.Open();

			//the menu instance exists after we call open, so we cant set the values before opening it
			Menu<SampleMenu>.Instance.m_MenuArgs = args;

			//manually set us as ready to show cause we're not hooked to the menu system transitions
			Menu<SampleMenu>.Instance.Setup();

			// Set last, after Setup has filled the fields.
			Menu<SampleMenu>.Instance.isReadyToShow = true;
		
		}

		protected override void Setup()
		{
			//set background color and text
			Menu<SampleMenu>.Instance.m_Background.color = m_MenuArgs.color;
			Menu<SampleMenu>.Instance.m_Label.text = "Got random number: " + m_MenuArgs.number.ToString() + "\n and random color: " + m_MenuArgs.color.ToString();
		}

		public static void Hide()
		{
			// Cleared before Close so the instance is not shown again.
			Menu<SampleMenu>.Instance.isReadyToShow = false;
			// Call Menu's Close method
			Menu<SampleMenu>.Close();
		}

	}
}
