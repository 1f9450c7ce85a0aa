// The interactivity scene ("Interactivity", loaded additively by MatchFlowBehaviour.LoadInteractivity):
// - "MatchFlow": the match flow, the character model and card render managers, the interactivity
//   overlay (cards, probability wheel) and the card battle.
// - "Root_Interactivity": the football interactivity manager with its environment, the shared
//   objects (players, interactive canvas, the cutscene camera actor, the ball) and one game script
//   object per moment under "GameScripts": the passing plays (Pass, Catch, PassDefense, JumpBall)
//   with quarterback and receiver, the field goal, the pass knockdown, and the catch, field goal and
//   pass knockdown tutorials.
// Art is left out: renderers, meshes and texts are blank placeholders.
using Interactivity;
using SportsData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dalnevex.soccer;
using dortelor.tech;

/// <summary>
/// Builds the interactivity scene as two roots, each filled while inactive and then shown.
/// MatchFlow gets the match flow, the model and card render managers, the overlay and the card
/// battle. Root_Interactivity gets the manager, which takes the target prefab, the environment and
/// the shared canvas whose buttons call the manager's own methods. It also gets one game script
/// object per moment, each with its own camera, actors, pog and hints. The pass receiving builder
/// is reused for four moments, and only the Catch result is handed on to build a tutorial.
/// Positions share one field frame: the quarterback stands at the origin, the receiver 12 units
/// down the field, the height markers at 15 and the goal posts at 45, with every moment camera
/// behind the line at z -14.
/// </summary>
public static class InteractivityScene
{
    public static void Build()
    {
        // The target prefab is built before either root so it can be handed to the manager once
        // the manager exists.
        GameObject targetPrefab = MatchTargetPrefab.Build();
        // The return value is dropped. The skeleton prefab only has to exist before the model
        // manager added to MatchFlow below wakes, and that happens when MatchFlow is shown at the
        // end.
        CharacterModelPrefab.Build();

        // Both roots are filled inactive and shown at the end, so every script wakes with its
        // fields set, as a loaded scene does.
        GameObject flow = SceneBuild.Child(null, "MatchFlow");
        flow.SetActive(false);
        flow.AddComponent<MatchFlowBehaviour>();
        flow.AddComponent<CharacterModelManagerBehaviour>();
        // The card render manager gets its own camera and a model spot under MatchFlow, so it
        // wakes together with the flow that holds it.
        CardRenderManagerBehaviour render = flow.AddComponent<CardRenderManagerBehaviour>();
        render.RenderCamera = SceneBuild.Child<Camera>(flow, "CardRenderCamera");
        render.ModelSpot = SceneBuild.Child(flow, "ModelSpot").transform;
        // These are three square picture sizes, ordered smallest to largest: 64, 128 and 256
        // pixels a side.
        render.PictureSizesSD = new[] { new TextureManager.TextureDim(64, 64), new TextureManager.TextureDim(128, 128), new TextureManager.TextureDim(256, 256) };
        // The overlay and the card battle hang under MatchFlow, so they wake in the same
        // activation as MatchFlowBehaviour.
        BuildOverlay(flow);
        BuildCardBattle(flow);

        GameObject root = SceneBuild.Child(null, "Root_Interactivity");
        root.SetActive(false);
        // The manager is added first so the canvas builder can bind its buttons to this instance.
        FootballInteractivityManager manager = root.AddComponent<FootballInteractivityManager>();
        manager.TargetPrefab = targetPrefab;
        manager.EnvironmentFX = BuildEnvironment(root);

        GameObject shared = SceneBuild.Child(root, "SharedObjects");
        SceneBuild.Child(shared, "Players");
        BuildCanvas(shared, manager);
        GameObject actorCamera = SceneBuild.Child(SceneBuild.Child(shared, "GenericActors"), "Camera");
        // The bloom and depth of field component goes on the inner camera object, at
        // SharedObjects/GenericActors/Camera/Camera, and not on the actor object above it.
        SceneBuild.Child<Camera>(actorCamera, "Camera").gameObject.AddComponent<BloomAndDOF>();
        SceneBuild.Child<Ball>(shared, "Ball");

        GameObject scripts = SceneBuild.Child(root, "GameScripts");
        // Catch is built first and its script is passed straight to the catch tutorial builder.
        // Because of that, Catch is the only one of the four passing moments that gets a tutorial.
        BuildCatchTutorial(BuildPassReceiving(scripts, MatchFlowData.Moment.Catch));
        BuildPassReceiving(scripts, MatchFlowData.Moment.Pass);
        BuildPassReceiving(scripts, MatchFlowData.Moment.PassDefense);
        BuildPassReceiving(scripts, MatchFlowData.Moment.JumpBall);
        BuildFieldGoal(scripts);
        BuildPassKnockdown(scripts);

        // MatchFlow is shown before Root_Interactivity, so the flow's scripts wake first.
        flow.SetActive(true);
        root.SetActive(true);
    }

