/*
 * Decides when to show a rating dialog and acts on the player's answer, keeping all of its state
 * in PlayerPrefs under "rateus." keys. AskForReview picks either the launch check, which also
 * counts launches, or the in-session check. Both checks reject once the player has declined or has
 * already rated the current Application.version, then apply a minimum-days gate measured from a
 * stored date. The dialog's close callback then opens a store page, moves the stored date forward,
 * or turns prompting off for good.
 */
using System;
using RoadTrip2017.Controllers;
using UnityEngine;


namespace RoadTrip2017
{
	/// <summary>
	/// In-game Rate US dialog
	/// </summary>
	public class RateUs : MonoBehaviour
	{
		[SerializeField] private string iOSAppId;

		[SerializeField] private string macOSAppId;

		[SerializeField] private string windows10AppId;

		[SerializeField] private int minLaunches;

		[SerializeField] private int minDays;

		[SerializeField] private int askLaterDays;

		[SerializeField] private DialogRateUs dialogRateUs;

		private static readonly ILogger log = Debug.unityLogger;

		/// <summary>
		/// Stored as an int of 1 or 0 through SetBool and GetBool, so a missing key reads as false.
		/// </summary>
		private static bool IsDisabled
		{
			set { SetBool("rateus.disabled", value); }
			get { return GetBool("rateus.disabled"); }
		}

		public void AskForReview(bool isFromLaunch, bool isPuzzleSkipped = false)
		{
			log.LogFormat(LogType.Log, "isFromLaunch {0} Application.platform {1} isPuzzleSkipped {2}", isFromLaunch, Application.platform, isPuzzleSkipped);
			log.LogFormat(LogType.Log, "rateus.disabled {0}", PlayerPrefs.GetInt("rateus.disabled"));
			log.LogFormat(LogType.Log, "rateus.date {0}", PlayerPrefs.GetString("rateus.date"));
			log.LogFormat(LogType.Log, "rateus.launches {0}", PlayerPrefs.GetInt("rateus.launches"));
			log.LogFormat(LogType.Log, "rateus.version {0}", PlayerPrefs.GetString("rateus.version"));

			// A skipped puzzle never leads to a prompt, whichever path was asked for.
			if (isPuzzleSkipped)
			{
				return;
			}

			if (isFromLaunch)
			{
				// should we ask if user has not rated since update
				bool shouldReview = this.ShouldAskForReviewAtLaunch();

				if (shouldReview)
				{
					this.PromptForReview();
				}
			}
			else
			{
				// should we ask
				bool shouldReview = ShouldAskForReview();
				if (shouldReview)
				{
					this.PromptForReview();
				}
			}
		}

		public void PromptForReview()
		{
			this.dialogRateUs.Load();
			// The callback is registered before Open so the answer is handled when the dialog
			// closes. Any other result changes no state, so the same checks can prompt again.
			this.dialogRateUs.OnClose(dialog =>
			{
				if (dialog.Result == DialogRateUs.RateUsResult.Yes)
				{
					RequestReview();
				}
				else if (dialog.Result == DialogRateUs.RateUsResult.Later)
				{
					RemindLater();
				}
				else if (dialog.Result == DialogRateUs.RateUsResult.No)
				{
					// Stays set until DebugReset deletes the key.
					IsDisabled = true;
				}
			});

			this.dialogRateUs.Open();
		}

