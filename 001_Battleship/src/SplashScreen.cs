/*
 * Plays a sequence of splash images that fade in, hold and fade out one after another, then shows
 * a loading screen, runs the consent step and loads the next scene asynchronously. Start begins
 * the chain at index 0, and each tween or wait ends by calling the next step: _FadeInSplash,
 * _IdleSplash, _AdvanceSplash, then either _FadeOutSplash and _WaitBeforeNextSplash back into
 * _FadeInSplash, or _AfterAllSplashes. Update polls the consent controller, starts the load once
 * it reports Done, and mirrors load progress on the slider and the percentage label. Splash slots
 * without an explicit sprite get one from Resources, chosen by the screen's aspect ratio.
 */
using System.Collections;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using FENLEREN.Debugging;

namespace Battleship
{
	public class SplashScreen : MonoBehaviour
	{
		/// <summary>
		/// Inspector slot: an assigned sprite is used as is; otherwise name is the prefix of an
		/// aspect-specific sprite picked by _GetSplash, and color tints the background image.
		/// </summary>
		[System.Serializable]
		private struct SplashStruct
		{
			public Color color;
            public string name;
			public Sprite sprite;
			public bool preserveAspect;
		}

        private struct LogoPair
        {
            public string code;
            public Sprite logo;
        }

        private struct SplashScreenEntry
        {
            public string suffix;
            public float ratio;

            public SplashScreenEntry(string suffix, float ratio)
            {
                this.suffix = suffix;
                this.ratio = ratio;
            }
        }

        /// <summary>
        /// Width-over-height ratios that have prepared splash art; suffix is appended to a splash
        /// name to build the Resources path.
        /// </summary>
        private static SplashScreenEntry[] s_AvailableSplashes = new SplashScreenEntry[]
        {
            new SplashScreenEntry("1_33", 1.33f),
            new SplashScreenEntry("1_50", 1.50f),
            new SplashScreenEntry("1_77", 1.77f),
            new SplashScreenEntry("2_05", 2.05f),
            new SplashScreenEntry("2_16", 2.16f)
        };
			
		[SerializeField]
		private SplashStruct[] m_Splashes;

        [SerializeField]
        private Image m_SplashBGImage;
        [SerializeField]
        private Image m_SplashImage;

        [SerializeField]
        private Image m_LoadingScreen;
        [SerializeField]
        private string m_LoadingScreenName;

        [SerializeField]
        private Image m_Logo;

        [SerializeField]
        private Slider m_LoadingSlider;
        [SerializeField]
        private TextMeshProUGUI m_FillAmountText;

		[SerializeField]
		private CanvasGroup m_SplashCanvasGroup;
        [SerializeField]
        private float m_SplashIdleTime;
        [SerializeField]
        private float m_SplashTransitionTime;

		/// <summary>
		/// Index of the splash on screen; reaching m_Splashes.Length ends the sequence, and Start
		/// reads index 0, so at least one entry is needed.
		/// </summary>
		private int m_CurrentSplash;

        private AsyncOperation m_LoadScene;

        private bool m_SplashesFinished;
        private bool m_GDPRProcedure;

        private void Awake()
        {
            M.Init();
        }

		private void Start()
		{
			m_CurrentSplash = 0;
            m_LoadingScreen.gameObject.SetActive(false);

            _FadeInSplash();

            // The logo is chosen by the current language code; Resources.Load returns null for a
            // missing asset, which leaves the logo without a sprite.
            string currentCode = LocalizationManager.CurrentLanguageCode;
            string assetPath = "Textures/Splash/Logo/" + currentCode + "_LOGO";
			Sprite logoSprite = Resources.Load<Sprite>(assetPath);
			m_Logo.sprite = logoSprite;
		}

        private void Update()
        {
            // The null check stops a second load from starting while one is tracked; activation is
            // then allowed at once, replacing the false set in _StartSceneLoad.
            if (m_LoadScene == null && FENLEREN.GDPR.GDPRPopupController.Instance != null && FENLEREN.GDPR.GDPRPopupController.Instance.Done)
            {
                _StartSceneLoad();
                m_LoadScene.allowSceneActivation = true;
            }

            if (m_LoadScene != null)
			{
				float progress = m_LoadScene.progress;

                // Once done, progress is pinned to 1 and the operation is dropped, so later frames
                // skip this block.
                if (m_LoadScene.isDone)
				{
					progress = 1.0f;
                    m_LoadScene = null;
				}

                m_LoadingSlider.value = progress;
				// Truncates, e.g. a progress of 0.456 shows 45%.
				int fillAmount = (int)(progress * 100);
				m_FillAmountText.text = fillAmount + "%";
			}
        }

        private void _StartSceneLoad()
        {
            // Asynchronously start the load of the next scene
            m_LoadScene = SceneManager.LoadSceneAsync(1);
            // Disable scene activation until splash exercise ends
            m_LoadScene.allowSceneActivation = false;
            // Add event after load
            m_LoadScene.completed += _OnLoadSceneCompleted;
        }

		private void _OnLoadSceneCompleted(AsyncOperation obj)
		{
            // Now we can enable activation (if all splashes have expired)
            m_LoadScene.allowSceneActivation = m_SplashesFinished;
		}

		private void _FadeInSplash()
		{
			m_SplashCanvasGroup.alpha = 0.0f;

			_SetNextSplash();

			_SplashTransition(0f, 1f, m_SplashTransitionTime, _IdleSplash);
		}

