/*
 * Builds and runs a scrolling minimap with fog of war for each generated level. A GenerateMinimap
 * event turns the level grid into a padded mask texture and a black fog texture. A later
 * NewPlayerSpawned event starts a coroutine that refines the mask with per-pixel walkability
 * tests, then runs it through blur and colouring shaders and collects icon markers; only after
 * that is generation marked complete. From then on, while drawing is not paused, Update reveals
 * fog around the player at a fixed interval, offsets every minimap layer by the player's position,
 * and moves, tints or recycles tracked icons. A scene transition tears down the textures and icons
 * so the next GenerateMinimap and player-spawn pair can rebuild them.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using dorvino.code.game.enums;
using dorvino.code.game.gameplay;
using dorvino.code.game.map_generation;
using dorvino.code.game.utils;

namespace dorvino.code.engine.ui.menus
{
    /// <summary>
    /// Start and Update use MinimapRoot, its CanvasGroup and the raw images without null checks, so
    /// these must be assigned on the component.
    /// </summary>
    public class MinimapManager : MonoBehaviour
    {
        [Header("Shader Assets")]
        public RectTransform MinimapBackground;
        public RawImage MinimapRawImage;
        public RawImage FogOfWarRawImage;
        public Material SmoothEdgesHorizontalShader;
        public Material SmoothEdgesVerticalShader;
        public Material SampleTexturesShader;
        public Material UpdateFogOfWarShader;
        /// <summary>
        /// Per-instance copy of UpdateFogOfWarShader made in Start, so the _PlayerPos, _MinimapSize
        /// and _FogOfWarRange values set on each fog pass stay off the shared asset.
        /// </summary>
        private Material fogOfWarMaterial;

        [Header("Textures")]
        public Texture2D WalkableTexture;
        public Texture2D NonWalkableTexture;
        public Texture2D BorderGradient;

        [Header("Anchors")]
        public RectTransform MinimapRoot;
        public RectTransform Minimap;
        public float MinimapMobileY;

        [Header("Icons")]
        public RectTransform MinimapIconsRoot;
        public RectTransform MinimapOverFogRoot;
        public GameObject IconCampTemplate;
        public GameObject IconExitTemplate;
        public GameObject IconQuestTemplate;
        public GameObject IconAltarTemplate;
        public GameObject IconAnvilTemplate;
        public GameObject IconMerchantTemplate;
        public GameObject IconOvenBoilingPuddleTemplate;
        public GameObject IconOvenBurningRockTemplate;
        public GameObject IconOvenFrozenMushroomTemplate;
        public GameObject IconOvenPetrifiedTreeTemplate;
        public GameObject IconEncounterTemplate;
        public GameObject IconRevealEntranceTemplate;
        public GameObject IconEnemyTrackerTemplate;

        [Header("Properties")]
        public int MapSizeMultiplier = 2;
        /// <summary>
        /// Total padding in pixels, with half on each side. For a 100 x 80 grid with multiplier 2
        /// and border 100, the texture is 300 x 260 and the map starts 50 pixels in.
        /// </summary>
        public int BorderSize = 100;
        /// <summary>
        /// Uniform scale applied to the minimap layers and to icon positions; nothing here changes
        /// it from 1.
        /// </summary>
        private float RawImageScale = 1f;
        /// <summary>
        /// Sent to the fog shader as _FogOfWarRange on every fog pass.
        /// </summary>
        public float FogOfWarRange = 50f;
        /// <summary>
        /// Seconds between fog-of-war passes. At 0.5 the fog shader runs about twice a second
        /// instead of every frame.
        /// </summary>
        public float UpdateInterval = 0.5f;

        /// <summary>
        /// Countdown for UpdateFogOfWarTexture. Because it starts at zero, the first pass runs on
        /// the first drawn frame.
        /// </summary>
        private float timeToNextUpdate;

        /// <summary>
        /// EnlargeMinimap cycles this through 2, 3 and 0. UpdateMinimapSize turns it into a size: 0
        /// collapses the map and 3 enlarges and centres it.
        /// </summary>
        int zoomLevel = 2;
        /// <summary>
        /// Cleared while the player is in a hidden room. While false, Update skips fog reveal,
        /// scrolling and icon updates but still handles visibility and the fade.
        /// </summary>
        bool drawMap = true;
        CanvasGroup MinimapRootCanvasGroup;

        [Header("Colors")]
        public Color FarmsColor;
        public Color FarmsBorderColor;
        public Color ForestColor;
        public Color ForestBorderColor;
        public Color SwampColor;
        public Color SwampBorderColor;
        public Color WinterColor;
        public Color WinterBorderColor;
        public Color DeadwoodsColor;
        public Color DeadwoodsBorderColor;
        public Color DefaultColor;
        public Color DefaultBorderColor;
        public Color EnemyColor;
        public Color FriendlyColor;


        GameObject playerGameObject;
        /// <summary>
        /// Set once GenerateMinimap has built the base texture and cleared on scene transition. It
        /// is one of the three conditions checked by CanDisplayMinimap.
        /// </summary>
        bool shouldCreateMinimap = false;
        PlayerController playerController;

        private Bounds mapBounds;
        private int mapSizeX;
        private int mapSizeY;
        Texture2D fogOfWarTexture;
        RenderTexture fogOfWarTextureRender;
        Texture2D minimapTexture;

        RenderTexture bufferBlurHorizontal;
        RenderTexture bufferBlurVertical;
        RenderTexture bufferApplyColorRamp;

        Color minimapFillColor;
        Color minimapBorderColor;

        GenerateMinimapEventArgs previousMinimapEventArgs;

        /// <summary>
        /// Set by ShowMinimap and HideMinimap. Update applies it only after generation completes,
        /// and it starts false, so the root stays hidden until a ShowMinimap event arrives.
        /// </summary>
        bool isVisible = false;

        const string UniqueName = "minimap_manager";
        /// <summary>
        /// Captured in Start before any tween runs, so every zoom level scales from the layout's
        /// original height rather than a half-animated size.
        /// </summary>
        Rect baseMapSize;
        /// <summary>
        /// Set only at the end of the render coroutine. Update draws nothing until then, even if
        /// CanDisplayMinimap is already true.
        /// </summary>
        bool isMinimapGenerationComplete = false;
        Coroutine renderMinimapCoroutine;

        /// <summary>
        /// These eleven delegates are cached once in Start, so the per-frame
        /// ProcessPersistentEvents calls reuse the same instances instead of converting method
        /// groups again on every frame.
        /// </summary>
        DorvinoBusSystem.FrameEventCallback GenerateMinimap_cb;
        DorvinoBusSystem.FrameEventCallback OnNewPlayerSpawned_cb;
        DorvinoBusSystem.FrameEventCallback StartTransitionToNewScene_cb;
        DorvinoBusSystem.FrameEventCallback EnlargeMinimap_cb;
        DorvinoBusSystem.FrameEventCallback ShowMinimap_cb;
        DorvinoBusSystem.FrameEventCallback HideMinimap_cb;
        DorvinoBusSystem.FrameEventCallback RedrawMinimap_cb;
        DorvinoBusSystem.FrameEventCallback DialogueStarted_cb;
        DorvinoBusSystem.FrameEventCallback PauseMapDrawing_cb;
        DorvinoBusSystem.FrameEventCallback UnpauseMapDrawing_cb;
        DorvinoBusSystem.FrameEventCallback OnEnemySpawned_cb;


        /// <summary>
        /// Icons followed by UpdateIcons. Entries destroyed by CleanIcons become Unity-null and are
        /// pruned on the next pass.
        /// </summary>
        List<MinimapIconInstance> trackedIcons;
        /// <summary>
        /// Scratch list of entries to drop. It exists because trackedIcons cannot be modified while
        /// it is being enumerated.
        /// </summary>
        List<MinimapIconInstance> deadIcons;

        /// <summary>
        /// Layer indices used by UpdateIcons to pick the friendly or enemy tint for a source
        /// object.
        /// </summary>
        int layerPlayer;
        int layerEnemy;

        void Start()
        {
            // Records the root's designed rect and anchored position; UpdateMinimapSize later
            // reads only the size.
            baseMapSize = MinimapRoot.rect;
            baseMapSize.position = MinimapRoot.anchoredPosition;

            fogOfWarMaterial = new Material(UpdateFogOfWarShader);
            layerPlayer      = LayerMask.NameToLayer("Player");
            layerEnemy       = LayerMask.NameToLayer("Enemy");

            shouldCreateMinimap         = false;
            isMinimapGenerationComplete = false;
            // The root starts hidden and fully transparent; Update fades the alpha in once a
            // minimap finishes rendering.
            MinimapRoot.gameObject.SetActive(false);

            MinimapRootCanvasGroup       = MinimapRoot.GetComponent<CanvasGroup>();
            MinimapRootCanvasGroup.alpha = 0f;

            // Applies the default zoom at once, so the root starts at its base height, anchored
            // top-right.
            zoomLevel = 2;
            UpdateMinimapSize();

            trackedIcons = new List<MinimapIconInstance>();
            deadIcons    = new List<MinimapIconInstance>();

            GenerateMinimap_cb        = GenerateMinimap;
            OnNewPlayerSpawned_cb     = OnNewPlayerSpawned;
            StartTransitionToNewScene_cb = StartTransitionToNewScene;
            EnlargeMinimap_cb         = EnlargeMinimap;
            ShowMinimap_cb            = ShowMinimap;
            HideMinimap_cb            = HideMinimap;
            RedrawMinimap_cb          = RedrawMinimap;
            DialogueStarted_cb        = DialogueStarted;
            PauseMapDrawing_cb        = PauseDrawingMap;
            UnpauseMapDrawing_cb      = UnpauseDrawingMap;
            OnEnemySpawned_cb         = OnEnemySpawned;

            // Pre-fills a pool of ten enemy-tracker icons. This is the template spawned repeatedly
            // as tagged entities appear.
            if (IconEnemyTrackerTemplate)
            {
                IconEnemyTrackerTemplate.CreatePool(10);
            }
        }

        private void Update()
        {
            // The manager does not subscribe to events. Each bus event it reacts to is polled here
            // every frame under its UniqueName.
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.GenerateMinimap, UniqueName, GenerateMinimap_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.NewPlayerSpawned,   UniqueName, OnNewPlayerSpawned_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.StartTransitionToNewScene,   UniqueName, StartTransitionToNewScene_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EnlargeMinimap, UniqueName, EnlargeMinimap_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ShowMinimap, UniqueName, ShowMinimap_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.HideMinimap, UniqueName, HideMinimap_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.RedrawMinimap, UniqueName, RedrawMinimap_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.StartDialogueConversation, UniqueName, DialogueStarted_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EnteredHiddenRoom, UniqueName, PauseMapDrawing_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.ExitedHiddenRoom, UniqueName, UnpauseMapDrawing_cb);
            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntitySpawned,   UniqueName, OnEnemySpawned_cb);

            // Drawing needs both CanDisplayMinimap and a finished render coroutine.
            // UpdateFogOfWarTexture and UpdatePositionInMinimap dereference playerGameObject, and
            // this guard ensures a player exists before they run.
            if (CanDisplayMinimap() && isMinimapGenerationComplete)
            {
                CheckPlayerController();
                if (drawMap)
                {
                    UpdateFogOfWarTexture();
                    UpdatePositionInMinimap();
                    UpdateIcons();
                }

                // Compares first, so SetActive is called only when visibility actually changes.
                if (MinimapRoot.gameObject.activeSelf != isVisible)
                    MinimapRoot.gameObject.SetActive(isVisible);

                if (MinimapRootCanvasGroup.alpha < 1f)
                {
                    // Fades in at 2 alpha per second, so a fully transparent minimap becomes
                    // opaque in 0.5 s.
                    MinimapRootCanvasGroup.alpha += Time.deltaTime * 2f;
                    if (MinimapRootCanvasGroup.alpha > 1f)
                        MinimapRootCanvasGroup.alpha = 1f;
                }
            }
            else
            {
                // Any failed condition hides the root immediately. Alpha is never reset, so a
                // minimap that reappears later shows at full opacity without fading in again.
                MinimapRoot.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Runs on EnteredHiddenRoom. It freezes the fog, scrolling and icons in their last state.
        /// </summary>
        private void PauseDrawingMap(DorvinoEventArgs eventArgs)
        {
            drawMap = false;
        }

        private void UnpauseDrawingMap(DorvinoEventArgs eventArgs)
        {
            StartCoroutine(DelayedUnpause());
        }

        /// <summary>
        /// Drawing resumes half a second after ExitedHiddenRoom rather than at once.
        /// </summary>
        System.Collections.IEnumerator DelayedUnpause()
        {
            yield return new WaitForSeconds(0.5f);
            drawMap = true;
        }

        /// <summary>
        /// Looks up player 0's controller from the game state and retries every drawn frame until
        /// one exists.
        /// </summary>
        private void CheckPlayerController()
        {
            if (playerController == null)
            {
                PlayerReference playerReference = Globals.Instance.CurentGameState.GetPlayer(0);

                if (playerReference != null)
                {
                    playerController = playerReference.GetComponent<PlayerController>();
                }
            }
        }

        /// <summary>
        /// Second pass over the base mask, started only from OnNewPlayerSpawned after
        /// GenerateMinimap has run. Each interior pixel is mapped to a world point and cleared when
        /// DorvinoPhysics reports it as not walkable; walkable pixels keep their colour from
        /// GenerateMinimap. The coroutine then uploads the pixels, runs the shader passes and
        /// gathers icons. Only after that does it mark generation complete and give the texture to
        /// the raw image.
        /// </summary>
        System.Collections.IEnumerator RenderMinimapTextureCoroutine()
        {
            // Hides the root and blocks drawing for the whole rebuild, so a half-processed texture
            // is never shown.
            MinimapRoot.gameObject.SetActive(false);
            isMinimapGenerationComplete = false;

            // With no base texture (GenerateMinimap has not run, or a transition destroyed it),
            // the coroutine ends with generation incomplete and Update keeps the minimap hidden.
            if (minimapTexture == null)
            {
                yield break;
            }

            int loops = 0;

            int widthWithPadding  = this.mapSizeX * this.MapSizeMultiplier + this.BorderSize;
            int heightWithPadding = this.mapSizeY * this.MapSizeMultiplier + this.BorderSize;

            // One entry per interior pixel, indexed by pixel offset from the border rather than by
            // grid cell: 0 means unchecked, 1 walkable and 2 not walkable. For width 300 and
            // border 100 it has 251 columns, which covers the largest offset of 199.
            byte[,] checkedGridPoints = new byte[widthWithPadding - this.BorderSize / 2 + 1,
                heightWithPadding - this.BorderSize / 2 + 1];

            for (int x = 0; x < widthWithPadding; x++)
            {
                for (int y = 0; y < heightWithPadding; y++)
                {
                    // The strict comparisons leave the outer BorderSize/2 pixels on each side
                    // untouched. With border 100 and width 300, x runs from 51 to 249.
                    if (x > this.BorderSize / 2f && x < widthWithPadding - this.BorderSize / 2f && y > this.BorderSize / 2f && y < heightWithPadding - this.BorderSize / 2f)
                    {
                        int x_grid = x - this.BorderSize / 2;
                        int y_grid = y - this.BorderSize / 2;

                        if (checkedGridPoints[x_grid, y_grid] == 0)
                        {
                            // GridToWorld receives the pixel offset and a step of
                            // 1/MapSizeMultiplier, and returns the world point tested for this
                            // pixel.
                            Vector2 worldPosition = MapGridHelpers.GridToWorld(this.mapBounds, x_grid, y_grid, 1.0f / this.MapSizeMultiplier);

                            if (!DorvinoPhysics.CheckPointIsWalkable(worldPosition))
                            {
                                this.minimapTexture.SetPixel(x, y, Color.clear);
                                checkedGridPoints[x_grid, y_grid] = 2;
                            }
                            else
                            {
                                checkedGridPoints[x_grid, y_grid] = 1;
                            }
                        }
                        else if (checkedGridPoints[x_grid, y_grid] == 2)
                        {
                            this.minimapTexture.SetPixel(x, y, Color.clear);
                        }
                    }
                }

                // Yields after every nine columns, when loops passes 8, to spread the physics
                // queries over frames. A 300-pixel-wide texture takes about 34 frames.
                loops++;
                if (loops > 8)
                {
                    loops = 0;
                    yield return null;
                }
            }

            // Uploads the CPU-side pixel edits before any Graphics.Blit reads the texture on the
            // GPU.
            minimapTexture.Apply();
            Debug.Log("RenderMinimapTexture complete!");
            checkedGridPoints = null;
            // These yields place the upload, the shader passes and icon gathering in separate
            // frames.
            yield return null;

            ProcessMinimapVisuals();
            yield return null;

            GatherMinimapIcons();
            isMinimapGenerationComplete = true;

            // SetNativeSize sizes the raw image to the texture's pixel dimensions, which is the
            // unit GetMinimapPosition works in. The background is then matched to that size.
            MinimapRawImage.texture = minimapTexture;
            MinimapRawImage.SetNativeSize();

            MinimapBackground.sizeDelta = MinimapRawImage.rectTransform.sizeDelta;

            MinimapRoot.gameObject.SetActive(true);
        }

        /// <summary>
        /// First stage of a build, on GenerateMinimap. It picks region colours from RegionTag,
        /// allocates the padded texture and the three render buffers, writes a coarse mask from the
        /// grid data, and creates a new black fog texture. The pixel-level refinement waits for the
        /// next player spawn.
        /// </summary>
        void GenerateMinimap(DorvinoEventArgs eventArgs)
        {
            GenerateMinimapEventArgs args = eventArgs as GenerateMinimapEventArgs;
            previousMinimapEventArgs = args;

            // Destroys the previous level's texture and clears the raw image's reference to it
            // before a new one is built.
            if (minimapTexture != null)
            {
                Destroy(minimapTexture);
                MinimapRawImage.texture = null;
                minimapTexture = null;
            }

            string tag = args.RegionTag;

            // Unknown tags fall back to the default colour pair. Tags are compared exactly, so
            // case matters.
            minimapFillColor   = DefaultColor;
            minimapBorderColor = DefaultBorderColor;

            if (tag == "farms")
            {
                minimapFillColor   = FarmsColor;
                minimapBorderColor = FarmsBorderColor;
            }

            if (tag == "forest")
            {
                minimapFillColor   = ForestColor;
                minimapBorderColor = ForestBorderColor;
            }

            if (tag == "winter")
            {
                minimapFillColor   = WinterColor;
                minimapBorderColor = WinterBorderColor;
            }

            if (tag == "creepy_forest")
            {
                minimapFillColor   = DeadwoodsColor;
                minimapBorderColor = DeadwoodsBorderColor;
            }

            if (tag == "swamp")
            {
                minimapFillColor   = SwampColor;
                minimapBorderColor = SwampBorderColor;
            }

            this.mapBounds = args.MapBounds;
            MapGridData minimapGridData = args.MinimapGridData;

            this.mapSizeX = minimapGridData.SizeX;
            this.mapSizeY = minimapGridData.SizeY;

            int widthWithPadding  = this.mapSizeX * this.MapSizeMultiplier + this.BorderSize;
            int heightWithPadding = this.mapSizeY * this.MapSizeMultiplier + this.BorderSize;

            // The buffers are rebuilt for every map because their size follows the map. Release
            // frees the GPU memory before the object itself is destroyed.
            if (bufferBlurHorizontal)
            {
                bufferBlurHorizontal.Release();
                DestroyImmediate(bufferBlurHorizontal);
                bufferBlurHorizontal = null;
            }
            if (bufferBlurVertical)
            {
                bufferBlurVertical.Release();
                DestroyImmediate(bufferBlurVertical);
                bufferBlurVertical = null;
            }
            if (bufferApplyColorRamp)
            {
                bufferApplyColorRamp.Release();
                DestroyImmediate(bufferApplyColorRamp);
                bufferApplyColorRamp = null;
            }

            // The colour-ramp buffer and the texture share ARGB32 because Graphics.CopyTexture
            // copies between them and needs compatible formats. The blur buffers keep the default
            // format because they are only blitted.
            TextureFormat texFormat     = TextureFormat.ARGB32;
            RenderTextureFormat rtFormat = RenderTextureFormat.ARGB32;
            this.minimapTexture          = new Texture2D(widthWithPadding, heightWithPadding, texFormat, false);
            bufferApplyColorRamp         = new RenderTexture(widthWithPadding, heightWithPadding, 0, rtFormat);
            bufferBlurHorizontal         = new RenderTexture(widthWithPadding, heightWithPadding, 0);
            bufferBlurVertical           = new RenderTexture(widthWithPadding, heightWithPadding, 0);

            for (int x = 0; x < widthWithPadding; x++)
            {
                for (int y = 0; y < heightWithPadding; y++)
                {
                    Color col = Color.clear;

                    if (x > this.BorderSize / 2f && x < widthWithPadding - this.BorderSize / 2f && y > this.BorderSize / 2f && y < heightWithPadding - this.BorderSize / 2f)
                    {
                        // Here pixels are scaled down to grid cells. With multiplier 2 and border
                        // 100, pixel 51 reads cell 0, and pixels 52 and 53 both read cell 1.
                        int x_grid = (x - this.BorderSize / 2) / this.MapSizeMultiplier;
                        int y_grid = (y - this.BorderSize / 2) / this.MapSizeMultiplier;

                        // Only Walkable and WalkableClean cells become opaque white; every other
                        // cell type and the whole border stay transparent.
                        switch (minimapGridData[x_grid, y_grid])
                        {
                            case MapCellType.Walkable:      col = Color.white; break;
                            case MapCellType.WalkableClean: col = Color.white; break;
                        }
                    }

                    this.minimapTexture.SetPixel(x, y, col);
                }
            }

            this.minimapTexture.Apply();
            // Marks the base texture as ready; from here CanDisplayMinimap waits only for a player
            // object.
            shouldCreateMinimap = true;

            // The fog texture is made at the same padded size, so fog pixels line up with map
            // pixels.
            GenerateFogOfWarTexture(widthWithPadding, heightWithPadding);
        }

        /// <summary>
        /// Softens the binary mask with a separable blur, first horizontal and then vertical, and
        /// colours the result with SampleTexturesShader. The final image is written back into
        /// minimapTexture on the GPU. If either blur buffer is missing, it colours the unblurred
        /// mask instead.
        /// </summary>
        private void ProcessMinimapVisuals()
        {
            if (this.bufferBlurHorizontal == null || this.bufferBlurVertical == null)
            {
                ProcessMinimapVisualsSimple();
                return;
            }

            // These are the material assets themselves, not copies, so the values stay set on
            // them. hstep and vstep choose each pass's direction.
            SmoothEdgesHorizontalShader.SetFloat("radius",     10f);
            SmoothEdgesHorizontalShader.SetFloat("resolution", 1600f);
            SmoothEdgesHorizontalShader.SetFloat("hstep",      1f);
            SmoothEdgesHorizontalShader.SetFloat("vstep",      0f);
            Graphics.Blit(minimapTexture, bufferBlurHorizontal, SmoothEdgesHorizontalShader);

            SmoothEdgesVerticalShader.SetFloat("radius",     10f);
            SmoothEdgesVerticalShader.SetFloat("resolution", 1600f);
            SmoothEdgesVerticalShader.SetFloat("hstep",      0f);
            SmoothEdgesVerticalShader.SetFloat("vstep",      1f);
            Graphics.Blit(bufferBlurHorizontal, bufferBlurVertical, SmoothEdgesVerticalShader);

            Material sampleMat = new Material(SampleTexturesShader);

            sampleMat.SetTexture("_WalkableTex",    WalkableTexture);
            sampleMat.SetTexture("_NonWalkableTex", NonWalkableTexture);
            sampleMat.SetTexture("_BorderGradient", BorderGradient);
            // _uvRatio is the texture size in units of 200 pixels: a 300 x 260 texture gives (1.5,
            // 1.3).
            sampleMat.SetVector("_uvRatio", new Vector4(minimapTexture.width / 200f, minimapTexture.height / 200f));
            sampleMat.SetColor("_walkableColor", minimapFillColor);
            sampleMat.SetColor("_borderColor",   minimapBorderColor);

            Graphics.Blit(bufferBlurVertical, bufferApplyColorRamp, sampleMat);
            // GPU-side copy into minimapTexture, which the raw image displays once the coroutine
            // assigns it.
            Graphics.CopyTexture(bufferApplyColorRamp, 0, 0, minimapTexture, 0, 0);
        }

        private void ProcessMinimapVisualsSimple()
        {
            Material sampleMat = new Material(SampleTexturesShader);

            sampleMat.SetTexture("_WalkableTex",    WalkableTexture);
            sampleMat.SetTexture("_NonWalkableTex", NonWalkableTexture);
            sampleMat.SetTexture("_BorderGradient", BorderGradient);
            sampleMat.SetVector("_uvRatio", new Vector4(minimapTexture.width / 200f, minimapTexture.height / 200f));
            sampleMat.SetColor("_walkableColor", minimapFillColor);
            sampleMat.SetColor("_borderColor",   minimapBorderColor);

            Graphics.Blit(minimapTexture, bufferApplyColorRamp, sampleMat);
            Graphics.CopyTexture(bufferApplyColorRamp, 0, 0, minimapTexture, 0, 0);
        }

        /// <summary>
        /// Every level starts fully fogged. The texture is black, the size of the minimap, and
        /// assigned to the fog image at native size; UpdateFogOfWarTexture reveals parts of it
        /// later.
        /// </summary>
        private void GenerateFogOfWarTexture(int width, int height)
        {
            // Drops the previous level's fog texture before replacing it.
            if (fogOfWarTexture != null)
            {
                Destroy(fogOfWarTexture);
                fogOfWarTexture = null;
            }

            fogOfWarTexture = new Texture2D(width, height);

            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    fogOfWarTexture.SetPixel(x, y, Color.black);

            fogOfWarTexture.Apply();
            FogOfWarRawImage.texture = fogOfWarTexture;
            FogOfWarRawImage.SetNativeSize();
        }

        /// <summary>
        /// The index-based loops work because Destroy is deferred to the end of the frame, so
        /// childCount and indices stay stable during iteration. trackedIcons is left as is;
        /// UpdateIcons prunes the destroyed entries.
        /// </summary>
        private void CleanIcons()
        {
            for (int i = 0; i < MinimapIconsRoot.childCount; i++)
            {
                var child = MinimapIconsRoot.GetChild(i).gameObject;
                Destroy(child);
            }

            for (int i = 0; i < MinimapOverFogRoot.childCount; i++)
            {
                var child = MinimapOverFogRoot.GetChild(i).gameObject;
                Destroy(child);
            }
        }

        /// <summary>
        /// Removes all existing icons, then adds one for every active MinimapIconMarker in the
        /// loaded scenes. Called at the end of the render coroutine and from RedrawMinimap.
        /// </summary>
        void GatherMinimapIcons()
        {
            CleanIcons();

            MinimapIconMarker[] allIconMarkers = FindObjectsOfType<MinimapIconMarker>();
            foreach (var marker in allIconMarkers)
            {
                AddMinimapIcon(marker.MinimapIcon, marker.gameObject);
            }
        }

        /// <summary>
        /// Spawns the pooled template that matches iconType and places it at the source's minimap
        /// position. Unmapped types or unassigned templates add nothing. Only spawned objects that
        /// carry a MinimapIconInstance are parented under one of the two roots and added to
        /// trackedIcons.
        /// </summary>
        void AddMinimapIcon(MinimapIconType iconType, GameObject source)
        {
            if (MinimapIconsRoot == null) return;
            if (source == null)          return;

            GameObject templateToUse = null;

            switch (iconType)
            {
                case MinimapIconType.Camp:
                    templateToUse = IconCampTemplate; break;
                case MinimapIconType.Exit:
                    templateToUse = IconExitTemplate; break;
                case MinimapIconType.Quest:
                    templateToUse = IconQuestTemplate; break;
                case MinimapIconType.Altar:
                    templateToUse = IconAltarTemplate; break;
                case MinimapIconType.Anvil:
                    templateToUse = IconAnvilTemplate; break;
                case MinimapIconType.Merchant:
                    templateToUse = IconMerchantTemplate; break;
                case MinimapIconType.OvenBoilingPuddle:
                    templateToUse = IconOvenBoilingPuddleTemplate; break;
                case MinimapIconType.OvenBurningRock:
                    templateToUse = IconOvenBurningRockTemplate; break;
                case MinimapIconType.OvenFrozenMushroom:
                    templateToUse = IconOvenFrozenMushroomTemplate; break;
                case MinimapIconType.OvenPetrifiedTree:
                    templateToUse = IconOvenPetrifiedTreeTemplate; break;
                case MinimapIconType.Encounter:
                    templateToUse = IconEncounterTemplate; break;
                case MinimapIconType.Secret:
                    templateToUse = IconRevealEntranceTemplate; break;
                case MinimapIconType.EnemyTracker:
                    templateToUse = IconEnemyTrackerTemplate; break;
                default:
                    templateToUse = null; break;
            }

            if (templateToUse == null) return;

            GameObject marker = templateToUse.Spawn();

            MinimapIconInstance minimapIconInstance = marker.GetComponent<MinimapIconInstance>();
            if (minimapIconInstance != null)
            {
                // Icons marked drawOverFog go under a root whose parent UpdatePositionInMinimap
                // keeps aligned with the fog layer.
                if (minimapIconInstance.drawOverFog)
                {
                    marker.transform.SetParent(MinimapOverFogRoot.transform);
                }
                else
                {
                    marker.transform.SetParent(MinimapIconsRoot.transform);
                }

                minimapIconInstance.source       = source;
                minimapIconInstance.sourceEntity = source.GetComponent<Entity>();
                trackedIcons.Add(minimapIconInstance);
            }

            Vector3 sourceWorldPosition   = source.transform.position;
            Vector3 sourceMinimapPosition = GetMinimapPosition(sourceWorldPosition);

            // Positioned once here; afterwards only icons with UpdatePositionWithSource move.
            marker.transform.localPosition = this.RawImageScale * sourceMinimapPosition;
            marker.transform.localScale    = Vector3.one;
        }

        /// <summary>
        /// Runs on every drawn frame. It drops destroyed entries, recycles icons whose source is
        /// gone, inactive or dead (when RecycleIfSourceDies is set), and moves and tints icons that
        /// have UpdatePositionWithSource. Removals are collected in deadIcons and applied after the
        /// loop, because changing a List during foreach throws.
        /// </summary>
        void UpdateIcons()
        {
            deadIcons.Clear();

            foreach (MinimapIconInstance icon in trackedIcons)
            {
                // Unity's == reports destroyed objects as null, which catches icons removed by
                // CleanIcons.
                if (icon == null)
                {
                    deadIcons.Add(icon);
                    continue;
                }

                if (icon.RecycleIfSourceDies)
                {
                    if (icon.source == null
                        || !icon.source.gameObject.activeSelf
                        || (icon.sourceEntity != null && icon.sourceEntity.IsDead))
                    {
                        // Returns the icon to its pool and clears the entity reference before the
                        // entry leaves trackedIcons.
                        icon.gameObject.Recycle();
                        icon.sourceEntity = null;
                        deadIcons.Add(icon);
                        continue;
                    }
                }

                if (icon.UpdatePositionWithSource && icon.source != null)
                {
                    Vector3 sourceWorldPosition   = icon.source.transform.position;
                    Vector3 sourceMinimapPosition = GetMinimapPosition(sourceWorldPosition);

                    icon.transform.localPosition = RawImageScale * sourceMinimapPosition;
                    icon.transform.localScale    = Vector3.one;

                    if (icon.mainImage != null)
                    {
                        Color iconColor = Color.white;

                        // Player-layer sources get FriendlyColor and Enemy-layer sources get
                        // EnemyColor; sources on any other layer stay white.
                        if (icon.source.layer == layerPlayer) iconColor = FriendlyColor;
                        if (icon.source.layer == layerEnemy)  iconColor = EnemyColor;

                        icon.mainImage.color = iconColor;
                    }
                }
            }

            foreach (MinimapIconInstance icon in deadIcons)
            {
                trackedIcons.Remove(icon);
            }
            deadIcons.Clear();
        }

        /// <summary>
        /// Scrolls the map under a fixed frame by shifting the raw image by minus the player's
        /// scaled minimap position. The over-fog layer's parent, the fog image and the background
        /// copy that transform so all layers stay registered; the background gets twice the scale.
        /// </summary>
        private void UpdatePositionInMinimap()
        {
            Vector3 playerMinimapPos = GetMinimapPosition(playerGameObject.transform.position);

            MinimapRawImage.transform.localScale    = this.RawImageScale * Vector3.one;
            MinimapRawImage.transform.localPosition = RawImageScale * -playerMinimapPos;

            MinimapOverFogRoot.parent.localScale    = MinimapRawImage.transform.localScale;
            MinimapOverFogRoot.parent.localPosition = MinimapRawImage.transform.localPosition;

            FogOfWarRawImage.transform.localScale    = MinimapRawImage.transform.localScale;
            FogOfWarRawImage.transform.localPosition = MinimapRawImage.transform.localPosition;

            MinimapBackground.transform.localScale    = MinimapRawImage.transform.localScale * 2f;
            MinimapBackground.transform.localPosition = MinimapRawImage.transform.localPosition;
        }

        /// <summary>
        /// Converts a world position to minimap texture pixels: offset from mapBounds.min, scale by
        /// MapSizeMultiplier, then shift by half the border. With bounds min (-50, -50), world (10,
        /// 20), multiplier 2 and border 100: (60, 70) * 2 + 50 = (170, 190). z is zeroed after the
        /// scaling.
        /// </summary>
        Vector3 GetMinimapPosition(Vector3 worldPosition)
        {
            Vector3 offsetPosition      = worldPosition - this.mapBounds.min;
            Vector3 minimapSpacePosition = offsetPosition * this.MapSizeMultiplier + (this.BorderSize * 0.5f) * Vector3.one;
            minimapSpacePosition.z = 0;
            return minimapSpacePosition;
        }

        /// <summary>
        /// Steps the zoom 2, 3, 0, then back to 2. The modulo wraps 3 to 0, and 1 is skipped by
        /// bumping it to 2. Ignored while no minimap can be displayed.
        /// </summary>
        private void EnlargeMinimap(DorvinoEventArgs eventArgs)
        {
            if (!CanDisplayMinimap()) return;

            zoomLevel++;
            zoomLevel %= 4;

            if (zoomLevel == 1)
            {
                zoomLevel = 2;
            }

            UpdateMinimapSize();
        }

        /// <summary>
        /// The square side is base height times zoom divided by 2: zoom 2 gives the base height and
        /// zoom 0 collapses the map. Zoom 3 instead centres the root with a 1.6:1 box twice that
        /// side, so a 200-unit base becomes 960 x 600. All other levels pin the root to the
        /// top-right corner, 12 units in.
        /// </summary>
        private void UpdateMinimapSize()
        {
            float minimapSize = baseMapSize.size.y * zoomLevel * 0.5f;

            Vector2 mapSize        = new Vector2(minimapSize, minimapSize);
            Vector2 rootAnchor     = Vector2.one;
            Vector2 rootAnchoredPos = Vector2.one * -12f;

            if (zoomLevel == 3)
            {
                rootAnchor     = new Vector2(0.5f, 0.5f);
                mapSize        = new Vector2(1.6f * minimapSize, minimapSize) * 2f;
                rootAnchoredPos = Vector2.zero;
            }

            MinimapRoot.DOSizeDelta(mapSize, 0.5f).SetEase(Ease.OutExpo);
            MinimapRoot.DOAnchorMin(rootAnchor, 0.5f).SetEase(Ease.OutExpo);
            MinimapRoot.DOAnchorMax(rootAnchor, 0.5f).SetEase(Ease.OutExpo);
            MinimapRoot.DOPivot(rootAnchor, 0.5f).SetEase(Ease.OutExpo);
            MinimapRoot.DOAnchorPos(rootAnchoredPos, 0.5f).SetEase(Ease.OutExpo);
        }

        private void ShowMinimap(DorvinoEventArgs eventArgs)
        {
            isVisible = true;
        }

        private void HideMinimap(DorvinoEventArgs eventArgs)
        {
            isVisible = false;
        }

        /// <summary>
        /// Rebuilds only the icons, not the textures. CleanIcons also destroys enemy trackers, and
        /// this re-adds only objects that carry MinimapIconMarker.
        /// </summary>
        private void RedrawMinimap(DorvinoEventArgs eventArgs)
        {
            GatherMinimapIcons();
        }

        /// <summary>
        /// When a conversation starts, shrinks the enlarged centred view back to the default zoom.
        /// The collapsed level 0 is left as it is.
        /// </summary>
        private void DialogueStarted(DorvinoEventArgs eventArgs)
        {
            if (!CanDisplayMinimap()) return;

            if (zoomLevel >= 3)
            {
                zoomLevel = 2;
                UpdateMinimapSize();
            }
        }

        /// <summary>
        /// Tears down per-level state. It stops any render in progress, forgets the player and
        /// clears shouldCreateMinimap, so CanDisplayMinimap stays false until the next
        /// GenerateMinimap and player spawn. The fog render texture is released so it is recreated
        /// at the next level's size; the fog Texture2D and blur buffers remain until
        /// GenerateMinimap replaces them.
        /// </summary>
        private void StartTransitionToNewScene(DorvinoEventArgs eventArgs)
        {
            MinimapRoot.gameObject.SetActive(false);

            if (renderMinimapCoroutine != null)
            {
                StopCoroutine(renderMinimapCoroutine);
                renderMinimapCoroutine = null;
            }

            playerGameObject = null;
            shouldCreateMinimap = false;

            if (fogOfWarTextureRender != null)
            {
                fogOfWarTextureRender.Release();
                DestroyImmediate(fogOfWarTextureRender);
            }
            fogOfWarTextureRender = null;

            if (minimapTexture != null)
            {
                Destroy(minimapTexture);
                MinimapRawImage.texture = null;
                minimapTexture = null;
            }

            CleanIcons();
        }

        /// <summary>
        /// Runs on every EntitySpawned event and expects EntityRefEventArgs. Entities tagged enemy
        /// or friend get a pooled tracker icon.
        /// </summary>
        private void OnEnemySpawned(DorvinoEventArgs eventArgs)
        {
            EntityRefEventArgs args = eventArgs as EntityRefEventArgs;
            if (args.entity != null)
            {
                if (args.entity.HasTag("enemy") || args.entity.HasTag("friend"))
                {
                    AddMinimapIcon(MinimapIconType.EnemyTracker, args.entity.gameObject);
                }
            }
        }

        /// <summary>
        /// Second trigger of a build. It stores the player and, if GenerateMinimap has already
        /// produced a texture, starts the render coroutine. If the player spawns first, this call
        /// starts no render and the minimap stays hidden.
        /// </summary>
        private void OnNewPlayerSpawned(DorvinoEventArgs eventArgs)
        {
            PlayerRefEventArgs playerEventArgs = eventArgs as PlayerRefEventArgs;
            playerGameObject = playerEventArgs.Player.gameObject;

            if (CanDisplayMinimap())
            {
                renderMinimapCoroutine = StartCoroutine(RenderMinimapTextureCoroutine());
            }
            else
            {
                MinimapRoot.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Reveals fog around the player in a feedback loop. The current fog texture is blitted
        /// through the fog material into the render texture along with the player's minimap
        /// position, then copied back. The next pass therefore starts from what has already been
        /// revealed.
        /// </summary>
        private void UpdateFogOfWarTexture()
        {
            timeToNextUpdate -= Time.deltaTime;
            if (timeToNextUpdate > 0)
            {
                return;
            }
            timeToNextUpdate = UpdateInterval;

            // Created lazily on the first pass after each transition, sized to the current fog
            // texture. Its first blit runs before _PlayerPos is set for this level.
            if (fogOfWarTextureRender == null)
            {
                this.fogOfWarTextureRender = new RenderTexture(this.fogOfWarTexture.width, this.fogOfWarTexture.height, 0);
                fogOfWarMaterial.SetVector("_MinimapSize", new Vector4(fogOfWarTexture.width, fogOfWarTexture.height, 0, 0));
                fogOfWarMaterial.SetFloat("_FogOfWarRange", this.FogOfWarRange);
                Graphics.Blit(this.fogOfWarTexture, fogOfWarTextureRender, fogOfWarMaterial);
            }

            // The player position is in the fog texture's pixel space, because both use the padded
            // minimap size.
            Vector3 playerMinimapPos = GetMinimapPosition(playerGameObject.transform.position);

            fogOfWarMaterial.SetVector("_PlayerPos", playerMinimapPos);
            fogOfWarMaterial.SetFloat("_FogOfWarRange", this.FogOfWarRange);
            Graphics.Blit(this.fogOfWarTexture, fogOfWarTextureRender, fogOfWarMaterial);

            Graphics.CopyTexture(this.fogOfWarTextureRender, 0, 0, this.fogOfWarTexture, 0, 0);
            FogOfWarRawImage.texture = this.fogOfWarTexture;
        }

        /// <summary>
        /// True once GenerateMinimap has produced a texture and a player object exists. Unity's
        /// bool conversion also treats a destroyed player object as missing.
        /// </summary>
        public bool CanDisplayMinimap()
        {
            return playerGameObject && minimapTexture != null && shouldCreateMinimap;
        }
    }
}
