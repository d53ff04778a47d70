/*
 * Frames the gameplay view with a Spine-animated overlay. Each frame it renders the in-game camera
 * into a screen-sized RenderTexture shown on GameplayMeshRenderer, scales the frame and the
 * gameplay quad to the main camera's view, and pins four character objects to skeleton bones.
 * Update does the sizing and animation timing. LateUpdate then repositions the quad and pushes
 * mask and post-effect values to its material. State changes go through
 * ChangeRaltenexOverlayState, which picks a transition animation from the current animation name;
 * HandleAnimEnd chains a transition such as menu_to_game into its resting animation, and the
 * public GoTo coroutines wait for that resting name.
 */
using System.Collections;
using UnityEngine;
using dorvino.code.engine;

public class RaltenexOverlayUtilities : MonoBehaviour
{
    public GameObject RaltenexOverlay;
    public MeshRenderer GameplayMeshRenderer;
    
    [Header("Video Player")]
    public dorvino.code.game.ui.utils.DorvinoVideoPlayer cutscenesPlayer;
    
    [Header("Screen Bones")]
    public GameObject ScreenCornerBottomRight;
    public GameObject ScreenCornerTopLeft;


    [Header("Pool bones")] 
    public GameObject LeftMargin;
    public GameObject RightMargin;
    public GameObject TopMargin;
    public GameObject BottomMargin;
    
    [Header("Raltenex bones")]
    public GameObject RaltenexBone1;
    public GameObject RaltenexBone2;
    public GameObject RaltenexBone3;
    public GameObject BabaDorvinoBone;
    public GameObject RootBone;

    [Header("Raltenex")]
    public GameObject Raltenex1;
    public GameObject Raltenex2;
    public GameObject Raltenex3;
    public GameObject BabaDorvino;

    /// <summary>
    /// Starts as Unknown, so the first ChangeRaltenexOverlayState call with any other state passes
    /// its same-state guard.
    /// </summary>
    public RaltenexOverlayState RaltenexOverlayCurrentState = RaltenexOverlayState.RaltenexOverlayStateUnknown;

    /// <summary>
    /// Created and replaced only by UpdateForNewResolution; it stays null until the first Update.
    /// </summary>
    private RenderTexture RenderTextureGameplay;
    private MeshRenderer raltenexRenderer;
    private Spine.Unity.SkeletonAnimation skelAnim;

    bool isCutscenePlaying;

    private LoadingHintsDisplay loadingHints;

    /// <summary>
    /// Starting at zero makes the first UpdateForNewResolution see a changed resolution and build
    /// the render texture.
    /// </summary>
    private Vector2 currentResolution = Vector2.zero;

    /// <summary>
    /// Spine duration in seconds of the animation most recently started by TriggerAnimation;
    /// UpdateAnimationTimers divides by it.
    /// </summary>
    private float currentAnimationDuration;
    /// <summary>
    /// Ranges from 0 to 1 and is sent to the shader at half strength; it starts at 1, so
    /// post-effects sit at 0.5 before any animation runs.
    /// </summary>
    private float animationProgress = 1f;
    /// <summary>
    /// Accumulates elapsed UI seconds since the last TriggerAnimation.
    /// </summary>
    private float animationTimeScale;

    /// <summary>
    /// Either 1 or 0, set by the EnableMask and DisableMask Spine events and sent to the shader as
    /// _ShowMask.
    /// </summary>
    private float showMask = 1f;
    private bool isDuringAnimation;

    private string currentAnimationName;
    
    /// <summary>
    /// Decides whether BabaDorvino is activated when animations start or end; GoToDialogueRoutine
    /// and GoToTitleRoutine set it.
    /// </summary>
    private bool AddBabaDorvino = true;

    private const string UniqueName = "raltenex_overlay_utilities";
    private const uint NewPlayerSpawnedEventId = DorvinoEvents.NewPlayerSpawned;
    private const uint CloseCutsceneEventId = DorvinoEvents.HideZaldezoUI;
    /// <summary>
    /// Created once in Start and passed to ProcessPersistentEvents on every Update.
    /// </summary>
    private dorvino.code.engine.systems.DorvinoBusSystem.FrameEventCallback OnNewPlayerSpawned_cb;
    public float AllowedDistanceToCamera = 1f;

