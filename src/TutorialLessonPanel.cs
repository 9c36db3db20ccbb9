/*
 * Shows one tutorial lesson entry. Init ticks the completion toggle when the player's tutorial
 * record marks the lesson's name as completed, and clears it when no lesson is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialLessonPanel : MonoBehaviour
{
    [SerializeField] private Tutorials.TutorialLesson lesson;
    [SerializeField] private Toggle selectToggle;
    [SerializeField] private Toggle completeToggle;

    public Tutorials.TutorialLesson Lesson => lesson;
    public Toggle SelectToggle => selectToggle;

    public void Init()
    {
        if(lesson != null)
        {
            completeToggle.isOn = PlayerManager.Inst.Tutorials.IsTutorialCompleted(lesson.name);
        }
        else
        {
            completeToggle.isOn = false;
        }
    }
}
