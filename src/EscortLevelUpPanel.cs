/*
 * Animates a highlight sweeping over five colour slots, stops it on the new colour, then shows
 * text naming the old and new colours. OnOpen reads both colour indexes and starts RandomChoose.
 * RandomChoose runs whole laps with growing delays and then hands over to RandomClose. RandomClose
 * steps from slot 0 until it reaches the new colour and calls ShowDesc.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class EscortLevelUpPanel : PanelLogic
{
    public GameObject selected;
    public Text desc;
    public Button confirmBtn;
    /// <summary>
    /// Filled in OnInit with Lv0 to Lv4, so valid colour indexes are 0 to 4.
    /// </summary>
    public GameObject[] colors;
    private int mOldColor;
    private int mNewColor;
    /// <summary>
    /// Current highlighted slot. It is shared by both coroutines and keeps its value between opens.
    /// </summary>
    private int random;
    public EscortLevelUpPanel() : base("EscortLevelUpPanel") 
    {
        
    }

    /// <summary>
    /// Panel初始化接口
    /// </summary>
    protected override void OnInit()
    {
        desc = gameObject.FindChild<Text>("Desc");
        desc.text = string.Empty;
        confirmBtn = gameObject.FindChild<Button>("Confirm");
        confirmBtn.gameObject.SetActive(false);
        BindButton(confirmBtn, () =>
        {
            HideSelf();
        });
        selected = gameObject.FindChild("Selected");
        colors=new GameObject[5];
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = gameObject.FindChild("Lv" + i);
        }
    }

	protected override void OnOpen(object[] showParams)
    {
        mOldColor = (int)showParams[0];
        mNewColor = (int)showParams[1];
        StartCoroutine("RandomChoose");
    }
    IEnumerator RandomChoose()
    {
        int lineCount = 0;
        // The integer Range excludes its upper bound, so endCount is 6 or 7. lapSlowdown is then
        // 0.15/2 = 0.075 or 0.15/3 = 0.05.
        int endCount = Random.Range(6, 8);
        float lapSlowdown = 0.15f/(endCount - 4);
        while (true)
        {
            selected.transform.position = colors[random].transform.position;
            if (lineCount <= 4)
            {

                yield return new WaitForSeconds(0.05f);
            }
            else
            {
                // From lap 5 on, each step waits longer. For example, with endCount 6 and
                // lineCount 5, a step waits 0.05 + 0.075 × 5 = 0.425 s.
                yield return new WaitForSeconds(0.05f+lapSlowdown*lineCount);
            }
            random++;
            // A lap ends after slot 4. When the lap counter equals endCount, this coroutine stops
            // and the closing pass starts.
            if (random >= 5)
            {
                random = 0;
                lineCount++;
                if (lineCount == endCount)
                {
                    StopCoroutine("RandomChoose");
                    StartCoroutine("RandomClose");
                }
            }
        }
    }
    IEnumerator RandomClose()
    {
        random = 0;
        while (true)
        {
            selected.transform.position = colors[random].transform.position;
            // The pass stops only when random equals mNewColor, moving one slot every 0.2 s. For
            // example, new colour 3 is reached after about 0.6 s.
            if (random == mNewColor)
            {
                ShowDesc();
                StopCoroutine("RandomClose");
            }
            yield return new WaitForSeconds(0.2f);
            random++;
        }
    }

    public void ShowDesc()
    {
        desc.text = string.Format(TextManager.GetString("EscortLevelUpPanel_Desc"), GetColorName(mOldColor), GetColorName(mNewColor));
        // The close button is bound only once the result text is shown.
        BindButton("CloseBtn", () =>
        {
            HideSelf();
        });
    }

    string GetColorName(int color)
    {
        // Colour names come from the text keys "Color_" followed by the index, for example
        // "Color_2".
        return TextManager.GetString("Color_" + color);
    }

    
}
