/*
 * Full-screen popup listing every storyline act. Opening it rebuilds one StoryLineGroup per act
 * from StoryLineManager.Inst before playing the transition in, and each close button closes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryLinePanel : BaseFullScreenPopup
{
    [SerializeField] private StoryLineGroup groupPrefab;
    [SerializeField] private Transform content;
    [SerializeField] private  Button[] closeButtons;
    private void Start()
    {
        foreach (var closeButton in closeButtons)
        {
            closeButton.onClick.AddListener(delegate { ClosePopup(); });
        }
       
    }

    public override void OpenPopup()
    {
        PopulateStoryline();
        
        mainUiTransition.PlayTransitionIn(null, false);
        
        base.OpenPopup();
    }

    private void PopulateStoryline()
    {
        // Groups from an earlier opening are destroyed so acts are not listed twice.
        ClearContentChild();
        for (int i = 0; i < StoryLineManager.Inst.GetStoryline().Count; i++)
        {
            StoryLineGroup group = Instantiate(groupPrefab, content);
            // The flags tell the group which connector headers to hide. With 4 acts, i = 0 is the
            // first and i = 3 the last; with one act, both are true.
            group.SetupGroup(StoryLineManager.Inst.GetStoryline()[i], i == 0, i == StoryLineManager.Inst.GetStoryline().Count - 1);
        }
    }

    private void ClearContentChild()
    {
        for (int i = 0; i < content.childCount; i++)
        {
            if (content.GetChild(i) != null)
            {
                Destroy(content.GetChild(i).gameObject);
            }
        }
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        
        mainUiTransition.PlayTransitionOut(null, false);
    }
}
