/*
 * Keeps a list of achievement trackers and syncs their completion state with the platform's social
 * achievement API when the player connects to a supported social network. Init subscribes to the
 * messaging system. The connected handler passes only GameCenter and GooglePlay connections on to
 * InitializeAchievments. That method rebuilds the list, can check platform descriptions against it
 * in debug builds, then loads the player's saved achievements and marks each tracker as completed
 * or not. ShowAchievmentsUi opens the platform's achievement screen, or starts authentication
 * first if the player is not signed in.
 */
using System.Collections.Generic;
using Welvalin.App.Server.Managers;
using Welvalin.Enums;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Welvalin.App.Achievments
{
	/// <summary>
	/// Runs as a MonoSingleton, so other code reaches it through
	/// MonoSingleton&lt;AchievmentsManager&gt;.Instance, as the Awake body does.
	/// </summary>
	public class AchievmentsManager : MonoSingleton<AchievmentsManager>
	{
		/// <summary>
		/// Prefix put at the start of every log line written here, so this class's messages can be
		/// filtered out of the console.
		/// </summary>
		private const string AchievmentLogKey = "[Achievments]: ";

		/// <summary>
		/// Tracker list built by InitializeAchievments and read again by the asynchronous Social
		/// callbacks, which look entries up by their Id.
		/// </summary>
		private List<BaseAchievment> _achievments = new List<BaseAchievment>();

		protected override void Awake()
		{
			base.Awake();
			// CallToInitialize has an empty body, so this call has no effect beyond what
			// base.Awake already did.
			MonoSingleton<AchievmentsManager>.Instance.CallToInitialize();
		}

		private void CallToInitialize()
		{
		}

		protected override void Init()
		{
			base.Init();
			Debug.Log($"{AchievmentLogKey}Subscribe to event");
			// After this, each SocialNetworkConnected message reaches OnNetworkConnected;
			// achievements are never set up until such a message arrives.
			MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.SocialNetworkConnected, OnNetworkConnected, ListenerPriority.MiddleLevel);
		}

		/// <summary>
		/// Raises the network connected event.
		/// </summary>
		/// <param name="message">Message.</param>
		private bool OnNetworkConnected(IMessage message)
		{
			// Direct cast: the handler assumes the messaging system only routes
			// SocialNetworkConnectedMessage instances for this message type, and any other type
			// would throw InvalidCastException.
			var connectedMessage = (SocialNetworkConnectedMessage)message;
			Debug.Log($"{AchievmentLogKey}Network connected: {connectedMessage.SocialNetwork}");
			// Only GameCenter and GooglePlay lead to achievement setup; any other network is
			// logged above and then ignored.
			if (connectedMessage.SocialNetwork != SocialNetworkType.GameCenter && 
				connectedMessage.SocialNetwork != SocialNetworkType.GooglePlay)
			{
				// Both exit paths return false, so the return value does not depend on whether
				// achievements were set up.
				return false;
			}
			
			// Runs again on every qualifying connect message; the Clear inside
			// InitializeAchievments keeps repeated connects from duplicating trackers.
			InitializeAchievments();
			return false;
		}

		public void InitializeAchievments()
		{
			// Public, so it can also be called directly; it does not check which network is
			// connected or whether the player is signed in.
			Debug.Log($"{AchievmentLogKey}Initialization...");
			
			// Clearing first makes the method safe to repeat: after any number of calls the list
			// holds exactly the entries added below.
			_achievments.Clear();
			// Each tracker gets an AchievmentId built from a string key and a per-publisher string
			// map with one entry for each of three PublisherType values. The entries from here to
			// r_restore_14 are thirteen RepairAchievment instances, each tied to one
			// InteractionObjectAlias. There is no r_restore_5 in the sequence.
			_achievments.Add(new RepairAchievment(new AchievmentId("r_restore_1", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_RESTORE_1"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_RESTORE_1"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_RESTORE_1"},
			}), InteractionObjectAlias.ElixirFarmEpisode1));
			_achievments.Add(new RepairAchievment(new AchievmentId("r_restore_2", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_RESTORE_2"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_RESTORE_2"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_RESTORE_2"},
			}), InteractionObjectAlias.EpisodeBlockerEpisode1));
			_achievments.Add(new RepairAchievment(new AchievmentId("r_restore_3", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_RESTORE_3"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_RESTORE_3"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_RESTORE_3"},
			}), InteractionObjectAlias.LevelBlocker1Episode2));
			_achievments.Add(new RepairAchievment(new AchievmentId("r_restore_4", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_RESTORE_4"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_RESTORE_4"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_RESTORE_4"},
			}), InteractionObjectAlias.DecorationBuildingEpisode2));
			_achievments.Add(new RepairAchievment(new AchievmentId("r_restore_6", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_RESTORE_6"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_RESTORE_6"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_RESTORE_6"},
			}), InteractionObjectAlias.EpisodeBlockerEpisode2));
			_achievments.Add(new RepairAchievment(new AchievmentId("r_restore_7", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_RESTORE_7"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_RESTORE_7"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_RESTORE_7"},
			}), InteractionObjectAlias.WoodFarmEpisode2));
			_achievments.Add(new RepairAchievment(new AchievmentId("r_restore_8", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_RESTORE_8"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_RESTORE_8"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_RESTORE_8"},
			}), InteractionObjectAlias.ObeliskEpisode2));
			_achievments.Add(new RepairAchievment(new AchievmentId("r_restore_9", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_RESTORE_9"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_RESTORE_9"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_RESTORE_9"},
			}), InteractionObjectAlias.LevelBlocker1Episode3));
			_achievments.Add(new RepairAchievment(new AchievmentId("r_restore_10", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_RESTORE_10"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_RESTORE_10"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_RESTORE_10"},
			}), InteractionObjectAlias.LevelBlocker2Episode3));
			_achievments.Add(new RepairAchievment(new AchievmentId("r_restore_11", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_RESTORE_11"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_RESTORE_11"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_RESTORE_11"},
			}), InteractionObjectAlias.LevelBlocker3Episode3));
			_achievments.Add(new RepairAchievment(new AchievmentId("r_restore_12", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_RESTORE_12"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_RESTORE_12"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_RESTORE_12"},
			}), InteractionObjectAlias.EpisodeBlockerEpisode3));
			_achievments.Add(new RepairAchievment(new AchievmentId("r_restore_13", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_RESTORE_13"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_RESTORE_13"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_RESTORE_13"},
			}), InteractionObjectAlias.DecorationBuilding1Episode3));
			_achievments.Add(new RepairAchievment(new AchievmentId("r_restore_14", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_RESTORE_14"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_RESTORE_14"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_RESTORE_14"},
			}), InteractionObjectAlias.DecorationBuilding2Episode3));
			// Fourteen LevelCompleteAchievment entries follow: r_progress_1 to 11 with integer
			// arguments 5, 10, then 20 to 100 in steps of ten, and r_vox_1 to 3 with 15, 45 and
			// 105.
			_achievments.Add(new LevelCompleteAchievment(new AchievmentId("r_progress_1", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_PROGRESS_1"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_PROGRESS_1"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_PROGRESS_1"},
			}), 5));
			_achievments.Add(new LevelCompleteAchievment(new AchievmentId("r_progress_2", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_PROGRESS_2"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_PROGRESS_2"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_PROGRESS_2"},
			}), 10));
			_achievments.Add(new LevelCompleteAchievment(new AchievmentId("r_progress_3", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_PROGRESS_3"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_PROGRESS_3"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_PROGRESS_3"},
			}), 20));
			_achievments.Add(new LevelCompleteAchievment(new AchievmentId("r_progress_4", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_PROGRESS_4"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_PROGRESS_4"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_PROGRESS_4"},
			}), 30));
			_achievments.Add(new LevelCompleteAchievment(new AchievmentId("r_progress_5", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_PROGRESS_5"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_PROGRESS_5"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_PROGRESS_5"},
			}), 40));
			_achievments.Add(new LevelCompleteAchievment(new AchievmentId("r_progress_6", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_PROGRESS_6"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_PROGRESS_6"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_PROGRESS_6"},
			}), 50));
			_achievments.Add(new LevelCompleteAchievment(new AchievmentId("r_progress_7", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_PROGRESS_7"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_PROGRESS_7"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_PROGRESS_7"},
			}), 60));
			_achievments.Add(new LevelCompleteAchievment(new AchievmentId("r_progress_8", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_PROGRESS_8"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_PROGRESS_8"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_PROGRESS_8"},
			}), 70));
			_achievments.Add(new LevelCompleteAchievment(new AchievmentId("r_progress_9", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_PROGRESS_9"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_PROGRESS_9"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_PROGRESS_9"},
			}), 80));
			_achievments.Add(new LevelCompleteAchievment(new AchievmentId("r_progress_10", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_PROGRESS_10"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_PROGRESS_10"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_PROGRESS_10"},
			}), 90));
			_achievments.Add(new LevelCompleteAchievment(new AchievmentId("r_progress_11", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_PROGRESS_11"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_PROGRESS_11"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_PROGRESS_11"},
			}), 100));
			_achievments.Add(new LevelCompleteAchievment(new AchievmentId("r_vox_1", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_VOX_1"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_VOX_1"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_VOX_1"},
			}), 15));
			_achievments.Add(new LevelCompleteAchievment(new AchievmentId("r_vox_2", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_VOX_2"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_VOX_2"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_VOX_2"},
			}), 45));
			_achievments.Add(new LevelCompleteAchievment(new AchievmentId("r_vox_3", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_VOX_3"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_VOX_3"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_VOX_3"},
			}), 105));
			// The two EnterToEpisodeAchievment entries are keyed r_progress_12 and 13, so they
			// share the progress key range with the level entries above, with integer arguments 2
			// and 3.
			_achievments.Add(new EnterToEpisodeAchievment(new AchievmentId("r_progress_12", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_PROGRESS_12"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_PROGRESS_12"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_PROGRESS_12"},
			}), 2));
			_achievments.Add(new EnterToEpisodeAchievment(new AchievmentId("r_progress_13", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_PROGRESS_13"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_PROGRESS_13"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_PROGRESS_13"},
			}), 3));
			// Nine HouseUpgradeAchievment entries follow. They pass two integers and a CheckType:
			// for each second value 1, 2 and 3 there are three entries, (2, n, Any), (2, n, All)
			// and (3, n, All).
			_achievments.Add(new HouseUpgradeAchievment(new AchievmentId("r_upgr_1", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_UPGR_1"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_UPGR_1"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_UPGR_1"},
			}), 2, 1, HouseUpgradeAchievment.CheckType.Any));
			_achievments.Add(new HouseUpgradeAchievment(new AchievmentId("r_upgr_2", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_UPGR_2"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_UPGR_2"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_UPGR_2"},
			}), 2, 1, HouseUpgradeAchievment.CheckType.All));
			_achievments.Add(new HouseUpgradeAchievment(new AchievmentId("r_upgr_3", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_UPGR_3"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_UPGR_3"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_UPGR_3"},
			}), 3, 1, HouseUpgradeAchievment.CheckType.All));
			_achievments.Add(new HouseUpgradeAchievment(new AchievmentId("r_upgr_4", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_UPGR_4"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_UPGR_4"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_UPGR_4"},
			}), 2, 2, HouseUpgradeAchievment.CheckType.Any));
			_achievments.Add(new HouseUpgradeAchievment(new AchievmentId("r_upgr_5", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_UPGR_5"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_UPGR_5"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_UPGR_5"},
			}), 2, 2, HouseUpgradeAchievment.CheckType.All));
			_achievments.Add(new HouseUpgradeAchievment(new AchievmentId("r_upgr_6", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_UPGR_6"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_UPGR_6"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_UPGR_6"},
			}), 3, 2, HouseUpgradeAchievment.CheckType.All));
			_achievments.Add(new HouseUpgradeAchievment(new AchievmentId("r_upgr_7", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_UPGR_7"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_UPGR_7"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_UPGR_7"},
			}), 2, 3, HouseUpgradeAchievment.CheckType.Any));
			_achievments.Add(new HouseUpgradeAchievment(new AchievmentId("r_upgr_8", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_UPGR_8"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_UPGR_8"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_UPGR_8"},
			}), 2, 3, HouseUpgradeAchievment.CheckType.All));
			_achievments.Add(new HouseUpgradeAchievment(new AchievmentId("r_upgr_9", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_UPGR_9"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_UPGR_9"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_UPGR_9"},
			}), 3, 3, HouseUpgradeAchievment.CheckType.All));
			// The last entry, r_res_5, is a MarketplaceChangeResourceAchievment with no argument
			// other than its id.
			_achievments.Add(new MarketplaceChangeResourceAchievment(new AchievmentId("r_res_5", new Dictionary<PublisherType, string>
			{
				{PublisherType.Teldevel, "GPGS_ID_P1_R_RES_5"},
				{PublisherType.Dorsalio, "GPGS_ID_P2_R_RES_5"},
				{PublisherType.Elvevio, "GPGS_ID_P3_R_RES_5"},
			})));

			// The description check runs only when debug info is enabled; it only logs and never
			// changes _achievments or tracker state.
			if (Config.IsDebugInfoEnabled)
			{
				// Asynchronous: the callback runs after the platform answers, by which time
				// _achievments has already been refilled above.
				Social.LoadAchievementDescriptions(descriptions =>
				{
					// An empty array is treated as a load failure and produces a single error line
					// instead of per-achievement checks.
					if (descriptions.Length > 0)
					{
						Debug.Log($"{AchievmentLogKey}Got {descriptions.Length} achievement descriptions");
						foreach (var description in descriptions)
						{
							var achievmentId = description.id;
							// Each platform description whose id matches no tracker's Id is logged
							// as an error. The check runs only in that direction, so trackers that
							// have no platform description produce no log line.
							if (_achievments.Find(achievment => achievment.Id == achievmentId) == null)
							{
								Debug.LogError($"{AchievmentLogKey}No state for achievment: {achievmentId}");	
							}
							// Title and both description texts are checked separately, so one
							// platform achievement can produce up to four error lines.
							if (description.title.Length == 0)
							{
								Debug.LogError($"{AchievmentLogKey}No title for achievment: {achievmentId}");	
							}
							if (description.unachievedDescription.Length == 0)
							{
								Debug.LogError($"{AchievmentLogKey}No unachieved description for achievment: {achievmentId}");
							}
							if (description.achievedDescription.Length == 0)
							{
								Debug.LogError($"{AchievmentLogKey}No achieved description for achievment: {achievmentId}");	
							}
						}
					}
					else
					{
						// This message is the only sign that the description load came back empty.
						Debug.LogError($"{AchievmentLogKey}Failed to load achievement descriptions. May be you have no achievments for the game.");
					}
				});
			}
			
			// Loads the signed-in player's achievement progress asynchronously; every tracker's
			// completion state is set only inside this callback.
			Social.LoadAchievements(achievements =>
			{
				// Index of platform achievements by id, so each tracker can be matched in one
				// lookup instead of a scan of the array.
				var dic = new Dictionary<string, IAchievement>();
				if (achievements.Length > 0)
				{
					Debug.Log($"{AchievmentLogKey}Got {achievements.Length} achievement instances");
					foreach (var achievement in achievements)
					{
						// Dictionary.Add throws ArgumentException if the platform returns the same
						// id twice, which would stop the callback before any tracker is
						// initialized.
						dic.Add(achievement.id, achievement);
					}
				}

				// Every tracker is initialized exactly once per callback, including when the
				// platform returned no achievements, in which case all of them get false.
				foreach (var achievment in _achievments)
				{
					IAchievement stateAchievment;
					// When the id is not found, TryGetValue leaves stateAchievment null, and the
					// next line turns that into not completed.
					dic.TryGetValue(achievment.Id, out stateAchievment);
					// Example: a tracker whose Id has a platform entry with completed true gets
					// true; one with no platform entry or an incomplete one gets false.
					var completed = stateAchievment != null && stateAchievment.completed;
					// Initialize receives only a completed flag; any partial progress the platform
					// reports is not passed on.
					achievment.Initialize(completed);
				}
			});
		}

		/// <summary>
		/// Shows the achievements UI.
		/// </summary>
		public void ShowAchievmentsUi()
		{
			// Authentication is checked through RequestsManager and not through Social, so the UI
			// opens only once that manager reports a signed-in player.
			if (!MonoSingleton<RequestsManager>.Instance.IsAuthenticated)
			{
				// Only starts an authentication attempt and returns; the achievements UI is not
				// opened afterwards, so the caller must call this method again once signed in.
				MonoSingleton<RequestsManager>.Instance.TryToAuthenticate();
				return;
			}
			// Hands off to the platform's built-in achievements screen; what it shows comes from
			// the platform, not from _achievments.
			Social.ShowAchievementsUI();
		}
	}
}
