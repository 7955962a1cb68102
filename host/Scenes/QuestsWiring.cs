using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Welvalin.Dialogs;
using Welvalin.Map.CookingSlots.UI;
using Welvalin.Quests.Behaviour;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Tutorial;
using Welvalin.Tutorial.Interactable;
using Welvalin.UI;
using static Welvalin.Host.Wiring;
using Object = UnityEngine.Object;

namespace Welvalin.Host.Scenes
{
    // What the editor wired for quests, dialogs and tutorial: the quest panel and its item prefab, the dialog bubbles
    // with their characters' clip events, the tutorial's finger prefab.
    public static class QuestsWiring
    {
        public const string QuestPanelController = "QuestPanel";
        public const string CharacterController = "DialogCharacter";
        public const int FingerTapAnimationId = 1;

        public static void RegisterClipEvents()
        {
            Engine.RegisterClipEvent(QuestPanelController, "Open", "PanelOpened", ClipLength);
            Engine.RegisterClipEvent(QuestPanelController, "Close", "PanelClosed", ClipLength);
            Engine.RegisterClipEvent(CharacterController, "Open", "OnStart", 0f);
            Engine.RegisterClipEvent(CharacterController, "Open", "OnOpen", ClipLength);
            Engine.RegisterClipEvent(CharacterController, "Shake", "OnShake", ClipLength);
            Engine.RegisterClipEvent(CharacterController, "Close", "OnClose", ClipLength);
        }

        // The panel's button opens it; each item's "go" and "take" buttons and its video button ("ad").
        public static QuestPopUpPanel QuestPanel(Transform canvas) => Add<QuestPopUpPanel>(Node("QuestPopUpPanel", canvas), q =>
        {
            Clips(q.gameObject, QuestPanelController);
            Set(q, "_questsButton", Button("questsButton", q.transform, q.OpenPanelClickHandler));
            Set(q, "_questItemPrefab", Engine.Prefab(() => Add<QuestItem>(new GameObject("QuestItem", typeof(RectTransform), typeof(LayoutElement)), i =>
            {
                Set(i, "_toQuestButton", Button("go", i.transform, i.GoToTaskButtonClick).gameObject);
                Set(i, "_completeQuestsButtons", Button("take", i.transform, i.OnTakeButtonClick).gameObject);
                Set(i, "_advButton", Make<AdvButtonSimple>("ad", i.transform));
            })));
            Set(q, "_questItemsContainer", Node("questItemsContainer", q.transform).AddComponent<VerticalLayoutGroup>().transform);
        });

        // The bubble the DialogsController copies: the ball and the king, each with its text and animator.
        public static DialogBehaviour Dialog() => Engine.Prefab(() => Add<DialogBehaviour>(new GameObject("Dialog", typeof(RectTransform)), d =>
        {
            Set(d, "_ballCharacter", Character("ball", d.transform));
            Set(d, "_kingCharacter", Character("king", d.transform));
        }));

        private static Character Character(string name, Transform parent) => Make<Character>(name, parent, c =>
        {
            var animator = Clips(c.gameObject, CharacterController);
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            Set(c, "_animator", animator);
            Set(c, "_text", Text("text", c.transform));
        });

        // The finger that points at the bombing spell's button (the step completes when the button is pressed).
        public static void Tutorial(TutorialController tutorial) => Set(tutorial, "_interpretableObjectBases", new InteractableObjectBase[]
        {
            Engine.Prefab(() => Add<FingerTapOnBombingSpellButton>(new GameObject("FingerTap", typeof(RectTransform)), f => Set(f, "_id", FingerTapAnimationId)))
        });

        // The active quests with their state and progress, and the dialog on screen.
        public static string Status()
        {
            var text = new StringBuilder();
            foreach (var quest in QuestController.Instance?.QuestManager?.ActiveQuests ?? Enumerable.Empty<Quests.Quest>())
            {
                quest.GetQuestProgressState(out var value, out var max);
                text.AppendLine($"quest {quest.SortId} {quest.Name} ({quest.Type}): {quest.QuestState}" + (max > 0 ? $", {value}/{max}" : ""));
            }
            var panel = Object.FindObjectOfType<QuestPopUpPanel>();
            if (panel != null)
            {
                text.AppendLine("quest panel: " + (Get<bool>(panel, "_isOpened") ? "open" : "closed"));
            }
            var arrow = QuestArrow.Instance;
            if (arrow != null && Get<GameObject>(arrow, "_arrow").activeSelf)
            {
                text.AppendLine($"quest arrow at {arrow.transform.position.x} {arrow.transform.position.z}");
            }
            foreach (var dialog in Object.FindObjectsOfType<DialogBehaviour>())
            {
                var texts = dialog.GetComponentsInChildren<Character>().Where(c => c.IsOpen).Select(c => c.name + ": " + c.GetComponentInChildren<TMP_Text>().text);
                text.AppendLine($"dialog {Get<Dialog>(dialog, "_dialog").Id}: " + string.Join(" | ", texts));
            }
            return text.ToString();
        }
    }
}
