/*
 * Drives the in-game HUD for one level. Start finds the score, timer, objective and booster
 * widgets under TopGUI and BottomGUI, hides the panels the level's objective does not use, and
 * builds colour transitions for the blinking bars. On each running frame, Update reads score,
 * remaining moves or time, and target progress from GameScene.GameSceeneManager, then redraws
 * text, bars, rank stars and the blender sprite that SetBlenderSprite picks. ProcessInput sends
 * pointer input to the booster, pause and plus buttons. The plus button opens a purchase popup
 * whose callback, AddMore, grants extra moves or seconds and starts PlayBonusGameConstraint; while
 * that coroutine animates the gain, isPlayingBonus keeps Update off the timer text. Start must run
 * before Update and ProcessInput, because it fills most of the widget fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Unity component that owns the HUD; the static inst points at the last instance whose Start ran.
/// </summary>
public class GUIManager : MonoBehaviour
{
    public bool IsBoosterAimReady = true;
    private Button buttonPause;

    private Button failButton;
    private Button successButton;
    private Button plusButton;
    private Button ralrezoButton;

    private tk2dTextMesh scoreText;
    private tk2dTextMesh timerText;
    /// <summary>
    /// Holds up to three objective counters. Start fills the entries according to the objective
    /// type, so any entry Start does not reach stays null.
    /// </summary>
    private tk2dTextMesh[] targetText = new tk2dTextMesh[3];
    /// <summary>
    /// Colour transition on the time or move bar, blinked once per lost move by
    /// CheckBlinkingBarByMove.
    /// </summary>
    private Transition bar;
    /// <summary>
    /// White overlay on the time bar. It pulses while the blender is in its lowest segment, and
    /// PlayBonusGameConstraint reuses it as the yellow gain strip.
    /// </summary>
    private Transition barWhite;
    private Transition plusWhite;
    /// <summary>
    /// GameObject of plusWhite's sprite, kept so SetBlenderSprite can set its colour to zero
    /// directly.
    /// </summary>
    private GameObject plusWhiteObject;
    private tk2dSprite rankStar1;
    private tk2dSprite rankStar2;
    private tk2dSprite rankStar3;

    private Transition noMoveTrans;
    private bool isInited = false;
    public Transform noMovePrefab;
    public Transform topGUI;
    public Transform bottomGUI;
    public Transform[] blenderPrefabs;
    public Transform[] iceBlenderPrefabs;
    public Transform[] ralrezoPrefabs;
    /// <summary>
    /// Prefab arrays chosen in SetBlenderSprite: either the plain blender prefabs or the ralrezo
    /// ones during the promotion.
    /// </summary>
    Transform[] currentBlenderPrefabs;
    Transform[] currentIceBlenderPrefabs;
    public Transform[] iceRalrezoPrefabs;
    PromotionEvent currentPromotion;
    /// <summary>
    /// Set by PlayNoMove; Update sends RESET_BOARD once and then clears it.
    /// </summary>
    private bool isPlayingReset = false;
    private GameScene.Utils.Board.BoardManager boardManager;

    private tk2dSlicedSprite timeBar;
    private tk2dSprite scoreBar;
    /// <summary>
    /// Fraction of the bar currently drawn, from 0 to 1. Update raises it by 0.01 per frame toward
    /// the real fraction and drops it at once when the real fraction is lower. Starting at 0.9, a
    /// full bar climbs over the first ten frames.
    /// </summary>
    private float lastBarpercent = 0.9f;
    /// <summary>
    /// Becomes true the first time the shown seconds reach 5 or fewer, so the tick sound plays only
    /// once; nothing here resets it.
    /// </summary>
    private bool timeTick = false;
    /// <summary>
    /// Segment index of the blender sprite now shown. It starts at 0, so a first call that lands in
    /// segment 0 without ice builds nothing.
    /// </summary>
    private int blenderStatus = 0;
    /// <summary>
    /// Ice state the current blender sprite was built with, compared against SwitchIceBlender to
    /// decide whether to rebuild.
    /// </summary>
    private bool isIceBlender = false;

    /// <summary>
    /// Lowest move count seen so far. Start seeds it with objConfig for Move levels, and
    /// CheckBlinkingBarByMove lowers it.
    /// </summary>
    private int currentMove;

    public Color blinkingBarColor;

    private UnityEngine.Transform sparkle;
    private tk2dAnimatedSprite sparkleAnim;

    public static GUIManager inst;
    /// <summary>
    /// True while PlayBonusGameConstraint runs. During that time Update leaves timerText, the
    /// sparkle position and the white bar size to the coroutine.
    /// </summary>
    private bool isPlayingBonus = false;

    /// <summary>
    /// Only ever set to false in Start, so every isWeb branch below takes its non-web side.
    /// </summary>
    private bool isWeb = false;

    /// <summary>
    /// One button per booster available in game, in the order BoosterManager returns them. Start
    /// fills the list, and ProcessInput and UnSelectAllBooster walk it.
    /// </summary>
    private List<BoosterInGameButton> boosters;

    /// <summary>
    /// Set from outside. The next SetBlenderSprite call picks up a change and rebuilds the sprite
    /// even when the segment is unchanged.
    /// </summary>
    public bool SwitchIceBlender {
        get;
        set;
    }

    /// <summary>
    /// Looks up every HUD widget by child path. A missing child makes FindChild return null and the
    /// next call throws, so renaming nodes in the hierarchy breaks this method.
    /// </summary>
    void Start()
    {
        inst = this;
        topGUI = transform.FindChild("TopGUI").FindChild("Anim");
        bottomGUI = transform.FindChild("BottomGUI").FindChild("Anim");

        isWeb = false;

        scoreBar = bottomGUI.FindChild("Gauge2").FindChild("Bar").GetComponent<tk2dSprite>();

        // Track length in local units for the score bar and rank stars; Update hardcodes the same
        // 225.
        float scorebarLength = 225;

        Transform uiTOP = transform.FindChild("TopGUI");

        // Pins TopGUI vertically relative to the screen height scaled by Main.APP_SCALE, keeping
        // its x and z.
        uiTOP.position = new Vector3(uiTOP.position.x, (Screen.height / Main.APP_SCALE) + 10f * Main.APP_SCALE, uiTOP.position.z);

        scoreText = bottomGUI.FindChild("Gauge2").FindChild("Text").GetComponent<tk2dTextMesh>();
        timerText = bottomGUI.FindChild("Gauge1").FindChild("Text").GetComponent<tk2dTextMesh>();
        timeBar = bottomGUI.FindChild("Gauge1").FindChild("Bar").GetComponent<tk2dSlicedSprite>();
        sparkle = bottomGUI.FindChild("Gauge1").FindChild("SparkleNode");
        sparkleAnim = sparkle.FindChild("Sparkle").GetComponent<tk2dAnimatedSprite>();

        buttonPause = bottomGUI.FindChild("ButtonPause").GetComponent<Button>();

        plusButton = bottomGUI.FindChild("ButtonPlus").GetComponent<Button>();
        bar = bottomGUI.FindChild("Gauge1").FindChild("Bar").GetComponent<Transition>();
        barWhite = bottomGUI.FindChild("Gauge1").FindChild("BarWhite").GetComponent<Transition>();

        // Gauge 1 : time_attack
        string str = Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.Move ? Localization.res.Move.ToUpper() : Localization.res.TimeRemain.ToUpper();
        // The Gauge 1 title reads Move on move-limited levels and TimeRemain otherwise, matching
        // what Update prints in timerText.
        Localization.setLocalizeText(bottomGUI.FindChild("Gauge1").transform,"Title", str);

        // Gauge 2 : score
        if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.ReachScore)
        {
            tk2dTextMesh targetText = topGUI.FindChild("ScoreDisplay").FindChild("Text").GetComponent<tk2dTextMesh>();
            // Shows whichever is larger, the first score target or the current high score. For
            // example, a target of 1000 with a high score of 1500 shows 1500, formatted by "N0"
            // with group separators for Localization.ci.
            int showScore = (Main.inst.currentLevelData.scoreTarget[0] < GameScene.GameSceeneManager.CurrentHiScore) ? GameScene.GameSceeneManager.CurrentHiScore : Main.inst.currentLevelData.scoreTarget[0];
            targetText.text = showScore.ToString("N0", Localization.ci);
            targetText.Commit();
            Transform objectiveGUI = topGUI.FindChild("ObjectiveDisplay");
            // Moving a panel 1000 units along every axis takes it out of the layout; Start hides
            // every unused panel this way.
            objectiveGUI.Translate(1000, 1000, 1000);

        }
        else if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.LetItSand || Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DropToBottom)
        {
            Transform scoreGUI = topGUI.FindChild("ScoreDisplay");
            scoreGUI.Translate(1000, 1000, 1000);

            Transform objectiveGUI = topGUI.FindChild("ObjectiveDisplay");
            objectiveGUI.FindChild("Objective1").Translate(1000, 1000, 1000);
            objectiveGUI.FindChild("Objective2").Translate(1000, 1000, 1000);
            objectiveGUI.FindChild("Objective3").Translate(1000, 1000, 1000);

            // Sand and drop levels share the single ObjectiveGeneric slot, so only targetText[0]
            // is set.
            tk2dAnimatedSprite targetSprite = objectiveGUI.FindChild("ObjectiveGeneric").FindChild("Sprite").GetComponent<tk2dAnimatedSprite>();
            if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.LetItSand)
            {
                targetSprite.Play("sand");
            }
            else
            {
                // The animation clip is looked up by the target type's enum name, so clip names
                // must match those names.
                targetSprite.Play(Main.inst.currentLevelData.targetType[0].ToString());
            }

            targetText[0] = objectiveGUI.FindChild("ObjectiveGeneric").FindChild("Text").GetComponent<tk2dTextMesh>();
        }
        else if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DestroyCube)
        {
            Transform targetGUI = topGUI.FindChild("ObjectiveDisplay");
            Transform scoreGUI = topGUI.FindChild("ScoreDisplay");
            scoreGUI.Translate(1000, 1000, 1000);

            tk2dAnimatedSprite targetSprite = targetGUI.FindChild("Objective1").FindChild("Sprite").GetComponent<tk2dAnimatedSprite>();
            // The slot layout depends on the number of targets: one is centred, two sit at x -30
            // and 30, three at -50, 0 and 50. A count outside 1 to 3 leaves every slot where it is
            // and assigns no counter text.
            if (Main.inst.currentLevelData.targetNumber.Count == 1)
            {
                targetGUI.FindChild("Objective1").localPosition = new Vector3(0, 0, 0);

                targetSprite = targetGUI.FindChild("Objective1").FindChild("Sprite").GetComponent<tk2dAnimatedSprite>();
                targetSprite.Play(Main.inst.currentLevelData.targetType[0].ToString());

                targetGUI.FindChild("Objective2").Translate(1000, 1000, 1000);
                targetGUI.FindChild("Objective3").Translate(1000, 1000, 1000);
                targetGUI.FindChild("ObjectiveGeneric").Translate(1000, 1000, 1000);

                targetText[0] = targetGUI.FindChild("Objective1").FindChild("Text").GetComponent<tk2dTextMesh>();
            }
            else if (Main.inst.currentLevelData.targetNumber.Count == 2)
            {
                targetGUI.FindChild("Objective1").localPosition = isWeb ? new Vector3(0, 20, 0) : new Vector3(-30, 0, 0);

                targetSprite = targetGUI.FindChild("Objective1").FindChild("Sprite").GetComponent<tk2dAnimatedSprite>();
                targetSprite.Play(Main.inst.currentLevelData.targetType[0].ToString());

                targetGUI.FindChild("Objective2").localPosition = isWeb ? new Vector3(0, -20, 0) :  new Vector3(30, 0, 0);

                targetSprite = targetGUI.FindChild("Objective2").FindChild("Sprite").GetComponent<tk2dAnimatedSprite>();
                targetSprite.Play(Main.inst.currentLevelData.targetType[1].ToString());

                targetGUI.FindChild("Objective3").Translate(1000, 1000, 1000);
                targetGUI.FindChild("ObjectiveGeneric").Translate(1000, 1000, 1000);

                targetText[0] = targetGUI.FindChild("Objective1").FindChild("Text").GetComponent<tk2dTextMesh>();
                targetText[1] = targetGUI.FindChild("Objective2").FindChild("Text").GetComponent<tk2dTextMesh>();
            }
            else if (Main.inst.currentLevelData.targetNumber.Count == 3)
            {
                targetGUI.FindChild("Objective1").localPosition = isWeb ? new Vector3(0, 40, 0) : new Vector3(-50, 0, 0);

                targetSprite = targetGUI.FindChild("Objective1").FindChild("Sprite").GetComponent<tk2dAnimatedSprite>();
                targetSprite.Play(Main.inst.currentLevelData.targetType[0].ToString());

                targetGUI.FindChild("Objective2").localPosition = new Vector3(0, 0, 0);

                targetSprite = targetGUI.FindChild("Objective2").FindChild("Sprite").GetComponent<tk2dAnimatedSprite>();
                targetSprite.Play(Main.inst.currentLevelData.targetType[1].ToString());

                targetGUI.FindChild("Objective3").localPosition = isWeb ? new Vector3(0, -40, 0) : new Vector3(50, 0, 0);

                targetSprite = targetGUI.FindChild("Objective3").FindChild("Sprite").GetComponent<tk2dAnimatedSprite>();
                targetSprite.Play(Main.inst.currentLevelData.targetType[2].ToString());

                targetGUI.FindChild("ObjectiveGeneric").Translate(1000, 1000, 1000);

                targetText[0] = targetGUI.FindChild("Objective1").FindChild("Text").GetComponent<tk2dTextMesh>();
                targetText[1] = targetGUI.FindChild("Objective2").FindChild("Text").GetComponent<tk2dTextMesh>();
                targetText[2] = targetGUI.FindChild("Objective3").FindChild("Text").GetComponent<tk2dTextMesh>();
            }
        }

        if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.Move)
        {
            // Seeds the lowest-move mark so that the first lost move triggers a blink.
            currentMove = Main.inst.currentLevelData.objConfig;
        }

        rankStar1 = bottomGUI.FindChild("Gauge2").FindChild("RankStar1").GetComponent<tk2dSprite>();
        // Each star sits at its target's share of the top target. With targets 1000, 2000 and
        // 4000, star 1 goes to x 0.25 * 225 = 56.25 and star 2 to 112.5, while star 3 keeps its
        // position from the hierarchy. scoreTarget needs at least three entries.
        float barpercent1 = ((float)Main.inst.currentLevelData.scoreTarget[0] / (float)Main.inst.currentLevelData.scoreTarget[2]);
        rankStar1.transform.localPosition = new Vector3((barpercent1) * scorebarLength, rankStar1.transform.localPosition.y, rankStar1.transform.localPosition.z);
        rankStar2 = bottomGUI.FindChild("Gauge2").FindChild("RankStar2").GetComponent<tk2dSprite>();
        float barpercent2 = ((float)Main.inst.currentLevelData.scoreTarget[1] / (float)Main.inst.currentLevelData.scoreTarget[2]);
        rankStar2.transform.localPosition = new Vector3((barpercent2) * scorebarLength, rankStar2.transform.localPosition.y, rankStar2.transform.localPosition.z);

        // Stars 2 and 3 take star 1's starting colour as the unearned colour. Update turns each
        // star white once its target is reached, and that white check is what stops the burst
        // effect from repeating.
        rankStar2.color = rankStar1.color;
        rankStar3 = bottomGUI.FindChild("Gauge2").FindChild("RankStar3").GetComponent<tk2dSprite>();
        rankStar3.color = rankStar1.color;

        if (isWeb)
        {
            scoreBar.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(20, 40);
        }
        else
        {
            // Starts the score bar at x -225, fully left, which matches a zero score in Update's
            // formula -225 + 225 * percent.
            scoreBar.transform.localPosition = new Vector3(-scorebarLength, scoreBar.transform.localPosition.y, scoreBar.transform.localPosition.z);
        }

        // Transition node for blinking bar
        bar.Reset();
        // Blink for the move bar. "start" fades to blinkingBarColor over 0.2 and links to "end",
        // which returns to white with startTime 0.5 and duration 0.5. Both nodes stay inactive
        // until CheckBlinkingBarByMove activates "start".
        TransitionNode colorTrans = bar.AddNode("start");
        colorTrans.target = blinkingBarColor;
        colorTrans.type = TRANS_TYPE.COLOR;
        colorTrans.startTime = 0;
        colorTrans.duration = (float)0.2;
        colorTrans.active = false;

        TransitionNode offTrans = bar.AddNode("end");
        offTrans.target = new Vector4(1, 1, 1, 1);
        offTrans.type = TRANS_TYPE.COLOR;
        offTrans.startTime = (float)0.5;
        offTrans.duration = (float)0.5;
        offTrans.active = false;
        // Only "start" links to "end", so each activation gives a single blink.
        colorTrans.targetNodes = new List<TargetNode>();
        colorTrans.targetNodes.Add(new TargetNode()
        {
            node = offTrans,
            loop = 1,
            tag = "end"
        });
        bar.CommitNode(colorTrans);
        bar.CommitNode(offTrans);


        // Transition node for blinking bar noloop white
        barWhite.Reset();
        TransitionNode colorTrans2 = barWhite.AddNode("start");
        // The pulse colours come from the sprite's own colour: the same RGB at alpha 0.68 for
        // "start", and the original colour for "end".
        Vector4 resetColor = barWhite.GetComponent<tk2dSlicedSprite>().color;
        Vector4 baseColor = new Vector4(resetColor.x, resetColor.y, resetColor.z, 0.68f);
        colorTrans2.target = baseColor;
        colorTrans2.type = TRANS_TYPE.COLOR;
        colorTrans2.startTime = 0f;
        colorTrans2.duration = (float)0.2;
        colorTrans2.active = false;

        TransitionNode offTrans2 = barWhite.AddNode("end");
        offTrans2.target = resetColor;
        offTrans2.type = TRANS_TYPE.COLOR;
        offTrans2.startTime = (float)0;
        offTrans2.duration = (float)0.2;
        offTrans2.active = false;

        colorTrans2.targetNodes = new List<TargetNode>();
        colorTrans2.targetNodes.Add(new TargetNode()
        {
            node = offTrans2,
            loop = 1,
            tag = "end"
        });

        // "end" links back to "start", so once activated the white pulse keeps cycling until
        // DeactivateAllNodes is called.
        offTrans2.targetNodes = new List<TargetNode>();
        offTrans2.targetNodes.Add(new TargetNode()
        {
            node = colorTrans2,
            loop = 1,
            tag = "start"
        });

        barWhite.CommitNode(colorTrans2);
        barWhite.CommitNode(offTrans2);
        // Stops any nodes left running, so the pulse only begins when SetBlenderSprite reaches
        // segment 0.
        if (barWhite.isActive)
        {
            barWhite.DeactivateAllNodes();
        }


        // Transition node for blinking plus noloop white
        plusWhite = bottomGUI.FindChild("ButtonPlus").FindChild("Anim").FindChild("white_plus").GetComponent<Transition>();
        // The plus button's white overlay gets the same cycling pulse and reuses barWhite's
        // baseColor and resetColor, so both flash in the same colours.
        plusWhite.Reset();
        plusWhiteObject = bottomGUI.FindChild("ButtonPlus").FindChild("Anim").FindChild("white_plus").gameObject;

        TransitionNode colorTrans3 = plusWhite.AddNode("start");
        colorTrans3.target = baseColor;
        colorTrans3.type = TRANS_TYPE.COLOR;
        colorTrans3.startTime = 0f;
        colorTrans3.duration = (float)0.2;
        colorTrans3.active = false;

        TransitionNode offTrans3 = plusWhite.AddNode("end");
        offTrans3.target = resetColor;
        offTrans3.type = TRANS_TYPE.COLOR;
        offTrans3.startTime = (float)0;
        offTrans3.duration = (float)0.2;
        offTrans3.active = false;

        colorTrans3.targetNodes = new List<TargetNode>();
        colorTrans3.targetNodes.Add(new TargetNode()
        {
            node = offTrans3,
            loop = 1,
            tag = "end"
        });

        offTrans3.targetNodes = new List<TargetNode>();
        offTrans3.targetNodes.Add(new TargetNode()
        {
            node = colorTrans3,
            loop = 1,
            tag = "start"
        });
        
        plusWhite.CommitNode(colorTrans3);
        plusWhite.CommitNode(offTrans3);
        if (plusWhite.isActive)
        {
            plusWhite.DeactivateAllNodes();
        }

        boosters = new List<BoosterInGameButton>();
        LevelData level = Main.inst.currentLevelData;
        // Boosters are filtered by the level's objective and constraint.
        List<BoosterTypeDef> list = BoosterManager.inst.GetAvailableBooster(level.objective, level.constraint, BoosterUsageTypeDef.InGame);
        // Panels are named BoosterPanel1, BoosterPanel2 and so on, with list index i-1 paired to
        // panel i. The hierarchy therefore needs at least as many panels as there are available
        // boosters.
        for (int i = 1; i <= list.Count ; i++)
        {
            BoosterInGameButton button = topGUI.FindChild("BoosterPanel" + i).FindChild("Button").GetComponent<BoosterInGameButton>();
            boosters.Add(button);
            button.Setup(list[i-1]);
        }

        // Localization
        str = "-" + (Localization.res.Target.ToUpper() + "-");
        // The title becomes the uppercased Target word wrapped in dashes.
        Localization.setLocalizeText(topGUI.FindChild("ScoreDisplay").transform,"Title", str);

        str = Localization.res.Score.ToUpper();
        Localization.setLocalizeText(bottomGUI.FindChild("Gauge2").transform,"Title", str);

    }

    public void AddBoardManager(GameScene.Utils.Board.BoardManager bm)
    {
        boardManager = bm;
    }

    /// <summary>
    /// Does nothing unless the game is running, so the HUD stays frozen while paused. Each frame it
    /// redraws the score, then the constraint gauge, then the objective counters, and finally
    /// handles a pending board reset.
    /// </summary>
    void Update()
    {

        if (GameScene.GameSceeneManager.IsRunning)
        {
            if (scoreText != null)
            {
                // SET UP SCORE BAR
                scoreText.text = GameScene.GameSceeneManager.Score.ToString("N0", Localization.ci);
                scoreText.Commit();
                // Score as a fraction of the third, top target, capped at 1. For example, 3000 of
                // 4000 gives 0.75 and places the bar at -225 + 168.75 = -56.25.
                float scoreBarPercent = (float)GameScene.GameSceeneManager.Score / (float)Main.inst.currentLevelData.scoreTarget[2];
                if (scoreBarPercent > 1)
                {
                    scoreBarPercent = 1;
                }

                if (isWeb)
                {
                    scoreBar.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(20 + scoreBarPercent * 160, 40);
                }
                else
                {
                    scoreBar.transform.localPosition = new Vector3(-225f + 225f * scoreBarPercent, scoreBar.transform.localPosition.y, scoreBar.transform.localPosition.z);
                }

                // Each star lights only once, because the colour check keeps the particle burst
                // from replaying every frame.
                if (GameScene.GameSceeneManager.Score >= Main.inst.currentLevelData.scoreTarget[0] && rankStar1.color != Color.white)
                {
                    rankStar1.color = Color.white;
                    SFXManager.inst.PlayParticleFX(PARTICLE_FX_TYPE.STAR_BRUST_MINI, rankStar1.transform.position);
                }

                if (GameScene.GameSceeneManager.Score >= Main.inst.currentLevelData.scoreTarget[1] && rankStar2.color != Color.white)
                {
                    rankStar2.color = Color.white;
                    SFXManager.inst.PlayParticleFX(PARTICLE_FX_TYPE.STAR_BRUST_MINI, rankStar2.transform.position);
                }

                if (GameScene.GameSceeneManager.Score >= Main.inst.currentLevelData.scoreTarget[2] && rankStar3.color != Color.white)
                {
                    rankStar3.color = Color.white;
                    SFXManager.inst.PlayParticleFX(PARTICLE_FX_TYPE.STAR_BRUST_MINI, rankStar3.transform.position);
                }
            }

            if (timerText != null)
            {
                float barPercent = 0;
                // Fraction of the starting moves or time still left. GameConstraint can exceed
                // objConfig after a purchase, so the value is capped at 1 further down.
                barPercent = GameScene.GameSceeneManager.GameConstraint / Main.inst.currentLevelData.objConfig;
                // SET UP BAR
                if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.TimeAttack && GameScene.GameSceeneManager.GameConstraint != 0)
                {
                    // The clock follows the animated bar rather than the raw value, so it counts
                    // along with the bar's easing; for example, lastBarpercent 0.5 of 120 gives 60
                    // seconds. Above objConfig the bar is capped, so the raw remaining time is
                    // shown instead.
                    float seconds = Mathf.Ceil(lastBarpercent * Main.inst.currentLevelData.objConfig);
                    if (GameScene.GameSceeneManager.GameConstraint > Main.inst.currentLevelData.objConfig)
                    {
                        seconds = Mathf.Ceil(GameScene.GameSceeneManager.GameConstraint);
                    }

                    if (seconds <= 0)
                    {
                        seconds = 0;
                    }

                    // For example, 125 seconds gives minutes 2.08, printed as 02:05.
                    float minutes = seconds / 60;
                    if (!isPlayingBonus)
                    {
                        timerText.text = string.Format("{0:00}:{1:00}", (int)minutes, (int)seconds % 60);
                        timerText.Commit();
                    }

                    if (seconds <= 5 && !timeTick)
                    {
                        timeTick = true;
                        AudioManager.inst.PlayGUISfx(GUI_SFX.TIMETICK, 0f);
                    }
                }
                else if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.Move)
                {
                    // This local is separate from the currentMove field that
                    // CheckBlinkingBarByMove tracks.
                    int currentMove = (int)GameScene.GameSceeneManager.GameConstraint;
                    if (!isPlayingBonus)
                    {
                        // While the bar is still easing, the count is derived from the bar as
                        // floor(lastBarpercent * objConfig). Once the bar has caught up, or when
                        // moves exceed objConfig, the real move count is shown, rounded up.
                        if(currentMove > Main.inst.currentLevelData.objConfig || lastBarpercent == barPercent)
                        {
                            timerText.text = Mathf.Ceil(GameScene.GameSceeneManager.GameConstraint).ToString();
                        }
                        else
                        {
                            timerText.text = Mathf.Floor(lastBarpercent * (float)Main.inst.currentLevelData.objConfig).ToString();
                        }
                        timerText.Commit();
                    }
                    // Called every frame, but it only blinks when the move count has fallen below
                    // the lowest seen.
                    CheckBlinkingBarByMove(currentMove);

                }

                if (barPercent > 1)
                {
                    barPercent = 1;
                }

                // While catching up, the bar grows 0.01 per frame with a sparkle, so a gain of 0.2
                // takes about 20 frames; drops are drawn at once.
                if (lastBarpercent < barPercent)
                {
                    if (!sparkleAnim.IsPlaying("noloop"))
                    {
                        sparkleAnim.Play("noloop");
                    }
                    lastBarpercent += 0.01f;
                }
                else
                {
                    lastBarpercent = barPercent;
                }

                // The width is 20 + 210 * fraction, so an empty bar is 20 wide and a full one 230;
                // for example, 0.5 gives 125.
                timeBar.dimensions = new Vector2(isWeb ? 50 + 110 * lastBarpercent : 20 + 210 * lastBarpercent, timeBar.dimensions.y);
                if (!isPlayingBonus)
                {
                    // The sparkle rides the bar's end at 200 * fraction, and the white overlay
                    // matches the bar's size. The exception is the bonus coroutine, which drives
                    // both itself.
                    sparkle.localPosition = new Vector3(isWeb ? 97 * lastBarpercent : 200 * lastBarpercent, isWeb ? timeBar.dimensions.y - 32 : timeBar.dimensions.y - 50, -9);
                    barWhite.GetComponent<tk2dSlicedSprite>().dimensions = timeBar.dimensions; 
                }
                    

                // Uses the capped raw fraction, not the eased one, so the blender changes as soon
                // as the value crosses a segment boundary.
                SetBlenderSprite(barPercent);
            }

            // Target
            if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.LetItSand)
            {
                // Shows JellyMaxCount minus JellyCount over JellyMaxCount; for example, 10 of 30
                // remaining shows 20/30.
                targetText[0].text = (GameScene.GameSceeneManager.JellyMaxCount - GameScene.GameSceeneManager.JellyCount) + "/" + GameScene.GameSceeneManager.JellyMaxCount;
                targetText[0].Commit();
            }
            else if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DestroyCube)
            {
                if (GameScene.GameSceeneManager.GameTarget.Count > 0)
                {
                    // Each counter shows how many of its target remain, targetNumber[i] minus
                    // GameTarget[i]. Entries line up by index with the slots Start set up.
                    for (int i = 0; i < GameScene.GameSceeneManager.GameTarget.Count; i++)
                    {
                        targetText[i].text = "" + (Main.inst.currentLevelData.targetNumber[i] - GameScene.GameSceeneManager.GameTarget[i]);
                        targetText[i].Commit();
                    }
                }
            }
            else
            {
                // Other objectives show progress as GameTarget[0]/targetNumber[0].
                if (GameScene.GameSceeneManager.GameTarget.Count > 0)
                {
                    targetText[0].text = "" + GameScene.GameSceeneManager.GameTarget[0] + "/" + Main.inst.currentLevelData.targetNumber[0];
                    targetText[0].Commit();
                }
            }

            // With noMoveTrans null, the RESET_BOARD message goes out on the first running frame
            // after PlayNoMove, and clearing the flag means it is sent only once.
            if (isPlayingReset && noMoveTrans == null)
            {
                MessageData msg = new MessageData()
                {
                    To = EVENT_GROUP.GAMEPLAY,
                    From = EVENT_GROUP.GAMEPLAY,
                    EventType = MSG_EVENT.RESET_BOARD,
                };
                SceneManager.inst.PushMessageData(msg);
                isPlayingReset = false;
            }
        }

    }

    /// <summary>
    /// Shows the no-move popup and flags Update to ask for a board reset on its next running frame.
    /// </summary>
    public void PlayNoMove()
    {
        isPlayingReset = true;
        PopupManager.inst.SpawnPopup(POPUP_TYPE.NO_MOVE_MSG, string.Empty, null);
    }

    /// <summary>
    /// Callback for the purchase popup opened by the plus button; boosterType is the enum name
    /// passed to SpawnSpecialPopup. If there is enough gold, the cost is deducted and saved before
    /// 5 moves or 10 seconds are added; otherwise nothing is added. The game is resumed in every
    /// case.
    /// </summary>
    public void AddMore(string boosterType)
    {
        if (boosterType.Equals(BoosterTypeDef.FiveMoreMoveInGame.ToString()))
        {
            Booster booster = BoosterManager.inst.GetBooster(BoosterTypeDef.FiveMoreMoveInGame);
            if (Main.inst.userInfo.gold >= booster.Cost)
            {
                Main.inst.userInfo.gold -= booster.Cost;
                UserInfoManager.Save();

                GameScene.GameSceeneManager.boardManager.GameConstraint += 5;
                // The gain animation only runs when the new total exceeds objConfig, where the bar
                // is capped. Below that, Update's normal easing shows the gain.
                if (GameScene.GameSceeneManager.boardManager.GameConstraint > Main.inst.currentLevelData.objConfig)
                {
                    StartCoroutine(PlayBonusGameConstraint(5));
                }

                FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetAddFiveMoves");
            }
        }

        if (boosterType.Equals(BoosterTypeDef.TenMoreSecond.ToString()))
        {
            Booster booster = BoosterManager.inst.GetBooster(BoosterTypeDef.TenMoreSecond);
            if (Main.inst.userInfo.gold >= booster.Cost)
            {
                Main.inst.userInfo.gold -= booster.Cost;
                UserInfoManager.Save();

                GameScene.GameSceeneManager.boardManager.GameConstraint += 10;
                if (GameScene.GameSceeneManager.boardManager.GameConstraint > Main.inst.currentLevelData.objConfig)
                {
                    StartCoroutine(PlayBonusGameConstraint(10));
                }

                FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetAddTenSeconds");
            }
        }

        if (GameScene.GameSceeneManager.inst != null)
        {
            GameScene.GameSceeneManager.inst.Resume();
        }
    }

    /// <summary>
    /// Calls SwitchButton(true) on every booster button; this runs before the pause or purchase
    /// popup opens.
    /// </summary>
    public void UnSelectAllBooster()
    {
        foreach (BoosterInGameButton button in boosters)
        {
            button.SwitchButton(true);
        }
    }

    /// <summary>
    /// Returns true only when a booster button takes the input; pause, plus and the debug keys act
    /// but still return false. While the tutorial is on, nothing is processed, and while any
    /// in-game booster is active, only booster buttons are processed.
    /// </summary>
    public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (TutorialManager.inst.IsOn())
        {
            return false;
        }

        
        foreach (BoosterInGameButton button in boosters)
        {
            if (button != null)
            {
                if (button.ProcessInput(pressed, hold, released, ray))
                {
                    // The button that took the input is switched off and the loop ends, so at most
                    // one booster handles each input.
                    button.SwitchButton(false);
                    return true;
                }
            }
        }

        if (BoosterManager.inst.IsAnyActiveInGameBooster())
        {
            return false;
        }

        if (buttonPause.ProcessInput(pressed, hold, released, ray))
        {
            UnSelectAllBooster();
            // Pauses and sends PAUSE only when PopupManager allows the option popup.
            if (PopupManager.inst.CheckIsGameCanPause(POPUP_TYPE.OPTION))
            {
                GameScene.GameSceeneManager.inst.Pause();
                MessageData msgData = new MessageData()
                {
                    To = EVENT_GROUP.GAMEPLAY,
                    From = EVENT_GROUP.GAMEPLAY,
                    EventType = MSG_EVENT.PAUSE
                };
                SceneManager.inst.PushMessageData(msgData);
            }
        }

        if (plusButton.ProcessInput(pressed, hold, released, ray))
        {
            UnSelectAllBooster();
            // The purchase popup is spawned even when pausing is not allowed; its callback,
            // AddMore, resumes the game.
            if (PopupManager.inst.CheckIsGameCanPause(POPUP_TYPE.CONFIRM_BUY_CHARM))
            {
                GameScene.GameSceeneManager.inst.Pause();
            }

            string boosterType = string.Empty;

            // Move levels offer five more moves and time levels ten more seconds; the name chosen
            // here is the string AddMore compares against.
            if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.Move)
            {
                boosterType = BoosterTypeDef.FiveMoreMoveInGame.ToString();
                FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("SelectAddFiveMoves");
            }
            else
            {
                boosterType = BoosterTypeDef.TenMoreSecond.ToString();
                FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("SelectAddTenSeconds");
            }
            PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.CONFIRM_BUY_CHARM, boosterType, AddMore, false);
        }

        // Editor and debug builds only: W sends CONSTRAINT_OUT, L sends GOAL, and R sends
        // REACH_MAX_MOVE and starts a board shuffle.
        if (Application.isEditor || Debug.isDebugBuild)
        {
            if (Input.GetKeyDown(KeyCode.W))
            {
                MessageData msg = new MessageData()
                {
                    To = EVENT_GROUP.GAMEPLAY,
                    From = EVENT_GROUP.GAMEPLAY,
                    EventType = MSG_EVENT.CONSTRAINT_OUT,
                };
                SceneManager.inst.PushMessageData(msg);
            }
            if (Input.GetKeyDown(KeyCode.L))
            {
                MessageData msg = new MessageData()
                {
                    To = EVENT_GROUP.GAMEPLAY,
                    From = EVENT_GROUP.GAMEPLAY,
                    EventType = MSG_EVENT.GOAL,
                };
                SceneManager.inst.PushMessageData(msg);
            }
            if (Input.GetKeyDown(KeyCode.R))
            {
                MessageData msg = new MessageData()
                {
                    To = EVENT_GROUP.GAMEPLAY,
                    From = EVENT_GROUP.GAMEPLAY,
                    EventType = MSG_EVENT.REACH_MAX_MOVE,
                };
                SceneManager.inst.PushMessageData(msg);
                StartCoroutine(GameScene.GameSceeneManager.boardManager.ShuffleCubesInBoard());
            }

        }

        return false;
    }

    /// <summary>
    /// Maps the fraction left to segments 0.2 wide: 1.0 gives 0.99 / 0.2 = 4, 0.21 gives 1, and 0.2
    /// gives 0. The 0.01 offset keeps exact boundaries in the lower segment, and values under 0.01
    /// also truncate to 0. The sprite is rebuilt only when the segment or the ice state changes.
    /// </summary>
    public void SetBlenderSprite(float percent)
    {
        int blenderSegment = (int)((percent - 0.01f) / 0.2f);

        // The clamp uses blenderPrefabs.Length for every array, so the ice and promotion arrays
        // need at least as many entries.
        if(blenderSegment > blenderPrefabs.Length-1)
        {
            blenderSegment = blenderPrefabs.Length-1;
        }

        if (blenderStatus != blenderSegment || SwitchIceBlender != isIceBlender)
        {
            isIceBlender = SwitchIceBlender;
            Transform blender = bottomGUI.FindChild("Blender");

           // Removes the previous sprite by its fixed name; the new one is also named Sprite below
           // so the next call finds it.
           Transform oldSprite = blender.FindChild("Sprite");
           if(oldSprite != null)
           {
               Destroy(oldSprite.gameObject);
           }

            // The prefab set is chosen again on every rebuild. The ralrezo arrays are used while
            // the current promotion event is named XMas and the country check passes; otherwise
            // the plain blender arrays are used.
            currentPromotion = PromotionData.inst.GetPromotionEventByTime(GoogleTime.LocalGoogleTime);
            if(currentPromotion != null && currentPromotion.EventName == "XMas" && GoogleTime.IsCountryPass)
            {
                currentBlenderPrefabs = ralrezoPrefabs;
                currentIceBlenderPrefabs = iceRalrezoPrefabs;
            }
            else
            {
                currentBlenderPrefabs = blenderPrefabs;
                currentIceBlenderPrefabs = iceBlenderPrefabs;
            }

            Transform newSprite;
           if(SwitchIceBlender)
           {
               newSprite = Instantiate(currentIceBlenderPrefabs[blenderSegment], blender.position, Quaternion.identity) as Transform;
           }
           else
           {
               newSprite = Instantiate(currentBlenderPrefabs[blenderSegment], blender.position, Quaternion.identity) as Transform;
           }
            newSprite.name = "Sprite";
            newSprite.parent = blender.transform;
            newSprite.localScale = isWeb ? new Vector3(0.4f, 0.4f, 1) : new Vector3(0.7f, 0.7f, 1);
            blenderStatus = blenderSegment;

            // Segment 0, the last fifth, starts the cycling white pulse on the bar and plus
            // button, and the isActive guard keeps it from restarting. Any higher segment blanks
            // both overlays and stops their nodes.
            if(blenderSegment == 0)
            {
                if (!barWhite.isActive)
                {
                    barWhite.ActivateNode("start");
                    plusWhite.ActivateNode("start");
                    barWhite.isActive = true;
                }
            }
            else if (blenderStatus > 0)
            {
                barWhite.GetComponent<tk2dSlicedSprite>().color = Vector4.zero;
                plusWhiteObject.GetComponent<tk2dSprite>().color = Vector4.zero;

                barWhite.DeactivateAllNodes();
                plusWhite.DeactivateAllNodes();
                barWhite.isActive = false;
            }
        }
    }

    /// <summary>
    /// Blinks the bar once for each drop below the lowest move count seen. After bought moves, the
    /// stored value stays low: with 3 stored and 8 after buying, the counts 7 to 3 stay silent and
    /// 2 blinks.
    /// </summary>
    public void CheckBlinkingBarByMove(int move)
    {
        if (currentMove > move)
        {
            currentMove = move;
            bar.ActivateNode("start");
        }
    }

    /// <summary>
    /// Animates a purchased gain. It disables the plus button, then grows the tinted white strip
    /// from 0 to full by 0.03 per frame, taking 34 frames, while the timer text counts from the old
    /// value to the new one. It then fades the strip and re-enables the button, keeping
    /// isPlayingBonus true throughout so Update leaves the text and sparkle alone.
    /// </summary>
    public IEnumerator PlayBonusGameConstraint(int bonus)
    {
        if (plusButton != null)
        {
            plusButton.disabled = true;
        }

        isPlayingBonus = true;
        float whiteBarpercent = 0;
        float percent = 1;

        // The value before the purchase: 12 moves after adding 5 gives 7, and at whiteBarpercent
        // 0.5 the text shows floor(7 + 0.5 * 5) = 9.
        int baseConstraint = (int)GameScene.GameSceeneManager.GameConstraint - bonus;

        while (whiteBarpercent < percent)
        {
            if (!sparkleAnim.IsPlaying("noloop"))
            {
                sparkleAnim.Play("noloop");
            }

            whiteBarpercent += 0.03f;

            barWhite.GetComponent<tk2dSlicedSprite>().color = new Color(1, 1, 0, 0.5f);
            // The real bar keeps its eased width while the overlay, tinted half-transparent
            // yellow, sweeps across it.
            timeBar.dimensions = new Vector2(isWeb ? 50 + 110 * lastBarpercent : 20 + 210 * lastBarpercent, timeBar.dimensions.y);
            barWhite.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(isWeb ? 50 + 110 * whiteBarpercent : 20 + 210 * whiteBarpercent, barWhite.GetComponent<tk2dSlicedSprite>().dimensions.y);
            sparkle.localPosition = new Vector3(isWeb ? 97 * whiteBarpercent : 200 * whiteBarpercent, isWeb ? barWhite.GetComponent<tk2dSlicedSprite>().dimensions.y - 32 : barWhite.GetComponent<tk2dSlicedSprite>().dimensions.y - 50, -9);
 
            
            if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.Move)
            {
                timerText.text = Mathf.Floor(baseConstraint + (whiteBarpercent * (GameScene.GameSceeneManager.GameConstraint - baseConstraint))).ToString();
                timerText.Commit();
            }
            else  if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.TimeAttack)
            {
                float seconds = Mathf.Ceil(baseConstraint + (whiteBarpercent * (GameScene.GameSceeneManager.GameConstraint - baseConstraint)));
                if(seconds <= 0)
                {
                    seconds = 0;
                }

                float minutes = seconds / 60;
                timerText.text = string.Format("{0:00}:{1:00}", (int)minutes, (int)seconds % 60);
                timerText.Commit();
            }
            
            // Waits one frame per step of the sweep.
            yield return 0;
        }
        
        // Starting from alpha 0.5 and losing 0.1 per frame, the fade ends after about five frames.
        while (barWhite.GetComponent<tk2dSlicedSprite>().color.a > 0)
        {
            Color color = barWhite.GetComponent<tk2dSlicedSprite>().color;
            color.a -= 0.1f;
            barWhite.GetComponent<tk2dSlicedSprite>().color = color;
            yield return 0;
        }
        isPlayingBonus = false;

        if (plusButton != null)
        {
            plusButton.disabled = false;
        }
    }
}