    private void Start()
    {
        OnNewPlayerSpawned_cb = OnNewPlayerSpawned;
        skelAnim = RaltenexOverlay.GetComponent<Spine.Unity.SkeletonAnimation>();
        raltenexRenderer = RaltenexOverlay.GetComponent<MeshRenderer>();
        loadingHints = GetComponent<LoadingHintsDisplay>();
        
        // Seeds the name from the skeleton's initial animation, so the first state change picks
        // its transition from the real starting pose.
        currentAnimationName = skelAnim.AnimationName;
        skelAnim.state.Event += HandleSpineEvent;
        skelAnim.state.Complete += HandleAnimEnd;
        skelAnim.state.Start += HandleAnimStart;

        Vector2 ScreenBottomRight = (Vector2)ScreenCornerBottomRight.transform.position;
        Vector2 ScreenTopLeft = (Vector2)ScreenCornerTopLeft.transform.position;
        Vector2 ScreenCenter = new Vector2((ScreenBottomRight.x + ScreenTopLeft.x) / 2.0f, (ScreenBottomRight.y + ScreenTopLeft.y) / 2.0f);

        // Shifts the object up by the amount its pivot lies above the screen-bone centre: pivot y
        // 2 and centre y 1 give an offset of 1 and a new y of 3.
        float positionOffset = transform.position.y - ScreenCenter.y;
        
        transform.position = new Vector2(transform.position.x, transform.position.y + positionOffset);
    }
    
    private void Update()
    {
        // The order matters. The render texture and base quad scale must exist before
        // AdjustGameplayAreaSize rescales the quad. AdjustRaltenexSize must run before
        // UpdateCharactersPositionAndScale, because character scales multiply the frame's scale.
        UpdateForNewResolution();
        AdjustRaltenexSize();
        AdjustGameplayAreaSize();
        UpdateAnimationTimers();
        UpdateCharactersPositionAndScale();

        if (dorvino.code.game.utils.Globals.Instance)
        {
            // Polls the bus for NewPlayerSpawned under this component's name; the callback
            // recentres the gameplay quad on screen.
            dorvino.code.game.utils.Globals.Instance.Events.ProcessPersistentEvents(NewPlayerSpawnedEventId, UniqueName, OnNewPlayerSpawned_cb);
        }
    }

    /// <summary>
    /// Runs after every Update, so positioning and shader values use this frame's scales.
    /// </summary>
    private void LateUpdate()
    {
        UpdateGameplayAreaPosition(false);
        UpdateRaltenexShaderParameters();
    }

    /// <summary>
    /// Converts the four pool-margin bones into 0-to-1 coordinates inside the gameplay quad's world
    /// bounds. For a quad centred at (0,0) with extents (5,3), the minimum is (-5,-3) and the size
    /// is (10,6). A left margin at x -4 then gives a mask minimum x of (-4+5)/10 = 0.1.
    /// </summary>
    private void UpdateRaltenexShaderParameters()
    {
        // Gameplay camera mask   
        Vector2 raltenexMin = (GameplayMeshRenderer.transform.position.x - GameplayMeshRenderer.bounds.extents.x) *
            Vector2.right +
            (GameplayMeshRenderer.transform.position.y -
             GameplayMeshRenderer.bounds.extents.y) * Vector2.up;
                    
        Vector2 raltenexSize = GameplayMeshRenderer.bounds.extents * 2.0f;
        Vector2 gameplayMin = (LeftMargin.transform.position.x  - raltenexMin.x) / raltenexSize.x *
            Vector2.right +
            (BottomMargin.transform.position.y - raltenexMin.y)/ raltenexSize.y * Vector2.up;
                    
        Vector2 gameplayMax = (RightMargin.transform.position.x - raltenexMin.x) / raltenexSize.x *
            Vector2.right +
            (TopMargin.transform.position.y - raltenexMin.y)/ raltenexSize.y * Vector2.up;

        GameplayMeshRenderer.material.SetVector("_MaskMin", gameplayMin);
        GameplayMeshRenderer.material.SetVector("_MaskMax", gameplayMax);
        // Post-effect intensity runs from 0 to 0.5 as animationProgress goes from 0 to 1.
        GameplayMeshRenderer.material.SetFloat("_PostEffectsIntensity", animationProgress * 0.5f);
        GameplayMeshRenderer.material.SetFloat("_ShowMask", showMask);
        
        // Marks the margin bones in red, the quad corners in green and the screen bones in yellow.
        DorvinoDebug.DrawCircle(LeftMargin.transform.position, 0.3f, Color.red);      
        DorvinoDebug.DrawCircle(RightMargin.transform.position, 0.3f, Color.red);      
        DorvinoDebug.DrawCircle(TopMargin.transform.position, 0.3f, Color.red);      
        DorvinoDebug.DrawCircle(BottomMargin.transform.position, 0.3f, Color.red);
        
        DorvinoDebug.DrawCircle(raltenexMin, 0.3f, Color.green);      
        DorvinoDebug.DrawCircle(raltenexMin + raltenexSize, 0.3f, Color.green);           

        DorvinoDebug.DrawCircle(ScreenCornerBottomRight.transform.position, 0.3f, Color.yellow);      
        DorvinoDebug.DrawCircle(ScreenCornerTopLeft.transform.position, 0.3f, Color.yellow);      
    }