		private void _SetNextSplash()
		{
			SplashStruct splash = m_Splashes[m_CurrentSplash];
			Sprite sprite;

			if (splash.sprite != null)
			{
				sprite = splash.sprite;
			}
			else
			{
				sprite = _GetSplash(splash.name);
			}

			m_SplashImage.sprite = sprite;
			m_SplashBGImage.color = splash.color;
		    m_SplashImage.preserveAspect = splash.preserveAspect;
		}

        private Sprite _GetSplash(string name)
        {
            // Assume the screen never changes aspect mode 
            float currentRatio = (float)Screen.width / Screen.height;

            // Find the closest aspect ratio
            int bestSplashIndex = -1;
            float currentError = Mathf.Infinity;

            // Keeps the entry with the smallest absolute difference, and the strict < lets a tie
            // keep the earlier entry. Example: 1920x1080 gives 1.778, with errors 0.448, 0.278,
            // 0.008, 0.272 and 0.382, so 1_77 wins; 2340x1080 gives 2.167 and picks 2_16.
            for (int i = 0; i < s_AvailableSplashes.Length; ++i)
            {
                float entryError = Mathf.Abs(currentRatio - s_AvailableSplashes[i].ratio);
                if (entryError < currentError)
                {
                    currentError = entryError;
                    bestSplashIndex = i;
                }
            }

            // If for whatever the reason none have been set, use the first one
            if (bestSplashIndex < 0)
            {
                // Reached when no error is below Infinity, e.g. a zero Screen.height makes the
                // ratio infinite or NaN.
                bestSplashIndex = 0;
            }

            string splashSuffix = s_AvailableSplashes[bestSplashIndex].suffix;

            // First, try to load using the native resolution and full aspect
            string credits = "Textures/Splash/" + name + splashSuffix;
            Sprite logoSprite = Resources.Load<Sprite>(credits);

            // A missing aspect sprite falls back to the 1_77 variant; if that is missing too, null
            // is returned.
            if (logoSprite == null)
            {
                // Try to load the default 1_77 otherwise
                credits = "Textures/Splash/" + name + _GetDefaultResolution();
                logoSprite = Resources.Load<Sprite>(credits);
            }

            return logoSprite;
        }

        private string _GetResolution()
        {
            float ratio = (float)Screen.width / Screen.height;

            int ratioResult = Screen.width / Screen.height;
            // Get a long string, then clamp to 2 digits
            string ratioDec = (ratio - ratioResult).ToString("N3").Substring(2, 2);

            return ratioResult + "_" + ratioDec;
        }

        private string _GetDefaultResolution()
        {
            return "1_77";
        }

		private void _IdleSplash()
		{
            StartCoroutine(_WaitRoutine(m_SplashIdleTime, _AdvanceSplash));
		}

		private void _AdvanceSplash()
		{
			++m_CurrentSplash;

			if (m_CurrentSplash < m_Splashes.Length)
			{
				_FadeOutSplash();
			}
			else
			{
				_AfterAllSplashes();
			}
		}

        /// <summary>
        /// Shows the loading screen, then opens the consent popup only when PlayerPrefs has no
        /// user_consent key; otherwise SetDone(true, false) is called on the controller instead.
        /// Update starts the scene load once the controller reports Done.
        /// </summary>
        private void _AfterAllSplashes()
        {
            _ShowLoadingScreen();

            m_GDPRProcedure = !PlayerPrefs.HasKey("user_consent");

            if (m_GDPRProcedure)
            {
                FENLEREN.GDPR.GDPRPopupController.Instance.StartProcedure(false);
            }
            else
            {
                FENLEREN.GDPR.GDPRPopupController.Instance.SetDone(true, false);
            }
        }

        private void _ShowLoadingScreen()
        {
            m_LoadingScreen.gameObject.SetActive(true);
            var sprite = _GetSplash(m_LoadingScreenName);
            m_LoadingScreen.GetComponent<Image>().sprite = sprite;
            m_SplashesFinished = true;
        }

        private void _FadeOutSplash()
        {
            m_SplashCanvasGroup.alpha = 1.0f;

			_SplashTransition(1f, 0f, m_SplashTransitionTime, _WaitBeforeNextSplash);
		}

		private void _WaitBeforeNextSplash()
		{
			// Leaves half a second of blank screen between one splash's fade-out and the next
			// fade-in.
			m_SplashCanvasGroup.alpha = 0.0f;

            StartCoroutine(_WaitRoutine(0.5f, _FadeInSplash));
		}

        private void _SplashTransition(float from, float to, float time, System.Action callback)
        {
            // Tweens alpha between the two values on the canvas group's object; on completion
            // alpha is set to the exact target before the optional callback continues the chain.
            LeanTween.value(m_SplashCanvasGroup.gameObject, from, to, time)
                   .setOnUpdate(_SplashTransitionUpdate)
                   .setOnComplete(() =>
                   {
                       m_SplashCanvasGroup.alpha = to;
                       if (callback != null)
                       {
                           callback();
                       }
                   });
        }

		/// <summary>
		/// dt receives the tweened value between from and to, not a time step, and is used directly
		/// as the alpha.
		/// </summary>
		private void _SplashTransitionUpdate(float dt)
		{
			m_SplashCanvasGroup.alpha = dt;
		}

		/// <summary>
		/// WaitForSeconds counts scaled time; callback is invoked without a null check, so it must
		/// be set.
		/// </summary>
		private IEnumerator _WaitRoutine(float time, System.Action callback)
		{
			yield return new WaitForSeconds(time);
			callback();
		}
	}
}
