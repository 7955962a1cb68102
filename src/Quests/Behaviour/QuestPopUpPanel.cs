/*
 * Shows the active quests in a pop-up panel, keeps a counter badge and highlight on the quests
 * button, and opens or closes the panel through Animator triggers with FMOD sounds. Start caches
 * the item height and spacing, subscribes to QuestController.OnChanged and builds the list. Every
 * change rebuilds the list through Init, which recycles QuestItem objects through a queue. While
 * the panel is open, scroll changes pass the visible window to each item, which checks it against
 * the bounds Init gave it. Taking a reward pools the item and rebuilds the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FMODUnity;
using I2.Loc;
using Welvalin.Quests.Enums;
using Welvalin.Shared.Library;
using static Welvalin.Shared.Scripts.Game;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Quests.Behaviour
{
    /// <summary>
    /// An Animator is required on this object because PanelAnimator fetches it lazily and drives
    /// the Open and Close triggers on it.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class QuestPopUpPanel : MonoBehaviour
    {
        [SerializeField]
        [EventRef]
        private string _pandelOpen;
        [SerializeField]
        [EventRef]
        private string _panelClose;
        [SerializeField] private QuestItem _questItemPrefab;
        [SerializeField] private Button _questsButton;
        [SerializeField] private Animator _questsButtonAnimator;
        [SerializeField] private GameObject _notificationObject;
        [SerializeField] private TextMeshProUGUI _notificationText;
        [SerializeField] private TextMeshProUGUI _titleText;
        [SerializeField] private Transform _questItemsContainer;
        [SerializeField] private ScrollRect _scrollRect;

        /// <summary>
        /// Items now shown, in sorted quest order; Init fills it and OnScrollValueChanged walks it.
        /// </summary>
        private readonly List<QuestItem> _questItems = new List<QuestItem>();
        /// <summary>
        /// Pool of hidden items that Init reuses before it instantiates new prefab copies; pooled
        /// items are reparented to the panel itself.
        /// </summary>
        private readonly Queue<QuestItem> _buffer = new Queue<QuestItem>();

        public QAction OnPanelOpened = new QAction();
        public QAction OnPanelClosed = new QAction();

        /// <summary>
        /// Layout numbers are cached in Start (height, spacing) and on each click (view height), so
        /// scrolling needs no component lookups.
        /// </summary>
        private float _questItemHeight;
        private float _questItemSpacing;
        private float _scrollViewHeight;

        private Animator _panelAnimator;
        private Animator PanelAnimator => _panelAnimator ?? (_panelAnimator = GetComponent<Animator>());
        public Button Button => _questsButton;
        public List<QuestItem> QuestItems => _questItems;

        private bool _isOpened;

        public void Start()
        {
            _titleText.text = ScriptLocalization.Main.deac_target;

            _notificationObject.SetActive(false);
            _notificationText.text = string.Empty;

            _questsButtonAnimator.SetBool(IsActiveTrigger, false);

            QuestController.Instance.OnChanged += QuestManagerOnChanged;

            var itemRect = _questItemPrefab.GetComponent<RectTransform>();
            // Init's bound math assumes items are stacked by this preferred height plus the
            // group's spacing.
            _questItemHeight = itemRect.GetComponent<LayoutElement>().preferredHeight;
            _questItemSpacing = _questItemsContainer.GetComponent<VerticalLayoutGroup>().spacing;

            Init(QuestController.Instance.GetActiveQuests());
        }

        private void OnDisable()
        {
            if (QuestController.Instance != null)
            {
                QuestController.Instance.OnChanged -= QuestManagerOnChanged;
            }

            StopAllCoroutines();
        }

        private void QuestManagerOnChanged()
        {
            Init(QuestController.Instance.GetActiveQuests());
        }

        /// <summary>
        /// Parameter ids are hashed once; IsActiveTrigger is used with SetBool on the button
        /// animator, the other two with SetTrigger on the panel.
        /// </summary>
        private static readonly int IsActiveTrigger = Animator.StringToHash("IsActive");
        private static readonly int OpenTrigger = Animator.StringToHash("Open");
        private static readonly int CloseTrigger = Animator.StringToHash("Close");

        /// <summary>
        /// Toggles the panel, so one click opens it and the next closes it. Every click refreshes
        /// the badge, re-reads the view height and rebinds the scroll listener; removing the
        /// listener before adding it keeps repeated clicks from registering it twice.
        /// </summary>
        public void OpenPanelClickHandler()
        {
            _isOpened = !_isOpened;

            if (_isOpened)
            {
                // The button press sound plays only on opening.
                RuntimeManager.PlayOneShot("event:/UI/button_press");
            }

            RuntimeManager.PlayOneShot(_isOpened ? _pandelOpen : _panelClose);
            PanelAnimator.SetTrigger(!_isOpened ? CloseTrigger : OpenTrigger);

            UpdateIndicator();

            _scrollViewHeight = _scrollRect.GetComponent<RectTransform>().sizeDelta.y;
            _scrollRect.onValueChanged.RemoveListener(OnScrollValueChanged);
            _scrollRect.onValueChanged.AddListener(OnScrollValueChanged);
        }

        /// <summary>
        /// Passes the window from offset to offset plus view height, where offset is the
        /// container's local y. Example: offset 220 and a view 400 high give 220 to 620, which
        /// covers an item bounded 220 to 320.
        /// </summary>
        private void OnScrollValueChanged(Vector2 coords)
        {
            var currentOffset = _questItemsContainer.transform.localPosition.y;

            for (var i = 0; i < _questItems.Count; i++)
            {
                _questItems[i].ToggleVisibility(currentOffset, currentOffset + _scrollViewHeight);
            }
        }

        /// <summary>
        /// Acts only while open, so Escape presses while closed do nothing. It removes every scroll
        /// listener, and OpenPanelClickHandler adds them back on the next open.
        /// </summary>
        public void PanelCloseHandler()
        {
            if (!_isOpened)
            {
                return;
            }


            _scrollRect.onValueChanged.RemoveAllListeners();
            RuntimeManager.PlayOneShot(_panelClose);
            _isOpened = false;

            PanelAnimator.SetTrigger(CloseTrigger);

            UpdateIndicator();
        }

        /// <summary>
        /// Moves each listed quest that is not Finished to Watched and raises OnPanelOpened. It
        /// saves player data once if at least one quest was Started.
        /// </summary>
        public void PanelOpened()
        {
            var amount = 0;
            var needRefreshSaves = false;

            foreach (var item in _questItems)
            {
                var quest = item.Quest;

                if (quest.QuestState == QuestState.Started)
                {
                    needRefreshSaves = true;
                    item.OpenQuests();
                }

                // After this assignment no quest is Started, so amount counts only Finished
                // quests; for example, Started, Finished, Finished gives a badge of 2.
                quest.QuestState = quest.QuestState == QuestState.Finished
                    ? QuestState.Finished
                    : QuestState.Watched;

                if (quest.QuestState == QuestState.Started || quest.QuestState == QuestState.Finished)
                {
                    amount++;
                }
            }

            _notificationObject.SetActive(amount > 0);
            _notificationText.text = amount <= 0 ? string.Empty : amount.ToString();

            _questsButtonAnimator.SetBool(IsActiveTrigger, amount > 0);

            if (needRefreshSaves)
                SaveManager.PlayerSaveController.Save();

            OnPanelOpened.Invoke();
        }

        public void PanelClosed()
        {
            OnPanelClosed.Invoke();
        }

        /// <summary>
        /// Sorts the quests in place and pools every current item. It then places one item per
        /// quest, taken from the pool or a new prefab copy, and subscribes to it. This badge counts
        /// Started and Finished quests, while UpdateIndicator counts only Finished ones.
        /// </summary>
        private void Init(List<Quest> quests)
        {
            // LongTimeQuest sorts first, then MiddleTime, then the other types. Within a type,
            // SmallTime quests go by current level id and the rest by SortId. Example: SmallTime,
            // LongTimeQuest, MiddleTime becomes LongTimeQuest, MiddleTime, SmallTime.
            quests.Sort((q1, q2) =>
            {
                if (q1.Type == q2.Type)
                {
                    if (q1.Type == QuestType.SmallTime)
                    {
                        // The cast requires every SmallTime-typed quest to be a SmallTimeQuest
                        // instance, or it throws InvalidCastException.
                        var sq1 = (SmallTimeQuests.SmallTimeQuest) q1;
                        var sq2 = (SmallTimeQuests.SmallTimeQuest) q2;
                        return sq1.GetCurrentLevelId().CompareTo(sq2.GetCurrentLevelId());
                    }

                    return q1.SortId.CompareTo(q2.SortId);
                }

                if (q1.Type == QuestType.LongTimeQuest)
                {
                    return -1;
                }

                if (q2.Type == QuestType.LongTimeQuest)
                {
                    return 1;
                }

                if (q1.Type == QuestType.MiddleTime)
                {
                    return -1;
                }

                if (q2.Type == QuestType.MiddleTime)
                {
                    return 1;
                }

                return 0;
            });

            // Unsubscribing before pooling keeps a reused item from firing each handler twice once
            // it is subscribed again below.
            foreach (var item in _questItems)
            {
                item.OnGoToQuest -= OnGoToQuest;
                item.OnTakeQuest -= OnTakeItem;
                item.gameObject.SetActive(false);
                item.transform.SetParent(transform);

                _buffer.Enqueue(item);
            }
            _questItems.Clear();

            var activeQuestsAmount = 0;
            var index = 1;
            var scale = Vector3.one;
            var position = Vector3.zero;

            foreach (var quest in quests)
            {
                var item = !_buffer.Any()
                    ? Instantiate(_questItemPrefab)
                    : _buffer.Dequeue();

                item.gameObject.SetActive(true);

                // Rows stack from the top at height plus spacing each. Example: height 100,
                // spacing 10 and index 3 give top 220 and bottom 320.
                var topBoundary = (index - 1) * (_questItemHeight + _questItemSpacing);
                var bottomBoundary = topBoundary + _questItemHeight;
                item.SetBounds(topBoundary, bottomBoundary);

                var itemTransform = item.transform;

                itemTransform.SetParent(_questItemsContainer);
                itemTransform.localScale = scale;
                itemTransform.localEulerAngles = position;
                itemTransform.localPosition = position;
                itemTransform.gameObject.name = string.Format($"{index}");

                item.Init(quest, true);
                item.OnGoToQuest += OnGoToQuest;
                item.OnTakeQuest += OnTakeItem;
                _questItems.Add(item);

                if (quest.QuestState == QuestState.Started || quest.QuestState == QuestState.Finished)
                {
                    activeQuestsAmount++;
                }

                index++;
            }

            _notificationObject.SetActive(activeQuestsAmount > 0);
            _notificationText.text = activeQuestsAmount <= 0 ? string.Empty : activeQuestsAmount.ToString();

            _questsButtonAnimator.SetBool(IsActiveTrigger, activeQuestsAmount > 0);
        }

        private void OnGoToQuest(Quest quest)
        {
            if (quest == null)
            {
                return;
            }
            
            QuestController.Instance.GoToSelectedQuest(quest);
        }

        /// <summary>
        /// Re-reads the active quests and sets the badge and highlight to the count of Finished
        /// quests, hiding the badge at zero.
        /// </summary>
        private void UpdateIndicator()
        {
            var quests = QuestController.Instance.GetActiveQuests();
            var activeQuestsAmount = quests.Count(q => q.QuestState == QuestState.Finished);

            _notificationObject.SetActive(activeQuestsAmount > 0);
            _notificationText.text = activeQuestsAmount <= 0 ? string.Empty : activeQuestsAmount.ToString();

            _questsButtonAnimator.SetBool(IsActiveTrigger, activeQuestsAmount > 0);
        }

        /// <summary>
        /// Pools the item, claims the reward through the controller, then rebuilds from the
        /// refreshed active list.
        /// </summary>
        private void OnTakeItem(Quest quest, QuestItem item)
        {
            UpdateIndicator();

            _questItems.Remove(item);
            item.OnGoToQuest -= OnGoToQuest;
            item.OnTakeQuest -= OnTakeItem;
            item.gameObject.SetActive(false);
            _buffer.Enqueue(item);
            QuestController.Instance.TakeQuestReward(quest);
            
            Init(QuestController.Instance.GetActiveQuests());
        }

        /// <summary>
        /// Escape always goes to PanelCloseHandler, which ignores it while the panel is closed.
        /// </summary>
        protected virtual void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                PanelCloseHandler();
            }
        }
    }
}