    /// <summary>
    /// Rescales the frame so the rectangle between the two screen-corner bones matches the main
    /// camera's visible width and height. Vector2.Distance drops the z of the viewport points.
    /// </summary>
    private void AdjustRaltenexSize()
    {
        Vector3 windowPositionBottomLeft = Camera.main.ViewportToWorldPoint(new Vector2(0,0));
        Vector3 windowPositionBottomRight = Camera.main.ViewportToWorldPoint(new Vector2(1,0));
        Vector3 windowPositionTopLeft = Camera.main.ViewportToWorldPoint(new Vector2(0,1));

        // Calculate the distance between the bottom left and bottom right corners
        float windowWidth = Vector2.Distance(windowPositionBottomLeft, windowPositionBottomRight);

        // Calculate the distance between the bottom left and top left corners
        float windowHeight = Vector2.Distance(windowPositionBottomLeft, windowPositionTopLeft);

        float newWidthScaleFactor, newHeightScaleFactor;

        Vector2 raltenexMin = (Vector2)ScreenCornerBottomRight.transform.position;
        Vector2 raltenexMax = (Vector2)ScreenCornerTopLeft.transform.position;

        float raltenexWidth = Mathf.Abs(raltenexMin.x - raltenexMax.x);
        float raltenexHeight = Mathf.Abs(raltenexMax.y - raltenexMin.y);

        // Scales by the larger window-to-rectangle ratio, keeping the frame's aspect. For example,
        // a 20x10 window with a 10x10 rectangle gives ratios 2 and 1, so the width branch is taken
        // and x scale 1 becomes 2.
        if (windowWidth / raltenexWidth > windowHeight / raltenexHeight)
        {
            newWidthScaleFactor = raltenexRenderer.transform.localScale.x * windowWidth / raltenexWidth;
            // Dividing by the old x/y ratio keeps the aspect: an old scale of (2,1) with a new
            // width of 4 gives a height of 4 / (2/1) = 2.
            newHeightScaleFactor = newWidthScaleFactor / (raltenexRenderer.transform.localScale.x / raltenexRenderer.transform.localScale.y);
        }
        else
        {
            newHeightScaleFactor = raltenexRenderer.transform.localScale.y * windowHeight / raltenexHeight;
            newWidthScaleFactor = newHeightScaleFactor * (raltenexRenderer.transform.localScale.x / raltenexRenderer.transform.localScale.y);
        }

        // Assigning a Vector2 sets the z scale to 0.
        raltenexRenderer.transform.localScale = new Vector2(newWidthScaleFactor,newHeightScaleFactor);
    }

    /// <summary>
    /// Makes the quad's world width equal the distance between the left and right margin bones,
    /// kept within the screen width, with its aspect held. Example: scale x 8, bounds width 16 and
    /// a target of 12 give a new x scale of 8 * 12 / 16 = 6.
    /// </summary>
    private void AdjustGameplayAreaSize()
    {
        Vector3 worldPointBottomLeftScreen = Camera.main.ViewportToWorldPoint(new Vector2(0,0)); 
        Vector3 worldPointBottomRightScreen = Camera.main.ViewportToWorldPoint(new Vector2(1,0));
        
        float screenWidth = Vector2.Distance(worldPointBottomLeftScreen, worldPointBottomRightScreen);
        float gameplayAreaWidth = Vector2.Distance(LeftMargin.transform.position, RightMargin.transform.position);

        gameplayAreaWidth = Mathf.Clamp(gameplayAreaWidth, 0.0f, screenWidth);

        float newWidthScaleFactor;
        newWidthScaleFactor = GameplayMeshRenderer.transform.localScale.x * gameplayAreaWidth / GameplayMeshRenderer.bounds.size.x;
            
        float newHeightScaleFactor = newWidthScaleFactor / (GameplayMeshRenderer.transform.localScale.x / GameplayMeshRenderer.transform.localScale.y);

        GameplayMeshRenderer.gameObject.transform.localScale = new Vector2(newWidthScaleFactor, newHeightScaleFactor);
    }

