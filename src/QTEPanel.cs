/*
 * Runs a button-press quick-time event while a cutscene sequence is paused. A 0.1-second timer
 * raises a hidden target value at a speed that depends on elapsed time, and each button press
 * lowers it. A second repeating timer eases the slider toward that target with slight jitter. When
 * the slider passes 0.95, the sequence resumes, the camera shake component is destroyed and the
 * panel hides; OnClose removes both timers.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class QTEPanel : PanelLogic
{
    private Slider QTESlider;

    private bool start;

    private float target;

    private float timerCount;

    private float reduceSpeed;

    private Button btn;

    private CameraShake shake;

    public QTEPanel() : base("QTEPanel")
	{
	}

    protected override void OnInit()
    {
        start = false;
        // The slider settles around 0.5 until the first press starts the clock.
        target = 0.5f;
        QTESlider = this.gameObject.FindChild<Slider>("QTESlider");
        // The easing timer has interval 0, while QTETimerReduce runs every 0.1 s, matching the 0.1
        // added to timerCount.
        TimerManager.AddTimerRepeat("QTETimer", 0f, new TimerManager.TimerManagerHandler(QTETimer));
        TimerManager.AddTimerRepeat("QTETimerReduce", 0.1f, new TimerManager.TimerManagerHandler(QTETimerReduce), new object[0]);
        reduceSpeed = 0.01f;
        btn = this.gameObject.FindChild<Button>("Button");
        this.BindButton(btn, delegate() {
            start = true;

            // Presses pull the target down only during the first 6 seconds; after that they just
            // replay the animation.
            if (timerCount < 6)
            {
                target -= 0.05f;
                if (target < 0)
                {
                    target = 0;
                }
            }

            var player = GameObject.Find("Player_CG");
            var anim = player.GetComponentInChildren<Animator>();
            anim.Play("Yinji2_CG");
        });
    }

    private void QTETimerReduce(object[] args)
    {
        if (shake != null)
        {
            shake.DoShake();
        }

        if(start == false)
        {
            return;
        }

        // Per-tick speed by elapsed time is 0.02 up to 2 s, 0.05 up to 4 s, and 0.02 up to 6 s,
        // then 0.05, 0.06, 0.07 and 0.08 in half-second steps; from 8 s on, 0.08 stays. At 3 s the
        // target rises 0.05 per tick, and one press per tick cancels that.
        timerCount += 0.1f;
        if(timerCount < 2)
        {
            reduceSpeed = 0.02f;
        }
        else if (timerCount < 4)
        {
            reduceSpeed = 0.05f;
        }
        else if (timerCount < 6)
        {
            reduceSpeed = 0.02f;
        }
        else if (timerCount < 6.5)
        {
            reduceSpeed = 0.05f;
        }
        else if (timerCount < 7)
        {
            reduceSpeed = 0.06f;
        }
        else if (timerCount < 7.5)
        {
            reduceSpeed = 0.07f;
        }
        else if (timerCount < 8)
        {
            reduceSpeed = 0.08f;
        }

        target += reduceSpeed;
        if(target > 1)
        {
            target = 1;
        }
    }

    private void QTETimer(object[] args)
    {
        // Each call covers 10% of the remaining distance to target plus up to ±0.005 of noise;
        // since target is capped at 1, the slider can only cross 0.95 once target nears the cap.
        QTESlider.value = Mathf.Lerp(QTESlider.value, target, 0.1f) + UnityEngine.Random.Range(-0.005f, 0.005f);
        if(QTESlider.value > 0.95f)
        {
            Instance.Get<SequenceControl>().Play();
            if(shake != null)
            {
                Destroy(shake);
            }

            HideSelf();
        }
    }
    

    protected override void OnOpen(object[] showParams)
    {
        Instance.Get<SequenceControl>().Pause();

        GameObject obj = GameObject.Find("Sequence");

        var player = obj.FindChild<Animator>("Player_CG");
        player.enabled = true;
        player.Play("Yinji2_CG");

        var baby = obj.FindChild<Animator>("M4300002");
        baby.enabled = true;
        baby.Play("Yinji3_CG");

        var go = obj.FindChild("EditorCamera");
        this.shake = go.GetOrAddComponent<CameraShake>();
        shake.numberOfShakes = 1;
        shake.rotationAmount = new Vector3(0.5f, 0.5f, 0.5f);
        shake.shakeAmount = new Vector3(0.5f, 0.5f, 0.5f);
        shake.DoShake();

        // Pulses the button between its size and 0.8 forever (-1 loops, yoyo).
        btn.gameObject.transform.DOScale(0.8f, 0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    protected override void OnClose(bool pushSelf)
    {
        TimerManager.Destroy("QTETimer");
        TimerManager.Destroy("QTETimerReduce");
    }
}