		/// <summary>
		/// Should ask this session
		/// </summary>
		public bool ShouldAskForReview()
		{
			if (IsDisabled)
			{
				return false;
			}

			// did user rate this version?
			if (!GetPassesVersion())
			{
				return false;
			}

			// A first call with no stored date seeds the date and returns false, so no prompt
			// appears in that session.
			if (!GetPassesMinDays())
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Should ask at launch
		/// </summary>
		public bool ShouldAskForReviewAtLaunch()
		{
			if (IsDisabled)
			{
				return false;
			}

			// did user rate this version?
			if (!GetPassesVersion())
			{
				return false;
			}

			// minimum number of launches
			int launches = PlayerPrefs.GetInt("rateus.launches", 0) + 1;
			PlayerPrefs.SetInt("rateus.launches", launches);
			if (launches < minLaunches)
			{
				log.LogFormat(LogType.Log, "rejected by {0} < minLaunches {1}", launches, minLaunches);
				return false;
			}

			// minimum number of days
			if (PlayerPrefs.HasKey("rateus.date"))
			{
				if (!this.GetPassesMinDays())
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Reset everything, for demo only
		/// </summary>
		public void DebugReset()
		{
			log.LogFormat(LogType.Log, "reset");


			PlayerPrefs.DeleteKey("rateus.date");
			PlayerPrefs.DeleteKey("rateus.disabled");
			PlayerPrefs.DeleteKey("rateus.launches");
			PlayerPrefs.DeleteKey("rateus.version");
		}

		private bool GetPassesMinDays()
		{
			string dateValue = PlayerPrefs.GetString("rateus.date");
			if (string.IsNullOrEmpty(dateValue))
			{
				// if no date, is first time user, so init date
				PlayerPrefs.SetString("rateus.date", DateTime.Now.ToString("o"));
				return false;
			}

			DateTime dateNow = DateTime.Now;
			// The round-trip "o" format written by this class parses back to the same moment.
			DateTime dateFirst = DateTime.Parse(dateValue);
			TimeSpan daysSpan = dateNow - dateFirst;
			// Days keeps whole days only, so 2 days and 23 hours counts as 2. A date moved into
			// the future gives a negative count and fails.
			int days = daysSpan.Days;

			if(days < minDays)
			{
				log.LogFormat(LogType.Log, "rejected by {0} < minDays {1}", days, minDays);
				return false;
			}

			return true;
		}

		private static bool GetPassesVersion()
		{
			// Only the last rated version is kept, so a new Application.version opens prompting
			// again.
			if(PlayerPrefs.GetString("rateus.version") == Application.version)
			{
				log.LogFormat(LogType.Log, "rejected already rated this version {0}", Application.version);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Prompt later
		/// </summary>
		private void RemindLater()
		{
			// remind after askLaterDays
			DateTime dateAfter = DateTime.Now.AddDays(this.askLaterDays - this.minDays);
			// The date is shifted by askLaterDays minus minDays so that the minDays gate opens
			// askLaterDays from now. With minDays 3 and askLaterDays 7 it stores now plus 4 days,
			// which passes 7 days from now.
			PlayerPrefs.SetString("rateus.date", dateAfter.ToString("o"));

			log.LogFormat(LogType.Log, "remind in {0} days {1}", this.askLaterDays, dateAfter);
		}

		private void RequestReview()
		{
			// Every platform not listed here falls through to the Android path.
			switch (Application.platform)
			{
				case RuntimePlatform.IPhonePlayer:
					Application.OpenURL("itms-apps://itunes.apple.com/app/id" + this.iOSAppId + "?action=write-review");
					break;
				case RuntimePlatform.OSXPlayer:
					Application.OpenURL("macappstore://itunes.apple.com/app/id" + this.macOSAppId + "?action=write-review");
					break;
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.WSAPlayerX86:
				case RuntimePlatform.WSAPlayerX64:
				case RuntimePlatform.WSAPlayerARM:
					Application.OpenURL("ms-windows-store://review/?ProductId=" + this.windows10AppId);
					break;
				default:
					// Builds an ACTION_VIEW intent for this app's market details page and starts
					// it from the current Unity activity.
					AndroidJavaClass jcUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					AndroidJavaObject joCurrentActivity = jcUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

					AndroidJavaClass jc = new AndroidJavaClass("android.net.Uri");
					AndroidJavaObject jo = jc.CallStatic<AndroidJavaObject>("parse", "market://details?id=" + Application.identifier);

					AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
					AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", intentClass.GetStatic<AndroidJavaObject>("ACTION_VIEW"), jo);

					joCurrentActivity.Call("startActivity", intentObject);
					break;
			}

			// Runs right after the page opens, whether or not a review gets written. It marks this
			// version as rated and restarts the day clock.
			OnReviewPromptCompleted();
		}

		private static void OnReviewPromptCompleted()
		{
			PlayerPrefs.SetString("rateus.version", Application.version);
			PlayerPrefs.SetString("rateus.date", DateTime.Now.ToString("o"));
			PlayerPrefs.Save();
		}

		public static void SetBool(string key, bool value)
		{
			PlayerPrefs.SetInt(key, value ? 1 : 0);
		}

		public static bool GetBool(string key)
		{
			return PlayerPrefs.GetInt(key) == 1;
		}
	}
}