    /// <summary>
    /// Reassigns the camera target every frame, when Globals exists, so the in-game camera keeps
    /// rendering into the current texture. A new texture is built only when the pixel size changes.
    /// </summary>
    private void UpdateForNewResolution()
    {
        if (dorvino.code.game.utils.Globals.Instance) dorvino.code.game.utils.Globals.Instance.InGameCamera.targetTexture = RenderTextureGameplay;

        if (currentResolution.x != Screen.width || currentResolution.y != Screen.height)
        {
            currentResolution.x = Screen.width;
            currentResolution.y = Screen.height;

            if (RenderTextureGameplay != null)
            {
                // The old texture is detached from the camera and the material before it is
                // released and destroyed.
                dorvino.code.game.utils.Globals.Instance.InGameCamera.targetTexture = null;
                GameplayMeshRenderer.material.mainTexture = null;

                RenderTextureGameplay.Release();
                DestroyImmediate(RenderTextureGameplay);
                RenderTextureGameplay = null;
            }
            
            // A depth of 0 creates the texture without a depth buffer, at the screen's pixel size.
            RenderTextureGameplay = new RenderTexture((int)currentResolution.x, (int)currentResolution.y, 0);
            GameplayMeshRenderer.material.mainTexture = RenderTextureGameplay;

            float gameplayWidth = Vector2.Distance(LeftMargin.transform.position, RightMargin.transform.position);
            // The height follows the screen aspect: margins 10 apart on a 1920x1080 screen give a
            // scale of (10, 5.625).
            float gameplayHeight = gameplayWidth * (currentResolution.y / currentResolution.x);
            GameplayMeshRenderer.transform.localScale = new Vector2(gameplayWidth, gameplayHeight);

            UpdateGameplayAreaPosition(true);
        }
    }

    /// <summary>
    /// With true, the quad snaps to the centre of the main camera. With false, three clamps run in
    /// order, and each later one overrides the earlier, so the camera-bottom rule wins over the
    /// pool rule when they conflict.
    /// </summary>
    private void UpdateGameplayAreaPosition(bool forceReposition)
    {
        if (forceReposition)
        {
            // Center gameplay area to the screen
            Vector3 screenCenter = Camera.main.ViewportToWorldPoint(new Vector2(0.5f, 0.5f));
            GameplayMeshRenderer.transform.position = screenCenter;
        }
        else
        {
            KeepGameplayAreaInPoolCenter();
            KeepGameplayAreaCoveringThePool();
            KeepGameplayAreaOnScreen();
        }
    }

    /// <summary>
    /// Sets y to the midpoint of the top and bottom margins plus the vertical offset from the
    /// in-game camera to the first player, capped at the main camera's y. Margins at 10 and -10, a
    /// camera 3 above the player and the main camera at 2 give 2.
    /// </summary>
    private void KeepGameplayAreaInPoolCenter()
    {
        // Keep gameplay area in the pool center so that you can always see your character
        float distance = 0.0f;

        // Only the first player counts, and the offset stays 0 when Globals, the game state or
        // players are absent or the list is empty.
        if (dorvino.code.game.utils.Globals.Instance != null && dorvino.code.game.utils.Globals.Instance.CurentGameState != null && dorvino.code.game.utils.Globals.Instance.CurentGameState.Players != null)
            if (dorvino.code.game.utils.Globals.Instance.CurentGameState.Players.Count > 0)
                distance = dorvino.code.game.utils.Globals.Instance.InGameCamera.transform.position.y - dorvino.code.game.utils.Globals.Instance.CurentGameState.Players[0].transform.position.y;
        
        float poolCenterHeight = (TopMargin.transform.position.y + BottomMargin.transform.position.y) / 2 + distance;
        poolCenterHeight = poolCenterHeight > Camera.main.transform.position.y ? Camera.main.transform.position.y : poolCenterHeight;

        GameplayMeshRenderer.transform.position = new Vector2(GameplayMeshRenderer.transform.position.x, poolCenterHeight);
    }
    
    /// <summary>
    /// Raises the quad when its bottom edge (centre y minus extents) falls below the bottom of the
    /// main camera's view.
    /// </summary>
    private void KeepGameplayAreaOnScreen()
    {
        // Keep the gameplay area height in relation to the screen bottom edge
        Vector2 BottomLeftCameraCornerPosition = Camera.main.ViewportToWorldPoint(new Vector2(0, 0));
        Vector2 TopRightCameraCornerPosition = Camera.main.ViewportToWorldPoint(new Vector2(1, 1));

        if (GameplayMeshRenderer.transform.position.y - GameplayMeshRenderer.bounds.extents.y < BottomLeftCameraCornerPosition.y)
        {
            GameplayMeshRenderer.transform.position = new Vector2(GameplayMeshRenderer.transform.position.x, BottomLeftCameraCornerPosition.y + GameplayMeshRenderer.bounds.extents.y);   
        }
    }
    