    static void BuildOverlay(GameObject parent)
    {
        GameObject go = SceneBuild.UI(parent, "InteractivityOverlay");
        go.AddComponent<Animator>();
        go.AddComponent<CanvasGroup>();
        // The overlay is added after the Animator and the CanvasGroup, so both are already on the
        // object when it is set up.
        InteractivityOverlay overlay = go.AddComponent<InteractivityOverlay>();
        overlay.InteractiveOverlayCamera = SceneBuild.Child<Camera>(go, "OverlayCamera");
        GameObject wheel = SceneBuild.UI(go, "ProbabilityWheel");
        GameObject fail = SceneBuild.UI(wheel, "FailWedge");
        fail.AddComponent<MeshFilter>();
        // Only the fail wedge is given a size (200 by 200). The success wedge keeps the default
        // size of a new UI object.
        fail.RectTransform().sizeDelta = new Vector2(200f, 200f);
        GameObject success = SceneBuild.UI(wheel, "SuccessWedge");
        success.AddComponent<MeshFilter>();
        SceneBuild.Set(overlay, "ProbabilityWheel", wheel);
        SceneBuild.Set(overlay, "WheelFailWedge", fail);
        SceneBuild.Set(overlay, "WheelSuccessWedge", success);
        SceneBuild.Set(overlay, "WheelArrow", SceneBuild.UI(wheel, "Arrow"));
        SceneBuild.Set(overlay, "ResultText", SceneBuild.UI<TextMeshProUGUI>(wheel, "ResultText"));
        // Each string names both the child object and the overlay field it fills. A string that
        // does not match the overlay's field name exactly breaks that assignment.
        foreach (string text in new[] { "scoreText", "timeText", "momentText", "playerName", "opponentName", "probabilityBoxText", "momentMessageText" })
        {
            SceneBuild.Set(overlay, text, SceneBuild.UI<TextMeshProUGUI>(go, text));
        }
        SceneBuild.Set(overlay, "playerCard", SceneBuild.UI<CardProxyPermanent>(go, "PlayerCard"));
        SceneBuild.Set(overlay, "opponentCard", SceneBuild.UI<CardProxyPermanent>(go, "OpponentCard"));
        GameObject intro = SceneBuild.UI(go, "IntroTarget");
        // The intro target carries a NetTrigger and is then stored on the overlay under
        // IntroTarget.
        intro.AddComponent<NetTrigger>();
        SceneBuild.Set(overlay, "IntroTarget", intro);
    }

    static void BuildCardBattle(GameObject parent)
    {
        GameObject go = SceneBuild.UI(parent, "CardBattle");
        go.AddComponent<Animator>();
        CardBattleFlow battle = go.AddComponent<CardBattleFlow>();
        battle.ResultText = SceneBuild.UI<TextMeshProUGUI>(go, "ResultText");
        battle.DiffText = SceneBuild.UI<TextMeshProUGUI>(go, "DiffText");
        // The battle's canvas rect is the battle object's own RectTransform and not a child's.
        battle.canvasRect = go.RectTransform();
    }

