/*
 * Plays the full-screen black bar animation for a skill. Show picks one of two sets of
 * job-specific images, triggers the animator and hides the main HUD panel. The panel hides itself
 * when the animation's end frame event fires or the scene changes, and OnClose brings the main
 * panel back.
 */
using System.Collections.Generic;
using UnityEngine;

[Logic]
public class SkillBlackEffect : PanelLogic
{
    private GameObject img;
    private GameObject img2;
    private Dictionary<int, GameObject[]> skillImage;
    private Dictionary<int, GameObject[]> skillImage2;
    private Animator skillTipAnim;
    
    /// <summary>
    /// True until the first Show. After that, OnEnable hides the panel each time it runs, since
    /// nothing sets this back to true.
    /// </summary>
    private bool needShow = true;

    public SkillBlackEffect(string name):base(name){ }

    protected override void OnInit()
    {
        // Any scene change hides the panel, even in the middle of the animation.
        GameSceneManager.mSceneChanged.AppendCalls((args) =>
        {
            HideSelf();
        });

        img = gameObject.FindChild("Image");
        img2 = gameObject.FindChild("Image2");
        // The top and bottom bars are placed 367 units above and below the centre.
        img.transform.localPosition = new Vector3(0,367,0); 
        img2.transform.localPosition = new Vector3(0,-367,0);
        skillTipAnim = GetComponent<Animator>();
        skillImage = new Dictionary<int, GameObject[]>();
        skillImage2 = new Dictionary<int, GameObject[]>();
        // Keys 1 to 3 are matched against the role's job in Show. Each key holds four children,
        // and any of them may be null.
        skillImage.Add(1, new GameObject[4] { gameObject.FindChild("1_1"), gameObject.FindChild("1_2"), gameObject.FindChild("1_3"), gameObject.FindChild("1_4") });
        skillImage.Add(2, new GameObject[4] { gameObject.FindChild("2_1"), gameObject.FindChild("2_2"), gameObject.FindChild("2_3"), gameObject.FindChild("2_4") });
        skillImage.Add(3, new GameObject[4] { gameObject.FindChild("3_1"), gameObject.FindChild("3_2"), gameObject.FindChild("3_3"), gameObject.FindChild("3_4") });
        skillImage2.Add(1, new GameObject[4] { gameObject.FindChild("1_1_1"), gameObject.FindChild("1_2_1"), gameObject.FindChild("1_3_1"), gameObject.FindChild("1_4_1") });
        skillImage2.Add(2, new GameObject[4] { gameObject.FindChild("2_1_1"), gameObject.FindChild("2_2_1"), gameObject.FindChild("2_3_1"), gameObject.FindChild("2_4_1") });
        skillImage2.Add(3, new GameObject[4] { gameObject.FindChild("3_1_1"), gameObject.FindChild("3_2_1"), gameObject.FindChild("3_3_1"), gameObject.FindChild("3_4_1") });
        UIFrameEvent frameEvent = GetComponent<UIFrameEvent>();
        if (frameEvent!=null)
        {
            // The animation's end event hides the panel.
            frameEvent.UIAniOverAntion = OnEndAniOver;
        }
    }

    void OnEnable()
    {
        if (!needShow)
        {
            HideSelf();
        }
    }

    public void OnEndAniOver()
    {
        HideSelf();
    }

    public void Show(int flag)
    {
        needShow = false;
        // Flag 1 shows the second set for the player's job and hides all of the first set; any
        // other flag does the reverse. For job 2 and flag 1, only "2_1_1" to "2_4_1" are visible.
        if (flag == 1)
        {
            foreach (var dic in skillImage)
            {
                for (int i = 0; i < dic.Value.Length; i++)
                {
                    if (dic.Value[i] != null)
                    {
                        dic.Value[i].SetActive(false); 
                    }
                }
            }
            foreach (var dic in skillImage2)
            {
                for (int i = 0; i < dic.Value.Length; i++)
                {
                    if (dic.Value[i] != null)
                    {
                        dic.Value[i].SetActive(dic.Key == ObjectManager.mRole.job); 
                    }
                }
            }
        }
        else
        {
            foreach (var dic in skillImage2)
            {
                for (int i = 0; i < dic.Value.Length; i++)
                {
                    if (dic.Value[i] != null)
                    {
                        dic.Value[i].SetActive(false);
                    }
                }
            }
            foreach (var dic in skillImage)
            {
                for (int i = 0; i < dic.Value.Length; i++)
                {
                    if (dic.Value[i] != null)
                    {
                        dic.Value[i].SetActive(dic.Key == ObjectManager.mRole.job);
                    }
                }
            }


        }
        // The trigger name must match the animator's parameter. Without an Animator the images
        // still switch but no trigger is set.
        if(skillTipAnim!=null)
        {
            skillTipAnim.SetTrigger("SkillAnim");
        }
        PlayerMainPanel playerMainPanel = ObjectManager.mRole.mPlayerMainPanel;
        if (playerMainPanel != null)
        {
            // The main panel stays hidden until OnClose runs.
            playerMainPanel.SetMainPanelVisibleState(false);
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        PlayerMainPanel playerMainPanel = ObjectManager.mRole.mPlayerMainPanel;
        if (playerMainPanel != null)
        {
            playerMainPanel.SetMainPanelVisibleState(true);
        }
    }
}