    /// <summary>
    /// Lowers the quad when its bottom edge sits above BottomMargin, so the bottom of the pool
    /// stays covered.
    /// </summary>
    private void KeepGameplayAreaCoveringThePool()
    {
        if (GameplayMeshRenderer.transform.position.y - GameplayMeshRenderer.bounds.extents.y > BottomMargin.transform.position.y)
        {
            GameplayMeshRenderer.transform.position = new Vector2(GameplayMeshRenderer.transform.position.x, BottomMargin.transform.position.y + GameplayMeshRenderer.bounds.extents.y);   
        }
    }

    /// <summary>
    /// Copies bone world positions to the characters each frame. Each scale is the frame's scale
    /// times the bone's x scale, the root's x scale and a constant: 0.7 for the three Raltenex
    /// objects and 3.2 for BabaDorvino. A frame scale of (2,2), bone 1 and root 0.5 give (0.7,0.7).
    /// </summary>
    private void UpdateCharactersPositionAndScale()
    {
        Raltenex1.transform.position = RaltenexBone1.transform.position;
        Raltenex2.transform.position = RaltenexBone2.transform.position;
        Raltenex3.transform.position = RaltenexBone3.transform.position;
        BabaDorvino.transform.position = BabaDorvinoBone.transform.position;

        Raltenex1.transform.localScale = raltenexRenderer.transform.localScale * RaltenexBone1.transform.localScale.x * RootBone.transform.localScale.x * 0.7f;
        Raltenex2.transform.localScale = raltenexRenderer.transform.localScale * RaltenexBone2.transform.localScale.x * RootBone.transform.localScale.x * 0.7f;
        Raltenex3.transform.localScale = raltenexRenderer.transform.localScale * RaltenexBone3.transform.localScale.x * RootBone.transform.localScale.x * 0.7f;
        BabaDorvino.transform.localScale = raltenexRenderer.transform.localScale * BabaDorvinoBone.transform.localScale.x * RootBone.transform.localScale.x * 3.2f;
    }

    /// <summary>
    /// Plays on track 0 and restarts the progress timer. The name must exist in the skeleton data,
    /// because its duration is read from the lookup.
    /// </summary>
    private void TriggerAnimation(string AnimationName, bool loop = false)
    {
        currentAnimationName = AnimationName;
        skelAnim.state.SetAnimation(0, AnimationName, loop);
        currentAnimationDuration = skelAnim.skeletonDataAsset.GetSkeletonData(true).FindAnimation(AnimationName).duration;
        animationTimeScale = 0.0f;
        isDuringAnimation = true;
    }

    /// <summary>
    /// Progress counts up while the overlay is on screen and down from 1 in the Game state. With a
    /// 2 s animation and 0.5 s elapsed, it is 0.25 on screen and 0.75 in Game.
    /// </summary>
    private void UpdateAnimationTimers()
    {
        if (isDuringAnimation)
        {
            animationTimeScale += dorvino.code.game.utils.DorvinoTime.GetElapsedUITime();

            if (RaltenexOverlayIsOnScreen())
            {
                animationProgress = animationTimeScale / currentAnimationDuration;
                
            }
            else
            {
                animationProgress = 1.0f - (animationTimeScale / currentAnimationDuration);
            }
            
            animationProgress = Mathf.Clamp(animationProgress, 0.0f, 1.0f);
            // The timer stops once progress is clamped to either end, whether or not the animation
            // itself has finished or loops.
            isDuringAnimation = animationProgress < 1.0f && animationProgress > 0.0f;
        }
    }

    /// <summary>
    /// Waits until HandleAnimEnd has chained into the looping loading animation, then shows a hint.
    /// If the state is already Loading, the change is ignored and the wait ends once the name is
    /// "loading".
    /// </summary>
    public IEnumerator GoToLoadingRoutine()
    {
        ChangeRaltenexOverlayState(RaltenexOverlayState.RaltenexOverlayStateLoading);

        yield return new WaitWhile(() => currentAnimationName != "loading" );

        loadingHints.ShowHint();
    }

    public IEnumerator GoToMenuRoutine()
    {
        ChangeRaltenexOverlayState(RaltenexOverlayState.RaltenexOverlayStateMenu);

        yield return new WaitWhile(() => currentAnimationName != "menu");
    }

    public IEnumerator GoToGameRoutine()
    {
        ChangeRaltenexOverlayState(RaltenexOverlayState.RaltenexOverlayStateGame);

        yield return new WaitWhile(() => currentAnimationName != "game");
    }

