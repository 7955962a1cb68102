/*
 * UI row for one quest. Init binds a Quest and switches panels between the in-progress and
 * finished layouts, filling in the icon, description, rewards and progress bar. A scroll owner
 * stores the row's bounds with SetBounds, then calls ToggleVisibility with the visible range to
 * show or hide the content. Taking the reward spawns flying coins or resources for each coin and
 * resource reward, then raises OnTakeQuest for the owner to act on. A rewarded-video button on
 * finished quests takes the reward with a modifier of 2. While enabled, the row listens for quest
 * progress changes and for watched rewarded videos.
 */
using System;
using FMODUnity;
using Welvalin.App.Advertising;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.FlyingResources;
using Welvalin.Map.CookingSlots.UI;
using Welvalin.Quests.Enums;
using Welvalin.Quests.Rewards;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Quests.Behaviour
{
  public class QuestItem : MonoBehaviour
  {
    [SerializeField] private Transform _container;
    [SerializeField] private TextMeshProUGUI _takeButtonText;
    [SerializeField] private TextMeshProUGUI _rewardText;
    [SerializeField] private GameObject _toQuestButton;
    [SerializeField] private Image _questIcon;
    [SerializeField] private Slider _progressBar;
    [SerializeField] private TextMeshProUGUI _progressBarText;
    [SerializeField] private Image _completeProgressBarImage;
    [SerializeField] private TextMeshProUGUI _questsDescriptionText;
    [SerializeField] private GameObject _questsDescription;
    [SerializeField] private GameObject _activeQuestRewardPanel;
    [SerializeField] private GameObject _completeQuestsButtons;
    [SerializeField] private GameObject _completeQuestsRewardsPanel;
    [SerializeField] private GameObject _completeOutline;
    [SerializeField] private GameObject _dailyQuestRewardPanel;
    [SerializeField] private QuestReward[] _questRewards;
    [SerializeField] private QuestReward _completeQuestReward;
    [SerializeField] private Animator _newQuestAnimator;
    [SerializeField] private AdvButtonSimple _advButton;
    public QAction<Quest> OnGoToQuest = new QAction<Quest>();
    public QAction<Quest, QuestItem> OnTakeQuest = new QAction<Quest, QuestItem>();
    /// <summary>
    /// Hashed once so the trigger is not looked up by string each time OpenQuests runs.
    /// </summary>
    private static readonly int BlinkTrigger = Animator.StringToHash("Blink");

    /// <summary>
    /// Multiplier used when the reward is taken through the rewarded video.
    /// </summary>
    private const int AdvRewardModifier = 2;
    /// <summary>
    /// Blocks a second take through the button until Init resets it.
    /// </summary>
    private bool _onTakeButtonClicked = false;
    private RectTransform _transform;
    private float _topBound;
    private float _bottomBound;
    private bool _isInited;

    /// <summary>
    /// Fetched lazily and cached on first use.
    /// </summary>
    private RectTransform Transform => _transform ??= this.GetComponent<RectTransform>();

    public Quest Quest { get; private set; }

    public void SetBounds(float top, float bottom)
    {
      _topBound = top;
      _bottomBound = bottom;
    }

    public void ToggleVisibility(float from, float to)
    {
      if (IsVisible(from, to))
      {
        Show();
      }
      else
      {
        Hide();
      }
    }

    /// <summary>
    /// Repeated calls are ignored unless forceReinit is true, so a rebound quest needs forceReinit
    /// to refresh the row.
    /// </summary>
    public void Init(Quest quest, bool forceReinit = false)
    {
      if (_isInited && forceReinit == false)
        return;

      _isInited = true;

      Quest = quest;

      // The condition reduces to QuestState != Finished, so the go-to button shows only for
      // unfinished quests.
      _toQuestButton.SetActive(true ? quest.QuestState != QuestState.Finished : false);
      _completeOutline.SetActive(this.Quest.QuestState == QuestState.Finished);
      _questsDescription.SetActive(this.Quest.QuestState != QuestState.Finished);
      _activeQuestRewardPanel.gameObject.SetActive(this.Quest.QuestState != QuestState.Finished);
      _dailyQuestRewardPanel.gameObject.SetActive(false);
      _completeQuestsButtons.gameObject.SetActive(this.Quest.QuestState == QuestState.Finished);
      _completeQuestsRewardsPanel.gameObject.SetActive(this.Quest.QuestState == QuestState.Finished);

      _questIcon.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(quest);
      _completeProgressBarImage.gameObject.SetActive(this.Quest.QuestState == QuestState.Finished);

      _questsDescriptionText.text = quest.GetDescriptionText();

      _newQuestAnimator.gameObject.SetActive(quest.QuestState == QuestState.Started);

      foreach (var questReward in _questRewards)
      {
        questReward.SetRewards(quest.Rewards);
      }

      UpdateProgressBar(this.Quest);

      _onTakeButtonClicked = false;

      // Keeps the progress bar in step with the quest. OnDisable removes this handler.
      this.Quest.OnProgressChanged += QuestOnOnProgressChanged;
    

    InitAdvButton(this.Quest.QuestState == QuestState.Finished);
    }

    private void Hide()
    {
      _container.gameObject.SetActive(false);
    }

    private void Show()
    {
      _container.gameObject.SetActive(true);
    }

    /// <summary>
    /// Example: with bounds top 100 and bottom 300, a range from 50 to 400 gives 300 &gt;= 50 and
    /// 100 &lt;= 400, so the row is shown.
    /// </summary>
    private bool IsVisible(float from, float to)
    {
      return (_bottomBound >= from && _topBound <= to);
    }

    /// <summary>
    /// The button shows only for a finished quest whose placement is enabled and whose video limit
    /// is not exceeded. A successful video takes the boosted reward, and a failed one switches the
    /// button to its not-available state.
    /// </summary>
    private void InitAdvButton(bool questIsFinished)
    {
      _advButton.gameObject.SetActive(questIsFinished);

      if (questIsFinished == false)
        return;

      var isPlacementAvailable =
        Game.AdvertisingManager.IsPlacementEnabledOnEpisode(EpisodeAdvPlacement.QuestDoubleReward) &&
        Game.AdvertisingManager.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.QuestDoubleReward) == false;

      if (isPlacementAvailable == false)
      {
        _advButton.gameObject.SetActive(false);
        return;
      }


      _advButton.Init(() =>
        {
          var callbacks = new AdvCallbacks
          {
            OnSuccessShowed = () => TakeBoostedReward(),
            OnFailed = () => _advButton.InitNotAvailable(),
          };

          Game.AdvertisingManager.ShowVideoOnEpisode(callbacks, EpisodeAdvPlacement.QuestDoubleReward);
        },
        I2.Loc.ScriptLocalization.Main.modal_end_level_double_bonus);
    }

    private void QuestOnOnProgressChanged()
    {
      UpdateProgressBar(this.Quest);
    }

    public void OpenQuests()
    {
      this.Quest.QuestState = QuestState.Opening;
      _newQuestAnimator.SetTrigger(BlinkTrigger);
    }

    public void GoToTaskButtonClick()
    {
      RuntimeManager.PlayOneShot("event:/UI/button_press");

      OnGoToQuest.Invoke(this.Quest);
    }

    private void TakeBoostedReward()
    {
      TakeReward(AdvRewardModifier);
    }

    /// <summary>
    /// Only Coins and Resource rewards are handled here; other categories are skipped entirely.
    /// </summary>
    private void TakeReward(int rewardModifier = 1)
    {
      for (int i = 0; i < this.Quest.Rewards.Count; i++)
      {
        ResourceType resource;
        int value;

        switch (this.Quest.Rewards[i].Category)
        {
          case RewardCategory.Coins:
            resource = ResourceType.Coin;
            value = this.Quest.Rewards[i].GetValue();
            break;
          case RewardCategory.Resource:
            resource = ((ResourceQuestReward) this.Quest.Rewards[i]).Type;
            value = this.Quest.Rewards[i].GetValue();
            break;
          default:
            continue;
        }

        // Calls the reward's TakeReward rewardModifier - 1 times. With the default 1 the loop does
        // not run; with 2 it runs once.
        for (int extra = 1; extra < rewardModifier; extra++)
          this.Quest.Rewards[i].TakeReward();
        // Example: a 50-coin reward under modifier 2 spawns 100 flying coins.
        value *= rewardModifier;
        
        // The first reward flies from the first slot and every later reward from the second slot.
        var rectTransform = i == 0
          ? _completeQuestReward.FistRewardRectTransform
          : _completeQuestReward.SecondRewardRectTransform;
        MonoSingleton<FlyingResourcesManager>.Instance.Spawn(value, resource, rectTransform);
      }

      // Raised once after all rewards, on both the normal and the boosted path.
      OnTakeQuest.Invoke(this.Quest, this);
    }

    public void OnTakeButtonClick()
    {
      if (_onTakeButtonClicked)
        return;

      _onTakeButtonClicked = true;

      RuntimeManager.PlayOneShot("event:/UI/button_press");
      
      TakeReward();
    }



    private void Start()
    {
      _takeButtonText.text = I2.Loc.ScriptLocalization.Main.button_take;
      _rewardText.text = I2.Loc.ScriptLocalization.Main.desc_reward;
    }

    private void Update()
    {
      // Forces z to 0 and the rotation to zero on every frame.
      Transform.localPosition = new Vector3(Transform.localPosition.x, Transform.localPosition.y, 0f);
      Transform.localEulerAngles = Vector3.zero;
    }

    private void OnDisable()
    {
      if (this.Quest != null)
      {
        this.Quest.OnProgressChanged -= QuestOnOnProgressChanged;
      }

      if (MonoSingleton<MessagingSystem>.Instance != null)
      {
        MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.RewardedAdvWatched, OnAdvWatched);
      }
    }

    private void OnEnable()
    {
      // Paired with the removal in OnDisable.
      MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.RewardedAdvWatched, OnAdvWatched);
    }

    /// <summary>
    /// Rebuilds the ad button after any rewarded video, because the watch may have reached the
    /// limit.
    /// </summary>
    private bool OnAdvWatched(IMessage message)
    {
      InitAdvButton(this.Quest.QuestState == QuestState.Finished);

      return false;
    }
    #region Progress Bar

    /// <summary>
    /// A negative value or requirement hides the bar.
    /// </summary>
    private void UpdateProgressBar(Quest quest)
    {
      var progress = quest.GetQuestProgressState(out var value, out var requireValue);

      if (value < 0 || requireValue < 0)
      {
        _progressBar.gameObject.SetActive(false);
        return;
      }

      _progressBar.gameObject.SetActive(true);
      _progressBar.maxValue = requireValue;

      // When the returned flag is true the slider is filled, but the text still shows the raw
      // value. For example, value 7, requirement 5 and flag true give a full bar with text "7/5".
      _progressBar.value = progress ? requireValue : value;
      _progressBarText.text = string.Format("{0}/{1}", value, requireValue);
    }

    #endregion
  }
}
