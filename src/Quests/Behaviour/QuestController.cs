/*
 * Singleton that loads quest definitions and restores the player's quest progress and active
 * quests into a QuestManager. It then keeps the active quest list refreshed. Init loads
 * definitions, first from a settings file and otherwise from Resources, and builds the manager,
 * using empty lists when nothing loads. UpdateQuestsProgress must then be called with saved player
 * data; only after it has run are the timed refresh in Update and the message listeners active.
 * LastUpdateDateTime is the shared clock. Update refreshes quests once RefreshTime has passed
 * since it, and each refresh resets it to now.
 */
using System;
using System.Collections.Generic;
using Welvalin.App.Server.Managers;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Quests.LongTimeQuests;
using Welvalin.Quests.MiddleTimeQuests;
using Welvalin.Quests.QuestManagers;
using Welvalin.Quests.SmallTimeQuests;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Save.JsonStructures.Player;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Quests.Behaviour
{
  public class QuestController : MonoSingleton<QuestController>
  {
    /// <summary>
    /// The same relative path is used both for the settings data file and for the Resources
    /// fallback.
    /// </summary>
    private const string Path = "Data/Settings/Quests";
    [SerializeField] private int _refreshTimeInMinutes;
    public int RefreshTimeInMinutes => _refreshTimeInMinutes;

    public QuestsSerializer QuestsSerializer { get; private set; }
    private TimeSpan RefreshTime => TimeSpan.FromMinutes(_refreshTimeInMinutes);
    /// <summary>
    /// Upper bound on active quests, passed to every QuestManager update call.
    /// </summary>
    [SerializeField] private int _maxQuestCount;
    public QuestManager QuestManager { get; private set; }
    public DateTime LastUpdateDateTime { get; private set; }

    /// <summary>
    /// Re-raises QuestManager.OnChanged so UI can listen here without holding the manager.
    /// </summary>
    public QAction OnChanged = new QAction();
    /// <summary>
    /// Set only at the end of UpdateQuestsProgress, and it gates the refresh in Update.
    /// </summary>
    private bool _isInited = false;

    private int MaxQuestCount => _maxQuestCount;


  

    /// <summary>
    /// If LoadQuests found no text, QuestsSerializer is null and the manager starts with three
    /// empty lists.
    /// </summary>
    protected override void Init()
    {
      base.Init();
      LoadQuests();

      var smallQuests = QuestsSerializer != null
        ? QuestsSerializer.SmallTimeQuests
        : new System.Collections.Generic.List<SmallTimeQuest>();
      var middleQuests = QuestsSerializer != null
        ? QuestsSerializer.MiddleTimeQuests
        : new System.Collections.Generic.List<MiddleTimeQuest>();
      var longQuests = QuestsSerializer != null
        ? QuestsSerializer.LongTimeQuests
        : new System.Collections.Generic.List<LongTimeQuest>();

      QuestManager = new QuestManager(smallQuests, middleQuests, longQuests);
      QuestManager.OnChanged += () => OnChanged.Invoke();
    }

    public List<Quest> GetActiveQuests()
    {
      return QuestManager.ActiveQuests;
    }


    public void SetLastUpdateDateTime(DateTime dateTime)
    {
      LastUpdateDateTime = dateTime;
    }

    /// <summary>
    /// dataLastRefreshDate is a DateTime.ToBinary value from the save.
    /// </summary>
    public void UpdateQuestsProgress(long dataLastRefreshDate, PlayerData playerData)
    {
      LastUpdateDateTime = DateTime.FromBinary(dataLastRefreshDate);

      // Saved progress is applied to the loaded definitions first, so the lists pushed to the
      // manager below already carry it.
      if (playerData.QuestsJsonData != null)
        QuestsSerializer.OverwriteQuestsProgress(playerData.QuestsJsonData);

      if (QuestsSerializer == null) throw new Exception("QuestsSerializer is null");
      if (QuestsSerializer.SmallTimeQuests == null) throw new Exception("QuestsSerializer.SmallTimeQuests is null");
      if (QuestManager == null) throw new Exception("QuestManager is null");


      if (QuestsSerializer.SmallTimeQuests != null)
        QuestManager.SetSmallTimeQuests(QuestsSerializer.SmallTimeQuests);
      if (QuestsSerializer.MiddleTimeQuests != null)
        QuestManager.SetMiddleTimeQuests(QuestsSerializer.MiddleTimeQuests);
      if (QuestsSerializer.LongTimeQuests != null)
        QuestManager.SetLongTimeQuests(QuestsSerializer.LongTimeQuests);

      var activeQuests = new List<Quest>();
      if (playerData.ActiveQuestsJsonData != null)
      {
        // Saved entries whose guid matches no loaded quest are dropped silently.
        foreach (var activeQuestJsonData in playerData.ActiveQuestsJsonData.list)
        {
          var quest = QuestsSerializer.GetQuestByGuid(activeQuestJsonData.GetGuid());
          if (quest != null)
            activeQuests.Add(quest);
        }
      }

      QuestManager.SetActiveQuests(activeQuests);
      // Fills the active list up to MaxQuestCount after the saved ones are restored.
      QuestManager.UpdateActiveQuests(MaxQuestCount);
      _isInited = true;
      // Listeners are attached only once the saved state is in place, so message handlers never
      // run against an empty manager.
      AddListeners();
    }

    /// <summary>
    /// Resets the refresh clock before updating, so the next timed refresh is a full RefreshTime
    /// away.
    /// </summary>
    public void UpdateQuestsAndChangeLastUpdate(int smallQuestsAddCount = 0)
    {
      LastUpdateDateTime = DateTime.Now;
      QuestManager.UpdateActiveQuestsByTime(MaxQuestCount, smallQuestsAddCount);
    }



    public void GoToSelectedQuest(Quest quest)
    {
      QuestManager.SelectedQuest = quest;
      quest.GoToTarget();
    }

    public void TakeQuestReward(Quest quest)
    {
      QuestManager.TakeQuestReward(quest);

      // The message is sent only after the manager has handled the reward.
      MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new QuestTakeMessage(quest.SortId, quest.Type));
    }

    private void AddListeners()
    {
      MonoSingleton<MessagingSystem>.Instance
        .AddListener(MessageType.TriggerActiveted, HandleTriggerActivetedMessage);
      MonoSingleton<MessagingSystem>.Instance
        .AddListener(MessageType.QuestComplete, HandleTriggerActivetedMessage);
      MonoSingleton<MessagingSystem>.Instance
        .AddListener(MessageType.EnterToEpisode, HandleTriggerActivetedMessage);
      MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.QuestTakeMessage, HandleTriggerActivetedMessage);
    }

    /// <summary>
    /// Example: with a 60-minute refresh and a last update at 10:00, the first frame at or after
    /// 11:00 refreshes quests and moves LastUpdateDateTime to that time.
    /// </summary>
    private void Update()
    {
      if (_isInited == false || CanUpdateQuests() == false)
        return;

      UpdateQuestsAndChangeLastUpdate();
    }

    /// <summary>
    /// Removes the same four listeners AddListeners attached. It is skipped when the messaging
    /// singleton is already gone.
    /// </summary>
    private void OnDisable()
    {
      if (MonoSingleton<MessagingSystem>.Instance != null)
      {
        MonoSingleton<MessagingSystem>.Instance
          .RemoveListener(MessageType.TriggerActiveted, HandleTriggerActivetedMessage);
        MonoSingleton<MessagingSystem>.Instance
          .RemoveListener(MessageType.QuestComplete, HandleTriggerActivetedMessage);
        MonoSingleton<MessagingSystem>.Instance
          .RemoveListener(MessageType.EnterToEpisode, HandleTriggerActivetedMessage);
        MonoSingleton<MessagingSystem>.Instance
          .RemoveListener(MessageType.QuestTakeMessage, HandleTriggerActivetedMessage);
      }
    }

    private bool CanUpdateQuests() => DateTime.Now - LastUpdateDateTime >= RefreshTime;


    /// <summary>
    /// Every subscribed message type only triggers a refill of active quests, up to MaxQuestCount.
    /// </summary>
    private bool HandleTriggerActivetedMessage(IMessage message)
    {
      QuestManager.UpdateActiveQuests(MaxQuestCount);

      return false;
    }

    /// <summary>
    /// Leaves QuestsSerializer null when neither source yields non-empty text.
    /// </summary>
    private void LoadQuests()
    {
      var settingsPath = SettingsFileManager.GetSettingsDataPath(Path);
      var finalText = String.Empty;

      if (System.IO.File.Exists(settingsPath))
      {
        finalText = System.IO.File.ReadAllText(settingsPath);
      }
      else
      {
        // If File wasn't found in SaveFile path - trying to load it from Resources folder
        var textAssetSettings = Resources.Load(Path, typeof(TextAsset)) as TextAsset;
        if (textAssetSettings != null && !String.IsNullOrEmpty(textAssetSettings.text))
        {
          finalText = textAssetSettings.text;
        }
      }

      if (!String.IsNullOrEmpty(finalText))
      {
        var questsJson = new JSONObject(finalText);
        // Accepts both a root object wrapped in a "Quests" field and a bare quests object.
        QuestsSerializer = questsJson.HasField("Quests") ? new QuestsSerializer(questsJson["Quests"]) : new QuestsSerializer(questsJson);
      }
      else
        QuestsSerializer = null;
    }
  }
}