    /// <summary>
    /// The parameter shadows the field. It is stored before the state change so HandleAnimStart and
    /// HandleAnimEnd see it.
    /// </summary>
    public IEnumerator GoToDialogueRoutine(bool AddBabaDorvino = true)
    {
        this.AddBabaDorvino = AddBabaDorvino;

        ChangeRaltenexOverlayState(RaltenexOverlayState.RaltenexOverlayStateStory);

        yield return new WaitWhile(() => currentAnimationName != "idle");
    }

    /// <summary>
    /// GoToTitleMode starts "title" directly, so the wait is already satisfied unless the state was
    /// already title.
    /// </summary>
    public IEnumerator GoToTitleRoutine()
    {
        AddBabaDorvino = true;

        ChangeRaltenexOverlayState(RaltenexOverlayState.RaltenexOverlatStateTitle);

        yield return new WaitWhile(() => currentAnimationName != "title");
    }
    
    /// <summary>
    /// Only Menu, Game, Loading and Story are dispatched; Title and Unknown do nothing. Story uses
    /// the default of adding BabaDorvino.
    /// </summary>
    public IEnumerator GoToState(RaltenexOverlayState newState)
    {
        switch (newState)
        {
            case RaltenexOverlayState.RaltenexOverlayStateMenu:
                yield return GoToMenuRoutine();
                break;
            
            case RaltenexOverlayState.RaltenexOverlayStateGame:
                yield return GoToGameRoutine();
                break;
            
            case RaltenexOverlayState.RaltenexOverlayStateLoading:
                yield return GoToLoadingRoutine();
                break;
            
            case RaltenexOverlayState.RaltenexOverlayStateStory:
                yield return GoToDialogueRoutine();
                break;
        }
    }

    /// <summary>
    /// Because Contains matches a transition's target, an in-progress transition such as
    /// idle_to_menu is treated as if already at menu. Any name matching none of the branches, such
    /// as title, falls back to game_to_idle.
    /// </summary>
    private void GoToStoryMode()
    {
        if (currentAnimationName.Contains("to_menu") || currentAnimationName == "menu")
        {
            TriggerAnimation("menu_to_idle");
        }
        else if (currentAnimationName.Contains("to_game") || currentAnimationName == "game")
        {
            TriggerAnimation("game_to_idle");
        }
        else if (currentAnimationName.Contains("to_loading") || currentAnimationName == "loading")
        {
            TriggerAnimation("loading_to_idle");
        }
        else
        {
            TriggerAnimation("game_to_idle");
        }
    }

    /// <summary>
    /// Same matching as GoToStoryMode, with an extra title branch and a fallback of
    /// game_to_loading.
    /// </summary>
    private void GoToLoadingMode()
    {
        if (currentAnimationName.Contains("to_title") || currentAnimationName == "title")
        {
            TriggerAnimation("title_to_loading");
        }
        else if (currentAnimationName.Contains("to_menu") || currentAnimationName == "menu")
        {
            TriggerAnimation("menu_to_loading");
        }
        else if (currentAnimationName.Contains("to_game") || currentAnimationName == "game")
        {
            TriggerAnimation("game_to_loading");
        }
        else if (currentAnimationName.Contains("to_idle") || currentAnimationName == "idle")
        {
            TriggerAnimation("idle_to_loading");
        }
        else
        {
            TriggerAnimation("game_to_loading");
        }
    }

    private void GoToTitleMode()
    {
        TriggerAnimation("title");
    }

    /// <summary>
    /// There is no title branch, so from title this uses the game_to_menu fallback.
    /// </summary>
    private void GoToMenuMode()
    {
        if (currentAnimationName.Contains("to_game") || currentAnimationName == "game")
        {
            TriggerAnimation("game_to_menu");
        }
        else if (currentAnimationName.Contains("to_idle") || currentAnimationName == "idle")
        {
            TriggerAnimation("idle_to_menu");
        }
        else if (currentAnimationName.Contains("to_loading")  || currentAnimationName == "loading")
        {
            TriggerAnimation("loading_to_menu");
        }
        else
        {
            TriggerAnimation("game_to_menu");
        }

    }

    private void GoToGameMode()
    {
        if (currentAnimationName.Contains("to_menu") || currentAnimationName == "menu")
        {
            TriggerAnimation("menu_to_game");
        }
        else if (currentAnimationName.Contains("to_idle") || currentAnimationName == "idle")
        {
            TriggerAnimation("idle_to_game");
        }
        else if (currentAnimationName.Contains("to_loading") || currentAnimationName == "loading")
        {
            TriggerAnimation("loading_to_game");
        }
        else
        {
            TriggerAnimation("menu_to_game");
        }
    }