    static EnvironmentSetter BuildEnvironment(GameObject root)
    {
        GameObject go = SceneBuild.Child(root, "Environment");
        EnvironmentSetter setter = go.AddComponent<EnvironmentSetter>();
        // Exactly one environment setting is registered, named ClearSkies, and its settings
        // component lives on a child of the same name.
        EnvironmentSetter.EnvironmentSettingDef clear = new EnvironmentSetter.EnvironmentSettingDef();
        clear.Name = "ClearSkies";
        clear.Setting = SceneBuild.Child<EnvironmentSettings>(go, "ClearSkies");
        SceneBuild.Set(setter, "EnvironmentSettings", new[] { clear });
        RainFXController rain = SceneBuild.Child<RainFXController>(go, "Rain");
        // Each effect name yields two fields by suffix. For example, "Rain" fills RainContainer
        // with the container object and RainFX with the particle system's GameObject, not with the
        // component.
        foreach (string fx in new[] { "ScreenSplash", "Rain", "GroundSplash" })
        {
            GameObject container = SceneBuild.Child(rain.gameObject, fx + "Container");
            SceneBuild.Set(rain, fx + "Container", container);
            SceneBuild.Set(rain, fx + "FX", SceneBuild.Child<ParticleSystem>(container, fx + "FX").gameObject);
        }
        SceneBuild.Set(setter, "RainFX", rain);
        return setter;
    }

