/*
 * A full-screen popup that lists tutorial lessons. Opening it refreshes each lesson's completion
 * mark, turns off every selection toggle and disables the begin button until a lesson is picked.
 * Clicking begin hands the picked lesson to MainMenuController, and closing invokes
 * OnCloseTutorialPanel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TutorialsPanel : BaseFullScreenPopup
{
    [SerializeField] private RectTransform tutorialsContainer;
    [SerializeField] private Button beginButton;
    [SerializeField] private ToggleGroup tutorialToggleGroup;
    
    private Tutorials.TutorialLesson selectingLesson;
    public UnityAction OnCloseTutorialPanel;
    
    public override void OpenPopup() {        
        base.OpenPopup();
        mainUiTransition.PlayTransitionIn();
        
        InitTutorialsPanel();

        tutorialToggleGroup.SetAllTogglesOff();
        beginButton.interactable = false;
    }

    public override void ClosePopup() {
        base.ClosePopup();
        mainUiTransition.PlayTransitionOut();
        
        OnCloseTutorialPanel?.Invoke();
    }

    public void OnSelectTutorial(TutorialLessonPanel toggle)
    {
        // The begin button follows the toggle's state, but the lesson is stored even when the
        // toggle turned off.
        beginButton.interactable = toggle.SelectToggle.isOn;
        selectingLesson = toggle.Lesson;
    }

    public void OnBeginTutorialClick()
    {
        MainMenuController ctrl = SceneController.Inst.GetGameController<MainMenuController>();
        if (ctrl == null)
        {
            Debug.LogError("MainMenuController not found");
            return;
        }
        
        ctrl.BeginTutorial(selectingLesson);
    }

    private void InitTutorialsPanel()
    {
        // Lesson panels are searched on each open, so added or removed children are picked up;
        // inactive ones are skipped by GetComponentsInChildren.
        TutorialLessonPanel[] lessonPanels = tutorialsContainer.GetComponentsInChildren<TutorialLessonPanel>();
        foreach (var p in lessonPanels)
        {
            p.Init();
        }
    }
}
