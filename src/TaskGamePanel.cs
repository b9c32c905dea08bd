/*
 * Runs one of three small games shown when a task is taken, picked by the gameType of the Answer
 * passed to OnOpen. OnInit finds the three game roots and prepares each one. OnOpen then starts
 * the chosen game and shows only its root: the umbrella game is polled from Update, while the
 * eraser and bear games are checked by one-second repeating timers. On completion, each game hides
 * its root and shows the shared end effect, and 1.5 s later sends the answer through GameSuccess
 * and closes the panel. OnClose stops the repeating checks and shows the player main panel again,
 * which OnOpen hid.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 接任务时的小游戏界面（拿雨伞、写字、拿星星）
/// </summary>
public class TaskGamePanel : PanelLogic
{
    /// <summary>
    /// OnOpen casts data.gameType straight to this enum, so 1 is Umbrella, 2 is Eraser and 3 is
    /// Bear.
    /// </summary>
    enum GameType
    {
        None,
        Umbrella,//拿雨伞
        Eraser,//擦除笔迹
        Bear,//拿小星星
    }

    bool bearGameOver = false;
    DragUIObj[] dragObjs;
    RectTransform[] targets;
    GameObject overEff;

    UIEraserTexture eraserTexture;
    bool isEnd = false;

    Transform umbrellaFront;
    UnityEngine.UI.Image umbrellaBG;
    GameObject umbrellaStartEff;
    GameObject umbrellaTips;
    bool canControl;
    float speed;
    // The angle and speed of the object's rotation
    float x;
    float y;
    Vector3 mouse;
    /// <summary>
    /// Screen centre, fixed once in InitUmbrella; mouse positions are measured from it to find the
    /// quadrant.
    /// </summary>
    Vector3 offset;
    private float temp;


    public TaskGamePanel() : base("TaskGamePanel") { }

    GameType activeType = GameType.None;
    GameObject umbrellaGame;
    GameObject eraserGame;
    GameObject bearGame;
    GameObject gameOverEffect;

    /// <summary>
    /// Expects children named target0..target4 and bear0..bear4, and pairs bear i with the anchored
    /// position of target i. The Over effect is drawn one order above this canvas.
    /// </summary>
    void InitBear(GameObject bearRoot)
    {
        dragObjs = new DragUIObj[5];
        targets = new RectTransform[5];
        overEff = bearRoot.FindChild("Over");
        var depth = gameObject.GetComponent<Canvas>();
        var child = overEff.GetComponentInChildren<UIDepth>();
        child.order = depth.renderOrder + 1;
        child.Reset();
        for (int i = 0; i < targets.Length; i++)
	    {
            targets[i] = bearRoot.FindChild<RectTransform>("target" + i);
    	}
        for (int i = 0; i < dragObjs.Length; i++)
        {
            dragObjs[i] = bearRoot.FindChild<DragUIObj>("bear" + i);
            dragObjs[i].target = targets[i].anchoredPosition;
            dragObjs[i].canvas = this.gameObject.GetComponent<RectTransform>();

            dragObjs[i].reachTargetAction = ReachTarget;
        }
    }

    /// <summary>
    /// Each bear that lands shows the Over effect for 1.2 s; destroying the named timer first
    /// restarts that countdown when another bear lands inside the window.
    /// </summary>
    void ReachTarget()
    {
        TimerManager.Destroy("ReachTargetDelayOver");
        overEff.SetActive(true);
        TimerManager.AddDelayTimer("ReachTargetDelayOver", 1.2f, (args2) =>
        {
            overEff.SetActive(false);
        });
    }

    /// <summary>
    /// The flag starts true and is ANDed with every bear's reachTarget, so it stays true only when
    /// all five have landed; after that, later ticks return at once. Destroying the hide timer
    /// keeps the Over effect visible through the ending.
    /// </summary>
    void CheckBearGameOver(params object[] args)
    {
        if (bearGameOver)
        {
            return;
        }
        bearGameOver = true;
        for (int i = 0; i < dragObjs.Length; i++)
        {
            bearGameOver &= dragObjs[i].reachTarget;
        }
        if (bearGameOver)
        {
            overEff.SetActive(true);
            TimerManager.Destroy("ReachTargetDelayOver");

            TimerManager.AddDelayTimer("BearDelayOver", 0.5f, (args2) =>
            {
                bearGame.SetActive(false);
                gameOverEffect.SetActive(true);
                TimerManager.AddDelayTimer("GameOverEffect",1.5f, (args1) =>
                {
                    this.GameSuccess();
                    this.HideSelf();
                });
            });
        }
    }

    void InitEraser(GameObject eraser)
    {
        isEnd = false;
        eraserTexture = eraser.FindChild<UIEraserTexture>("EraserTexture");
        TimerManager.AddDelayTimer("Test", 0.1f, (args) =>
        {
            eraserTexture.Init();
        });
    }

    void CheckEraserGameOver(params object[] args)
    {
        if (isEnd)
            return;
        
        // Checked once a second; the game ends when more than 10% of the eraser texture has become
        // transparent.
        if (eraserTexture.GetTransparentPercent() > .1f)
        {
            isEnd = true;
            eraserGame.SetActive(false);
            gameOverEffect.SetActive(true);
            TimerManager.AddDelayTimer("GameOverEffect", 1.5f, (args1) =>
            {
                this.GameSuccess();
                this.HideSelf();
            });
        }
    }

    void InitUmbrella(GameObject umbrellaRoot)
    {
        umbrellaFront = umbrellaRoot.FindChild<Transform>("UmbrellaFront");
        umbrellaStartEff = umbrellaRoot.FindChild("Start");
        var child = umbrellaStartEff.GetComponentInChildren<UIDepth>(true);
        var depth = gameObject.GetComponent<Canvas>();
        child.order = depth.renderOrder + 1;
        child.Reset();

        umbrellaTips = umbrellaRoot.FindChild("Tip");
        var tipsDepth = umbrellaTips.GetComponentInChildren<UIDepth>(true);
        tipsDepth.order = depth.renderOrder + 1;
        tipsDepth.Reset();

        speed = 50f;
        BindImage(umbrellaFront.GetComponent<Image>(), ResourceDefine.TaskGamePath + "Umbrella_02", () => { });
        umbrellaBG = umbrellaRoot.FindChild<Image>("UmbrellaBG");
        BindImage(umbrellaBG, ResourceDefine.TaskGamePath + "Umbrella_01", () => { });
        // Integer halves of the screen size, for example 1920x1080 gives (960, 540, 0).
        offset = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        canControl = false;
    }

    void StartUmbrellaGame()
    {
        umbrellaStartEff.SetActive(true);
        TimerManager.AddDelayTimer("StartUmbrellaGame", 1.8f, (args) =>
        {
            umbrellaFront.gameObject.SetActive(true);
            umbrellaBG.gameObject.SetActive(true);
            // Input stays disabled until this 0.5 s rotation tween completes; only then are the
            // tips shown and canControl set.
            umbrellaFront.DOLocalRotateQuaternion(new Quaternion(0f, 0f, 45f, 0f), 0.5f).OnComplete(() =>
            {
                umbrellaTips.gameObject.SetActive(true);
                canControl = true;
            });
        });
    }

    void UmbrellaModuleUpdate()
    {
        if (!canControl)
        {
            return;
        }
        if (activeType != GameType.Umbrella)
        {
            return;
        }
        // While the left button is held, the mouse axis deltas are scaled by frame time and speed
        // (50); when it is released, both deltas are zero.
        if (Input.GetMouseButton(0))
        {
            x = Input.GetAxis("Mouse X") * Time.deltaTime * speed;
            y = Input.GetAxis("Mouse Y") * Time.deltaTime * speed;
        }
        else
        {
            x = y = 0f;
        }
        mouse = Input.mousePosition - offset;//得到相对于中心点 x,y值的移动
        // These flips make counter-clockwise dragging around the centre give a positive sum. For
        // example, in the upper-right quadrant a move of dx = -2, dy = 3 becomes x = 2, y = 3,
        // which rotates by +5 degrees.
        if (mouse.x >= 0 && mouse.y >= 0)// 第一象限
        {
            x = -x;
        }
        else if (mouse.x < 0 && mouse.y >= 0)//第二象限
        {
            x = -x;
            y = -y;               
        }
        else if (mouse.x >= 0 && mouse.y < 0)//第四象限
        {
        }
        else if (mouse.x < 0 && mouse.y < 0)//第三象限
        {
            y = -y;
        }

        
        // A negative sum is dropped, so the umbrella only turns one way; a zero sum still reaches
        // the finish check below.
        if (x + y < 0)
        {
            return;
        }
        if (umbrellaFront.transform.eulerAngles.z >= 0f)
        {
            // eulerAngles.z is reported between 0 and 360, so the game finishes on any frame where
            // the front image reads below 45 degrees.
            if (umbrellaFront.transform.eulerAngles.z < 45f)
            {
                // Setting the type to None makes later Update calls return early, so the finish
                // timers are added only once.
                activeType = GameType.None;
                umbrellaFront.transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
                umbrellaFront.gameObject.SetActive(false);
                umbrellaBG.gameObject.SetActive(false);
                umbrellaTips.gameObject.SetActive(false);
                TimerManager.AddDelayTimer("EndUmbrellaGame1", 0.5f, (args) =>
                {
                    umbrellaGame.SetActive(false);
                    gameOverEffect.SetActive(true);
                    TimerManager.AddDelayTimer("GameOverEffect", 1.5f, (args1) =>
                    {
                        this.GameSuccess();
                        this.HideSelf();
                    });
                });
                return;
            }
        }
        umbrellaFront.transform.Rotate(new Vector3(0, 0, x + y));
    }

    protected override void OnInit()
    {
        activeType = GameType.None;

        umbrellaGame = gameObject.FindChild("Umbrella");
        eraserGame = gameObject.FindChild("Eraser");
        bearGame = gameObject.FindChild("Bear");

        var depth = gameObject.GetComponent<Canvas>();
        gameOverEffect = gameObject.FindChild("EUI_Riddle");
        var child = gameOverEffect.GetComponentInChildren<UIDepth>(true);
        child.order = depth.renderOrder + 1;
        child.Reset();

        InitBear(bearGame);
        InitEraser(eraserGame);
        InitUmbrella(umbrellaGame);

    }

    Answer data;
    /// <summary>
    /// showParams[0] must be an Answer. The main player panel is hidden here and shown again in
    /// OnClose.
    /// </summary>
    protected override void OnOpen(params object[] showParams)
    {
        var mainPanel = ObjectManager.mRole.mPlayerMainPanel;
        if (mainPanel != null)
        {
            mainPanel.gameObject.SetActive(false);
        }
        base.OnOpen(showParams);

        data = (Answer)showParams[0];

        activeType = (GameType)data.gameType;


        if (activeType == GameType.Umbrella)
        {
            StartUmbrellaGame();
        }
        else if (activeType == GameType.Eraser)
        {
            TimerManager.AddTimerRepeat("EraserGameResult", 1f, CheckEraserGameOver);
        }
        else if (activeType == GameType.Bear)
        {
            TimerManager.AddTimerRepeat("BearGameResult", 1f, CheckBearGameOver);
        }

        // Only the root of the chosen game stays active; for None, all three are hidden.
        umbrellaGame.SetActive(activeType == GameType.Umbrella);
        eraserGame.SetActive(activeType == GameType.Eraser);
        bearGame.SetActive(activeType == GameType.Bear);
    }

    void Update()
    {
        // Only the umbrella game needs per-frame input; the other two are driven by timers.
        UmbrellaModuleUpdate();
    }

    protected override void OnClose(bool pushSelf)
    {
        // Stops the repeating result checks so they do not keep firing after the panel closes.
        TimerManager.Destroy("EraserGameResult");
        TimerManager.Destroy("BearGameResult");
        var mainPanel = ObjectManager.mRole.mPlayerMainPanel;
        if (mainPanel != null)
        {
            mainPanel.gameObject.SetActive(true);
        }
    }

    void GameSuccess()
    {
        // Sends the answer id together with the four answer fields joined by commas, for example
        // "a,b,c,d".
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ANSWER, 1, 1, data.answerId, data.answer_a + "," + data.answer_b + "," + data.answer_c + "," + data.answer_d);
    }

}