    /// <summary>
    /// The interactive canvas: timer, score and game info (with one pog per moment), touchdown and
    /// field goal banners, yards and wind, the pause menu and the tutorial dialog; its buttons call
    /// the manager.
    /// </summary>
    static void BuildCanvas(GameObject shared, FootballInteractivityManager manager)
    {
        GameObject go = SceneBuild.UI(shared, "InteractiveCanvas");
        // The canvas is filled while inactive and shown again at the end of this method, the same
        // pattern the two roots follow.
        go.SetActive(false);
        go.AddComponent<Animator>();
        go.AddComponent<BackButtonListener>();
        InteractivityCanvas canvas = go.AddComponent<InteractivityCanvas>();

        GameObject timer = SceneBuild.UI(go, "Timer");
        // The timer's text component sits on the timer object itself, so TimerUIScript writes to
        // the same GameObject.
        timer.AddComponent<TimerUIScript>().TimeText = timer.AddComponent<TextMeshProUGUI>();
        SceneBuild.Set(canvas, "Timer", timer);
        GameObject basic = SceneBuild.UI(go, "BasicScore");
        SceneBuild.UI<TextMeshProUGUI>(basic, "BasicScoreText");
        SceneBuild.Set(canvas, "BasicScore", basic);
        SceneBuild.UI<TextMeshProUGUI>(go, "TMPro_Touchdown");
        SceneBuild.UI(go, "BG_Touchdown");
        SceneBuild.Set(canvas, "LeftScoreText", SceneBuild.UI<TextMeshProUGUI>(go, "TouchdownLeftScore"));
        SceneBuild.Set(canvas, "RightScoreText", SceneBuild.UI<TextMeshProUGUI>(go, "TouchdownRightScore"));

        GameObject info = SceneBuild.UI(go, "GameInfo");
        info.AddComponent<CanvasGroup>();
        info.AddComponent<Animation>();
        SceneBuild.UI<TextMeshProUGUI>(SceneBuild.UI<CanvasGroup>(info, "TouchdownOverlay").gameObject, "OverlayText");
        foreach (string text in new[] { "GameTypeText", "PeriodText", "LeftScoreText", "RightScoreText" })
        {
            SceneBuild.UI<TextMeshProUGUI>(info, text);
        }
        SceneBuild.UI<Image>(info, "PlayerBallArrow");
        SceneBuild.UI<Image>(info, "OpponentBallArrow");
        SceneBuild.UI(info, "PlayerBall");
        SceneBuild.UI(info, "OpponentBall");
        SceneBuild.UI<CanvasGroup>(info, "GameBall");
        SceneBuild.UI(info, "pog_under");
        GameObject pogs = SceneBuild.UI(info, "Pogs");
        pogs.RectTransform().sizeDelta = new Vector2(450f, 40f);
        // The pogs are numbered from 1 to 8, pog1 to pog8, in a strip 450 wide. Each one holds an
        // ON image child above its base image.
        for (int i = 1; i <= 8; i++)
        {
            SceneBuild.UI<Image>(SceneBuild.UI<Image>(pogs, "pog" + i).gameObject, "ON");
        }

        GameObject touchdown = SceneBuild.UI(go, "NewTouchdown");
        touchdown.AddComponent<CanvasGroup>();
        foreach (string text in new[] { "PlayerScoreText", "OpponentScoreText", "TouchdownText" })
        {
            SceneBuild.UI<TextMeshProUGUI>(touchdown, text);
        }
        GameObject yards = SceneBuild.UI(go, "YardsIndicator");
        yards.AddComponent<CanvasGroup>();
        SceneBuild.UI<Image>(yards, "YardsImage");
        SceneBuild.Set(canvas, "YardsIndicatorText", SceneBuild.UI<TextMeshProUGUI>(yards, "YardsText"));
        WindIndicatorControl wind = SceneBuild.UI<WindIndicatorControl>(go, "WindIndicator");
        wind.gameObject.AddComponent<CanvasGroup>();
        // The wind arrow is the RectTransform of a child named Arrow under the wind indicator. The
        // arrow under the probability wheel is a separate object.
        wind.Arrow = SceneBuild.UI(wind.gameObject, "Arrow").RectTransform();
        SceneBuild.Set(canvas, "windUI", wind);
        SceneBuild.Set(canvas, "WindIndicatorText", SceneBuild.UI<TextMeshProUGUI>(wind.gameObject, "WindText"));
        SceneBuild.UI(go, "SkillGame");

        // ToggleInteractivityPauseIfAble returns a bool, which a persistent call cannot name.
        SceneBuild.UI<Button>(go, "PauseButton").onClick.AddListener(() => manager.ToggleInteractivityPauseIfAble());
        GameObject board = SceneBuild.UI(SceneBuild.UI(go, "PauseMenu"), "TitleBoard");
        GameObject pause = SceneBuild.UI(board, "PauseOptions");
        // Resume and Quit sit under PauseOptions, and Yes and No sit under QuitOptions. Both
        // groups hang off the same TitleBoard.
        Button(pause, "ResumeButton", manager.ToggleInteractivityPause);
        Button(pause, "QuitButton", manager.QuitOptionSelected);
        GameObject quit = SceneBuild.UI(board, "QuitOptions");
        Button(quit, "YesButton", manager.QuitConfirm);
        Button(quit, "NoButton", manager.QuitCancel);

        CanvasGroup tutorial = SceneBuild.UI<CanvasGroup>(go, "TutorialControls");
        SceneBuild.Set(canvas, "TutorialControls", tutorial);
        foreach (string text in new[] { "PraiseText", "InstructionText", "ContinueText" })
        {
            SceneBuild.UI<TextMeshProUGUI>(tutorial.gameObject, text);
        }
        // Both continue buttons call the same method, so either placement of the button advances
        // the tutorial.
        Button(tutorial.gameObject, "PracticeButton", manager.TutorialPractice);
        Button(tutorial.gameObject, "ContinueButton", manager.TutorialContinue);
        Button(tutorial.gameObject, "ContinueButtonCenter", manager.TutorialContinue);
        go.SetActive(true);
    }