    /// <summary>
    /// Repeating the current state returns early, so the running animation is not restarted. Each
    /// state except Game posts the HideZaldezoUI persistent event. Loading leaves the hints alone
    /// because GoToLoadingRoutine shows one afterwards.
    /// </summary>
    private void ChangeRaltenexOverlayState(RaltenexOverlayState newState)
    {
        if (RaltenexOverlayCurrentState == newState)
        {
            return;
        }
        
        RaltenexOverlayCurrentState = newState;

        switch (RaltenexOverlayCurrentState)
        {
            case RaltenexOverlayState.RaltenexOverlayStateGame:
                loadingHints.Hide();
                GoToGameMode();
                break;
            
            case RaltenexOverlayState.RaltenexOverlayStateStory:
                
                if (dorvino.code.game.utils.Globals.Instance)
                {
                    dorvino.code.game.utils.Globals.Instance.Events.PostPersistentEvent(CloseCutsceneEventId, null);
                }
                
                loadingHints.Hide();
                GoToStoryMode();
                break;
            
            case RaltenexOverlayState.RaltenexOverlayStateLoading:

                if (dorvino.code.game.utils.Globals.Instance)
                {
                    dorvino.code.game.utils.Globals.Instance.Events.PostPersistentEvent(CloseCutsceneEventId, null);
                }
                
                GoToLoadingMode();
                break;
            
            case RaltenexOverlayState.RaltenexOverlayStateMenu:

                if (dorvino.code.game.utils.Globals.Instance)
                {
                    dorvino.code.game.utils.Globals.Instance.Events.PostPersistentEvent(CloseCutsceneEventId, null);
                }
                
                loadingHints.Hide();
                GoToMenuMode();
                break;
            
            case RaltenexOverlayState.RaltenexOverlatStateTitle:

                if (dorvino.code.game.utils.Globals.Instance)
                {
                    dorvino.code.game.utils.Globals.Instance.Events.PostPersistentEvent(CloseCutsceneEventId, null);
                }
                
                loadingHints.Hide();
                GoToTitleMode();
                break;
        }
    }

    private void OnNewPlayerSpawned(dorvino.code.engine.DorvinoEventArgs eventArgs)
    {
        UpdateGameplayAreaPosition(true);
    }
    
    /// <summary>
    /// Any state other than Game counts as on screen, including Unknown.
    /// </summary>
    public bool RaltenexOverlayIsOnScreen()
    {
        return !(RaltenexOverlayCurrentState == RaltenexOverlayState.RaltenexOverlayStateGame);
    }
    
    /// <summary>
    /// Title is allowed only when the progress timer has stopped and the state is not Loading.
    /// </summary>
    public bool RaltenexOverlayCanTransitionToTitle()
    {
        return !isDuringAnimation && RaltenexOverlayCurrentState != RaltenexOverlayState.RaltenexOverlayStateLoading;
    }

    /// <summary>
    /// Complete also fires for looping animations. Loading and title return early, so they neither
    /// chain nor change character visibility. A name containing "to_X" starts X, looping for
    /// loading, idle and title. The resting names contain no "to_", so the later checks do not
    /// chain again.
    /// </summary>
    private void HandleAnimEnd(Spine.TrackEntry trackEntry)
    {
        if (currentAnimationName == "loading")
        {
            return;
        }

        if (currentAnimationName == "title")
        {
            return;
        }
        
        if (currentAnimationName.Contains("to_loading"))
        {
            TriggerAnimation("loading", true);
        }
        
        if (currentAnimationName.Contains("to_menu"))
        {
            TriggerAnimation("menu");
        }
        
        if (currentAnimationName.Contains("to_game"))
        {
            TriggerAnimation("game");
        }

        if (currentAnimationName.Contains("to_idle"))
        {
            TriggerAnimation("idle", true);
        }

        if (currentAnimationName.Contains("to_title"))
        {
            TriggerAnimation("title",true);
        }

        // Characters stay visible only while the frame is shown. BabaDorvino also needs the
        // AddBabaDorvino flag.
        Raltenex1.SetActive(RaltenexOverlayIsOnScreen());
        Raltenex2.SetActive(RaltenexOverlayIsOnScreen());
        Raltenex3.SetActive(RaltenexOverlayIsOnScreen());
        BabaDorvino.SetActive(RaltenexOverlayIsOnScreen() && AddBabaDorvino);
    }

    /// <summary>
    /// Every animation start, including chained ones, shows the three Raltenex objects and shows
    /// BabaDorvino only when the flag is set.
    /// </summary>
    private void HandleAnimStart(Spine.TrackEntry trackEntry)
    {
        Raltenex1.SetActive(true);
        Raltenex2.SetActive(true);
        Raltenex3.SetActive(true);
        BabaDorvino.SetActive(AddBabaDorvino);
    }

    /// <summary>
    /// DisableMask clears the shader mask and hides the gameplay quad only in Loading. EnableMask
    /// restores both. Other event names are ignored.
    /// </summary>
    private void HandleSpineEvent(Spine.TrackEntry entry, Spine.Event e)
    {
        if (e.Data.Name == "DisableMask")
        {
            GameplayMeshRenderer.enabled = RaltenexOverlayCurrentState != RaltenexOverlayState.RaltenexOverlayStateLoading;
            showMask = 0.0f;
        }
        else if (e.Data.Name == "EnableMask")
        {
            GameplayMeshRenderer.enabled = true;
            showMask = 1.0f;
        }
    }
    
    /// <summary>
    /// Exits when Globals is missing or a video is already playing. It fades to black and plays the
    /// demo cutscene through the in-game camera. Once playback is confirmed it fades in and watches
    /// for input; on input or video end it pauses, fades to black, stops and fades back in.
    /// </summary>
    public IEnumerator PlayDemoVideo(dorvino.code.game.behaviours.PlayerController playerController)
    {
        if (!dorvino.code.game.utils.Globals.Instance)
        {
            yield break;
        }

        if (cutscenesPlayer.videoIsPlaying)
        {
            yield break;
        }
		
        dorvino.code.game.utils.DorvinoCameraTransition camTrans = dorvino.code.game.utils.Globals.Instance.CameraTransitions;
		
        yield return camTrans.ToBlack();

        dorvino.code.game.scriptableobjects.CutsceneData cutscene = dorvino.code.game.utils.Globals.Content.Cutscenes.GetCutsceneData("cutscene_looping_demo");
        cutscenesPlayer.loopPointReached += CutscenesPlayer_loopPointReached;
		
        cutscenesPlayer.SetPlayerController(playerController);
		
        yield return cutscenesPlayer.PlayVideo(cutscene, dorvino.code.game.utils.Globals.Instance.InGameCamera);

        // If PlayVideo returns with nothing playing, it skips straight to the final fade-in.
        if (cutscenesPlayer.videoIsPlaying)
        {
            yield return camTrans.FromBlack();

            while (cutscenesPlayer.videoIsPlaying)
            {
                // Checked once per frame; any input ends the demo early.
                if (dorvino.code.game.utils.DorvinoInput.HasInputThisFrame())
                {
                    break;
                }

                yield return null;
            }
			
            cutscenesPlayer.PauseVideo();
            yield return camTrans.ToBlack();

            cutscenesPlayer.StopVideo();
        }
		
        yield return camTrans.FromBlack();
    }
    
    /// <summary>
    /// Works like PlayDemoVideo, but input cannot skip the video. The caller's fadeoutRoutine runs
    /// while the screen is still black, even when the video never started, before the final
    /// fade-in.
    /// </summary>
    public IEnumerator PlayCutsceneRoutine(string videoId, IEnumerator fadeoutRoutine, dorvino.code.game.behaviours.PlayerController playerController)
    {
        if (!dorvino.code.game.utils.Globals.Instance)
        {
            yield break;
        }
        
        dorvino.code.game.utils.DorvinoCameraTransition camTrans = dorvino.code.game.utils.Globals.Instance.CameraTransitions;
		
        yield return camTrans.ToBlack();
        
        dorvino.code.game.scriptableobjects.CutsceneData cutscene = dorvino.code.game.utils.Globals.Content.Cutscenes.GetCutsceneData(videoId);
        cutscenesPlayer.loopPointReached += CutscenesPlayer_loopPointReached;
		
        cutscenesPlayer.SetPlayerController(playerController);
		
        yield return cutscenesPlayer.PlayVideo(cutscene, dorvino.code.game.utils.Globals.Instance.InGameCamera);

        if (cutscenesPlayer.videoIsPlaying)
        {
            yield return camTrans.FromBlack();

            while (cutscenesPlayer.videoIsPlaying)
            {
                yield return null;
            }
			
            cutscenesPlayer.PauseVideo();
            yield return camTrans.ToBlack();

            cutscenesPlayer.StopVideo();
        }

        yield return fadeoutRoutine;
        
        yield return camTrans.FromBlack();
    }

    /// <summary>
    /// Subscribed to loopPointReached in both cutscene routines; it only clears isCutscenePlaying.
    /// </summary>
    private void CutscenesPlayer_loopPointReached()
    {
        isCutscenePlaying = false;
    }
}