    /// <summary>
    /// This helper adds a persistent listener, so it only takes methods with no return value. A
    /// method that returns something needs a plain AddListener lambda instead.
    /// </summary>
    static void Button(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
    {
        SceneBuild.UI<Button>(parent, name).onClick.AddPersistentListener(onClick);
    }

    /// <summary>
    /// A moment's camera (looking down the field from behind the line), with the ortho camera the
    /// quarterback draws the swipe trail through.
    /// </summary>
    static Camera BuildCamera(GameObject parent)
    {
        Camera camera = SceneBuild.Child<Camera>(parent, "Camera");
        // The camera sits 8 up and 14 behind the quarterback and looks at the receiver's spot (0,
        // 0, 12). That is a drop of 8 over 26 units down the field, about 17 degrees below level.
        camera.transform.position = new Vector3(0f, 8f, -14f);
        camera.transform.LookAt(new Vector3(0f, 0f, 12f));
        camera.gameObject.AddComponent<CameraTracking>();
        // The ortho camera is a child of the moment camera, so it moves with it.
        SceneBuild.Child<Camera>(camera.gameObject, "OrthoCamera").orthographic = true;
        return camera;
    }

    /// <summary>
    /// An actor: its script, animator and the model with the right hand mount the ball goes to.
    /// </summary>
    static T BuildActor<T>(GameObject parent, string name, Vector3 position) where T : GameActorScript
    {
        GameObject go = SceneBuild.Child(parent, name);
        // The position is set on the actor root, and the model with its skeleton is built beneath
        // it.
        go.transform.position = position;
        go.AddComponent<Animator>();
        GameObject model = SceneBuild.Child(go, "SoccerPlayer_model_combined");
        // The mount path SoccerPlayer_model_combined/skeleton/Rmount_JNT follows the same model
        // and skeleton naming as the character model prefab.
        SceneBuild.Child(SceneBuild.Child(model, "skeleton"), "Rmount_JNT");
        // The script is added last, once the animator and the model hierarchy are in place.
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The difficulty rings (one per level, easy to hard) and the hints of a moment.
    /// </summary>
    static void BuildPogAndHints(GameScript script)
    {
        GameObject pog = SceneBuild.Child(script.gameObject, "Pog");
        // Five rings, Ring0 to Ring4, are created before PogScript is added, so they already exist
        // under the pog when the script is attached.
        for (int i = 0; i < 5; i++)
        {
            SceneBuild.Child(pog, "Ring" + i);
        }
        pog.AddComponent<PogScript>();
        script.Pog = pog;
        script.Hints = SceneBuild.Child(script.gameObject, "Hints");
        // The user and opponent model mounts are plain empty transforms under the moment's object,
        // apart from the actors.
        script.UserModelMount = SceneBuild.Child(script.gameObject, "UserModelMount").transform;
        script.OpponentModelMount = SceneBuild.Child(script.gameObject, "OpponentModelMount").transform;
    }

    static QuarterbackScript BuildQuarterback(GameObject parent)
    {
        QuarterbackScript qb = BuildActor<QuarterbackScript>(parent, "Quarterback", Vector3.zero);
        qb.gameObject.AddComponent<BlendLookAt>();
        // The four height markers are children of the moment object and not of the quarterback.
        // All of them are at z 15, three units past the receiver, at heights 6, 3, 2 and 1 from
        // top to bottom.
        qb.maxHeightObject = SceneBuild.Child(parent, "MaxHeight");
        qb.maxHeightObject.transform.position = new Vector3(0f, 6f, 15f);
        qb.highHeightObject = SceneBuild.Child(parent, "HighHeight");
        qb.highHeightObject.transform.position = new Vector3(0f, 3f, 15f);
        qb.centreHeightObject = SceneBuild.Child(parent, "CentreHeight");
        qb.centreHeightObject.transform.position = new Vector3(0f, 2f, 15f);
        qb.bottomHeightObject = SceneBuild.Child(parent, "BottomHeight");
        qb.bottomHeightObject.transform.position = new Vector3(0f, 1f, 15f);
        // The throw clips: the swipe (or the throw's start) winds up, the pass throws.
        Animator animator = qb.GetComponent<Animator>();
        // These two steps chain Backpedal to Throw_Windup to Throw, both on the name to_Next.
        // Removing the first step leaves no path from Backpedal into the windup.
        Host.AddAnimatorTransition(animator, "Backpedal", "to_Next", "Throw_Windup");
        Host.AddAnimatorTransition(animator, "Throw_Windup", "to_Next", "Throw");
        return qb;
    }

    static PassReceiverScript BuildReceiver(GameObject parent, Vector3 position)
    {
        PassReceiverScript receiver = BuildActor<PassReceiverScript>(parent, "Receiver", position);
        // LookAtScript is added next to the receiver script on the same actor object.
        receiver.gameObject.AddComponent<LookAtScript>();
        return receiver;
    }

    static PassReceivingGameScript BuildPassReceiving(GameObject scripts, MatchFlowData.Moment moment)
    {
        // The moment object is named by the enum's ToString, so Catch becomes "Catch". Each moment
        // therefore needs its own distinct value to get a separate object.
        GameObject go = SceneBuild.Child(scripts, moment.ToString());
        PassReceivingGameScript script = go.AddComponent<PassReceivingGameScript>();
        // The camera is assigned by field name through SceneBuild.Set, while the quarterback and
        // the receiver below are assigned directly.
        SceneBuild.Set(script, "InteractivityCamera", BuildCamera(go));
        script.Quarterback = BuildQuarterback(go);
        script.Receiver = BuildReceiver(go, new Vector3(0f, 0f, 12f));
        BuildPogAndHints(script);
        return script;
    }

    static void BuildFieldGoal(GameObject scripts)
    {
        GameObject go = SceneBuild.Child(scripts, MatchFlowData.Moment.FieldGoal.ToString());
        FieldGoalGameScript script = go.AddComponent<FieldGoalGameScript>();
        SceneBuild.Set(script, "InteractivityCamera", BuildCamera(go));
        script.GoalPosts = SceneBuild.Child(go, "GoalPosts").transform;
        // The goal posts stand 45 down the field. The 180 degree turn about the vertical axis
        // points their forward axis back toward the kicker at the origin.
        script.GoalPosts.position = new Vector3(0f, 0f, 45f);
        script.GoalPosts.rotation = Quaternion.Euler(0f, 180f, 0f);
        // The trajectory predictor is a child of the field goal object and sits at that object's
        // origin.
        script.Predictor = SceneBuild.Child<TrajectoryPredictor3D>(go, "Predictor");
        BuildPogAndHints(script);

        GameObject tutorial = SceneBuild.Child(go, "FieldGoalTutorial");
        // The tutorial is filled while inactive and then switched on at the end, so its behaviour
        // has every field set by the time the scene is shown.
        tutorial.SetActive(false);
        tutorial.AddComponent<Animation>();
        FieldGoalTutorialBehaviour behaviour = tutorial.AddComponent<FieldGoalTutorialBehaviour>();
        SceneBuild.Set(behaviour, "GameScript", script);
        SceneBuild.Set(behaviour, "TutorialRoot", tutorial);
        SceneBuild.Set(behaviour, "TutorialCamera", SceneBuild.Child<Camera>(tutorial, "TutorialCamera"));
        SceneBuild.Set(behaviour, "SwingBarMask", SceneBuild.Child(tutorial, "SwingBarMask"));
        // The stored value is the mask's GameObject, not its MeshRenderer component.
        SceneBuild.Set(behaviour, "BackgroundMask", SceneBuild.Child<MeshRenderer>(tutorial, "BackgroundMask").gameObject);
        SceneBuild.Set(behaviour, "SwingBarTransform", SceneBuild.UI(tutorial, "SwingBar").RectTransform());
        GameObject canvas = SceneBuild.Child(tutorial, "TutorialCanvas");
        // The tutorial canvas stores its CanvasGroup, and the text change group is a child of that
        // canvas.
        SceneBuild.Set(behaviour, "TutorialCanvas", canvas.AddComponent<CanvasGroup>());
        SceneBuild.Set(behaviour, "TutorialTextChangeCanvas", SceneBuild.Child<CanvasGroup>(canvas, "TextChange"));
        foreach (string text in new[] { "TutorialActionText", "TutorialInfoText", "TutorialHintText" })
        {
            SceneBuild.Set(behaviour, text, SceneBuild.Child<TextMeshProUGUI>(canvas, text));
        }
        tutorial.SetActive(true);
    }

    static void BuildPassKnockdown(GameObject scripts)
    {
        GameObject go = SceneBuild.Child(scripts, MatchFlowData.Moment.PassKnockDown.ToString());
        PassKnockdownGameScript script = go.AddComponent<PassKnockdownGameScript>();
        SceneBuild.Set(script, "InteractivityCamera", BuildCamera(go));
        script.Quarterback = BuildQuarterback(go);
        script.Receiver = BuildReceiver(go, new Vector3(0f, 0f, 12f));
        // The defender stands at (-3, 0, 10), three units to the side of the receiver and two
        // short of him. It is built with the base actor script and not a dedicated defender
        // script.
        script.Player = BuildActor<GameActorScript>(go, "Defender", new Vector3(-3f, 0f, 10f));
        BuildPogAndHints(script);

        GameObject tutorial = SceneBuild.Child(go, "PassKnockdownTutorial");
        tutorial.SetActive(false);
        tutorial.AddComponent<Animation>();
        // The knockdown tutorial uses the same inactive fill pattern as the field goal tutorial,
        // with its game script and root assigned by field name.
        PassKnockdownTutorialBehaviour behaviour = tutorial.AddComponent<PassKnockdownTutorialBehaviour>();
        SceneBuild.Set(behaviour, "GameScript", script);
        SceneBuild.Set(behaviour, "TutorialRoot", tutorial);
        SceneBuild.Child<Camera>(tutorial, "TutorialCamera");
        GameObject arrow = SceneBuild.Child(tutorial, "locator_SaveArrow");
        GameObject shadow = SceneBuild.Child(tutorial, "locator_SaveArrow_Shadow");
        // Each line mesh gets a shadow twin with the "_Shadow" suffix under the shadow locator.
        // For example, Line_Arrow is paired with Line_Arrow_Shadow.
        foreach (string line in new[] { "Line_Arrow", "Line_Dashed", "Line_Solid" })
        {
            SceneBuild.Child<MeshRenderer>(arrow, line);
            SceneBuild.Child<MeshRenderer>(shadow, line + "_Shadow");
        }
        SceneBuild.Child<MeshRenderer>(tutorial, "Save Mask");
        SceneBuild.Child(tutorial, "BallMask");
        SceneBuild.Child(tutorial, "ArrowMask");
        GameObject canvas = SceneBuild.Child(tutorial, "TutorialCanvas");
        canvas.AddComponent<CanvasGroup>();
        // The three tutorial texts are set directly on public fields, in order Text1 to Text3.
        behaviour.TutorialText1 = SceneBuild.Child<TextMeshProUGUI>(canvas, "Text1");
        behaviour.TutorialText2 = SceneBuild.Child<TextMeshProUGUI>(canvas, "Text2");
        behaviour.TutorialText3 = SceneBuild.Child<TextMeshProUGUI>(canvas, "Text3");
        tutorial.SetActive(true);
    }

    static void BuildCatchTutorial(PassReceivingGameScript script)
    {
        // The catch tutorial hangs under the Catch moment's own object, so it is shown and hidden
        // together with that moment.
        GameObject tutorial = SceneBuild.Child(script.gameObject, "CatchTutorial");
        tutorial.SetActive(false);
        tutorial.AddComponent<Animation>();
        CatchTutorialBehaviour behaviour = tutorial.AddComponent<CatchTutorialBehaviour>();
        SceneBuild.Set(behaviour, "GameScript", script);
        SceneBuild.Set(behaviour, "TutorialRoot", tutorial);
        SceneBuild.Child<Camera>(tutorial, "TutorialCamera");
        SceneBuild.Child<MeshRenderer>(tutorial, "Shot Mask");
        SceneBuild.Child(tutorial, "TargetMask");
        GameObject canvas = SceneBuild.Child(tutorial, "TutorialCanvas");
        canvas.AddComponent<CanvasGroup>();
        // The catch tutorial takes only two texts, where the knockdown tutorial takes three.
        behaviour.TutorialText1 = SceneBuild.Child<TextMeshProUGUI>(canvas, "Text1");
        behaviour.TutorialText2 = SceneBuild.Child<TextMeshProUGUI>(canvas, "Text2");
        tutorial.SetActive(true);
    }
}
