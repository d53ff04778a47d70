/// Yet another global strings file.   

using System.Collections.Generic;

namespace dorvino.code.game
{
    /// <summary>
    /// Groups the game's fixed identifiers into nested classes, one per kind of name: menu ids,
    /// audio bus paths, clip names, tags, combat moves, localisation keys and more. Most members
    /// are const strings, so each can serve as a switch case label or an attribute argument, which
    /// a static readonly field cannot. Many nested classes also expose a Values array built from
    /// their constants. The same text often appears in more than one class with a different
    /// meaning, such as "Player" or "death", so a string alone does not tell which constant it came
    /// from. Strings is not static, so it can be instantiated, but an instance holds no data.
    /// </summary>
    public class Strings
    {
        /// Character that should be used for all expandable sections 
        /// on selectable title strings. This will be replaced by the
        /// string.
        public const char ExpanderSeparatorChar = '↕';
        /// <summary>
        /// With string.Format, the first argument becomes a title followed by a space and the
        /// separator, and the second starts on the next line: Format(ExpanderSeparatorFormat,
        /// "Tools", "Sickle and shovel") gives "Tools ↕\nSickle and shovel". The format writes the
        /// separator as a literal rather than through ExpanderSeparatorChar, so changing one means
        /// changing the other. Splitting that result on the char gives "Tools " and "\nSickle and
        /// shovel", with the space and newline still attached. An argument that itself contains the
        /// char splits into more than two parts.
        /// </summary>
        public const string ExpanderSeparatorFormat = "{0} ↕\n{1}";

        public class Defaults
        {
            /// <summary>
            /// Plain text, and this class holds no list of story ids beside it, so nothing here
            /// checks that the id exists.
            /// </summary>
            public const string DefaultStoryId = "story_zaldezo";
        }

        /// <summary>
        /// Every bus path begins with "bus:/" and uses forward slashes between levels.
        /// AmbientBusPath lies under the same "bus:/SFX" segment as SfxBusPath, while Music, Voices
        /// and PowerUp are each a top-level segment of their own. Each path is written out in full
        /// rather than built from another, so renaming the SFX segment means editing both
        /// SfxBusPath and AmbientBusPath.
        /// </summary>
        public class AudioConstants
        {
            public const string MusicBusPath = "bus:/Music";
            public const string AmbientBusPath = "bus:/SFX/Ambiance";
            public const string SfxBusPath = "bus:/SFX";
            public const string VoicesBusPath = "bus:/Voices";

            public const string PowerUpBusPath = "bus:/PowerUp";
        }



        /// <summary>
        /// Every value here is "achievement." followed by the member's own name, checked for all
        /// forty-two members, so "achievement." + nameof(AchievementIds.water_pure) reproduces the
        /// value of water_pure. Unlike the other classes, the members are lower snake case, the
        /// same text as the tail of each value. This class has no Values array.
        /// </summary>
        public class AchievementIds
        {
            public const string apple_gilded = "achievement.apple_gilded";
            public const string apple_golden = "achievement.apple_golden";
            public const string bad_faith = "achievement.bad_faith";
            public const string boss_helper = "achievement.boss_helper";
            public const string chicken_killer = "achievement.chicken_killer";
            public const string church_bell = "achievement.church_bell";
            public const string endgame = "achievement.endgame";
            public const string ending_blacksmith = "achievement.ending_blacksmith";
            public const string ending_death = "achievement.ending_death";
            public const string ending_zaldezo_advisor = "achievement.ending_zaldezo_advisor";
            public const string ending_zaldezo_maria = "achievement.ending_zaldezo_maria";
            public const string ending_zaldezo_tzar = "achievement.ending_zaldezo_tzar";
            public const string ending_tzar_win = "achievement.ending_tzar_win";
            public const string heated_heart = "achievement.heated_heart";
            public const string koschei_free = "achievement.koschei_free";
            public const string koschei_locked = "achievement.koschei_locked";
            public const string likho_dead = "achievement.likho_dead";
            public const string likho_spared = "achievement.likho_spared";
            public const string morozko_dead = "achievement.morozko_dead";
            public const string morozko_masha = "achievement.morozko_masha";
            public const string no_time_to_read = "achievement.no_time_to_read";
            public const string no_tools = "achievement.no_tools";
            /// <summary>
            /// Of these five, only aggressive, foolish and righteous share their tail with a
            /// PersonalityId value. Adding the prefix to PersonalityId.Selfish gives
            /// "achievement.personality_selfish" and to PersonalityId.Neutral gives
            /// "achievement.personality_neutral", and neither matches a member here, while balanced
            /// and greedy have no personality id with that text.
            /// </summary>
            public const string personality_aggressive = "achievement.personality_aggressive";
            public const string personality_balanced = "achievement.personality_balanced";
            public const string personality_foolish = "achievement.personality_foolish";
            public const string personality_greedy = "achievement.personality_greedy";
            public const string personality_righteous = "achievement.personality_righteous";
            public const string poludnica_love_zaldezo = "achievement.poludnica_love_zaldezo";
            public const string poludnica_love_madman = "achievement.poludnica_love_madman";
            public const string poludnica_love_polevik = "achievement.poludnica_love_polevik";
            public const string rich_priest = "achievement.rich_priest";
            /// <summary>
            /// Adding the prefix to a WeaponId works for some tools and not others: "achievement."
            /// + WeaponId.Bearpaw gives "achievement.tool_bearpaw", equal to tool_bearpaw, but
            /// "achievement." + WeaponId.Chainfork gives "achievement.tool_chained_fork", which
            /// matches no member, since this one is "achievement.tool_chainfork".
            /// </summary>
            public const string tool_bearpaw = "achievement.tool_bearpaw";
            public const string tool_cartwheel = "achievement.tool_cartwheel";
            public const string tool_chainfork = "achievement.tool_chainfork";
            public const string tool_shovel = "achievement.tool_shovel";
            public const string tool_sickle = "achievement.tool_sickle";
            public const string trick_threat = "achievement.trick_threat";
            public const string vodnik_free = "achievement.vodnik_free";
            public const string vodnik_kill = "achievement.vodnik_kill";
            public const string water_muddy = "achievement.water_muddy";
            public const string water_pure = "achievement.water_pure";
            public const string one_handed_blacksmith = "achievement.one_handed_blacksmith";
        }

        /// <summary>
        /// A Unity PropertyAttribute that carries one string. Deriving from
        /// UnityEngine.PropertyAttribute lets a PropertyDrawer registered for this type with
        /// CustomPropertyDrawer read the attribute instance, and so its StaticPath, when the
        /// inspector draws a field marked with it. Because the class is nested, outside code writes
        /// it as [Strings.DorvinoProperty("...")]; C# allows the Attribute suffix to be left off.
        /// An attribute argument must be a constant expression, so any const string from these
        /// classes can be passed directly.
        /// </summary>
        public class DorvinoPropertyAttribute : UnityEngine.PropertyAttribute
        {
            /// <summary>
            /// Public and writable after construction. The constructor copies its argument in
            /// without any check, so a null or empty path reaches whatever reads the field
            /// unchanged.
            /// </summary>
            public string StaticPath;
            public DorvinoPropertyAttribute(string staticPath)
            {
                StaticPath = staticPath;
            }
        }

        /// <summary>
        /// Holds ids for menus and for two scenes, "world" and "crossroads_camp", in one registry.
        /// The values follow no single pattern: most end in "_menu", but SaveSlotsMenu is
        /// "save_slots", EndGameMenu is "end_game" and PCLayoutRemapMenu is
        /// "ui_remap_buttons_layout_manager", so an id cannot be derived from its member name.
        /// CrossroadsMenu ("crossroads_menu") and CrossroadScene ("crossroads_camp") are different
        /// strings despite the close names.
        /// </summary>
        public class ScreenIds
        {
            public const string TitleMenu = "title_menu";
            public const string MainMenu = "main_menu";
            public const string PauseMenu = "pause_menu";
            public const string OptionsMenu = "options_menu";
            public const string ConfirmQuitMenu = "confirm_quit_menu";
            public const string ControllerButtonsMenu = "controller_button_layout_menu";
            public const string DeathMenu = "death_menu";
            public const string CraftingMenu = "crafting_menu";
            public const string ZaldezoUIMenu = "zaldezo_ui_menu";

            public const string CrossroadsMenu = "crossroads_menu";
            public const string ZaldezoStatsMenu = "zaldezo_stats_menu";
            public const string InventoryMenu = "inventory_menu";
            public const string CharacterMenu = "character_menu";

            public const string HintsMenu = "hints_menu";

            public const string CheatsMenu = "cheats_menu";

            public const string SaveSlotsMenu = "save_slots";
            public const string EndGameMenu = "end_game";
            public const string CreditsMenu = "credits_menu";

            public const string AchievementsMenu = "achievements_menu";

            public const string DifficultySelectionMenu = "difficulty_menu";

            public const string AnvilUpgradesMenu = "anvil_upgrades_menu";

            public const string SalvageMenu = "salvage_menu";
            public const string ChangelogMenu = "changelog_menu";

            public const string PCLayoutRemapMenu = "ui_remap_buttons_layout_manager";

            public const string WorldScene = "world";

            public const string CrossroadScene = "crossroads_camp";

            /// <summary>
            /// Holds all twenty-six ids declared above, menus and scenes mixed, TitleMenu at index
            /// 0. The order differs from declaration in places: HintsMenu follows EndGameMenu, and
            /// WorldScene and CrossroadScene sit between CreditsMenu and AchievementsMenu. The
            /// getter returns the one shared array rather than a copy, so writing into an element
            /// changes what every later caller sees.
            /// </summary>
            public static string[] Values { get { return values; } }
            static string[] values = new string[] {
                TitleMenu,
                MainMenu,
                PauseMenu,
                OptionsMenu,
                ConfirmQuitMenu,
                ControllerButtonsMenu,
                DeathMenu,
                CraftingMenu,
                ZaldezoUIMenu,

                CrossroadsMenu,
                ZaldezoStatsMenu,
                InventoryMenu,
                CharacterMenu,

                CheatsMenu,
                SaveSlotsMenu,
                EndGameMenu,
                HintsMenu,
                CreditsMenu,
                WorldScene,
                CrossroadScene,
                AchievementsMenu,
                DifficultySelectionMenu,
                AnvilUpgradesMenu,
                SalvageMenu,
                ChangelogMenu,
                PCLayoutRemapMenu
            };
        }

        /// <summary>
        /// Map category names. Each value ends in " Map" and contains spaces and capitals, so it
        /// must be given exactly as written; FavouritesMenu is "Quick Menu Map", text that cannot
        /// be built from the member name. Zaldezo, Prompt, Movement and Pause all begin with
        /// "Zaldezo", while UI, Dialogue, Cutscenes and FavouritesMenu do not.
        /// </summary>
        public class RewiredMaps
        {
            public const string Zaldezo = "Zaldezo Map";
            public const string UIMap = "UI Map";
            public const string Dialogue = "Dialogue Map";
            public const string Prompt = "Zaldezo Prompt Map";
            public const string Movement = "Zaldezo Movement Map";
            public const string Pause = "Zaldezo Pause Map";
            public const string Cutscenes = "Cutscene Map";
            public const string FavouritesMenu = "Quick Menu Map";
        }

        /// <summary>
        /// Layout names, one per kind of device. Unlike the map names above they are single words
        /// with no spaces, each "Zaldezo" + a device word + "Layout"; Controller's device word is
        /// "Joy", so its value is "ZaldezoJoyLayout".
        /// </summary>
        public class RewiredLayouts
        {
            public const string Keyboard = "ZaldezoKeyboardLayout";
            public const string Controller = "ZaldezoJoyLayout";
            public const string Mouse = "ZaldezoMouseLayout";
            public const string TouchController = "ZaldezoTouchLayout";
        }

        /// <summary>
        /// The same text "Player" is also Tags.Player and LayerMasks.Player, but those belong to
        /// other registries and agree with this one only in spelling, so a change here does not
        /// carry over to them.
        /// </summary>
        public class RewiredPlayers
        {
            public const string Player = "Player";
        }

        public class CharacterGraphics
        {
            /// <summary>
            /// Zaldezo has two graphics sets, swapped by these names, one for the normal form and one
            /// for the fly form.
            /// </summary>
            public const string ZaldezoNormal = "normal_graphics";
            public const string ZaldezoFly = "fly_graphics";
        }


        /// <summary>
        /// Clip names for animations. Values repeat across members: "death" is held by Death,
        /// VodyanoyMamaPuddleDeath, BearTrapDestroyed and CombatBlockerDeath; "melee_attack" by
        /// HenMelee, NightingaleMeleeAttack, MorozkoMeleeAttack and MeleeAttack; "appear" by
        /// Appear, CombatBlockerAppear and KoscheiSteadAppear. A clip name therefore means
        /// something only together with the character it is played on, and comparing two strings
        /// cannot say which member produced them. Many clips come as start, loop and end sets
        /// sharing a prefix, with some adding a charged, stagger or hit-obstacle variant.
        /// </summary>
        public class Animations
        {
            /// <summary>
            /// "idle" is also the value of FriendlyVFXLoop, CombatBlockerIdle and DorvinoHutIdle,
            /// and "run" on the next line is also KoscheiSteadRun, so these general names double as
            /// those characters' clip names.
            /// </summary>
            public const string Idle = "idle";
            public const string Run = "run";
            /// <summary>
            /// Same text, "dodge", as EnemyDodge further down; ZaldezoDodgeCharged is this value
            /// with "_charged" appended.
            /// </summary>
            public const string ZaldezoDodge = "dodge";
            public const string ZaldezoDodgeCharged = "dodge_charged";
            public const string ZaldezoMeleeRangedAnticipation = "attack_anticipation";
            /// <summary>
            /// The ranged attack is named in parts: a start clip, a loop in plain, up and down
            /// versions, and an end clip in plain and charged versions, all under the "ranged_"
            /// prefix.
            /// </summary>
            public const string ZaldezoRangedStart = "ranged_start";
            public const string ZaldezoRangedLoop = "ranged_loop";
            public const string ZaldezoRangedLoopUp = "ranged_loop_up";
            public const string ZaldezoRangedLoopDown = "ranged_loop_down";
            public const string ZaldezoRangedEnd = "ranged_end";
            public const string ZaldezoRangedEndCharged = "ranged_end_charged";
            /// <summary>
            /// ZaldezoMeleeRangedAnticipation and ZaldezoAttackAnticipation share the value
            /// "attack_anticipation". Both play the same clip, and a comparison by value cannot
            /// tell them apart.
            /// </summary>
            public const string ZaldezoMelee = "melee1";
            public const string ZaldezoAttackAnticipation = "attack_anticipation";
            /// <summary>
            /// The charged melee uses the same start, loop and end split as the ranged clips, each
            /// under "melee_charged_"; ZaldezoMelee above is "melee1", a single numbered clip with
            /// no set around it.
            /// </summary>
            public const string ZaldezoMeleeChargedStart = "melee_charged_start";
            public const string ZaldezoMeleeChargedLoop = "melee_charged_loop";
            public const string ZaldezoMeleeChargedEnd = "melee_charged_end";

            /// <summary>
            /// This list holds only the enemy animations named below, not the Zaldezo animations
            /// above. Editor choices built from it show just these eighteen entries.
            /// </summary>
            public static string[] Values { get { return values; } }
            /// <summary>
            /// The initializer names constants declared further down, which works because each of
            /// them is a const with a fixed value. If one were changed to a static readonly field
            /// declared below this array, it would still be null when the array is built, because
            /// static fields are set in the order they are written, and that entry would hold null.
            /// </summary>
            static string[] values = new string[] {
                BoarChargeStart,
                BoarChargeLoop,
                BoarChargeEnd,
                HeadbuttStart,
                HeadbuttLoop,
                HeadbuttEnd,
                HeadbuttChargeStart,
                HeadbuttChargeLoop,
                HeadbuttChargeEnd,
                HeadbuttChargeHitEnvironment,
                Stagger,
                SickleChargeStart,
                SickleChargeLoop,
                SickleChargeEnd,
                SickleChargeHitEnvironment,
                Block,
                MorozkoMeleeAttack,
                MorozkoStomp
            };

            public const string ZaldezoBlushing = "blushing";

            /// <summary>
            /// Shield parry has start, loop and end clips; a fourth, ZaldezoShieldParryMove, is
            /// declared further down among the tool clips, and ZaldezoShieldDash is a separate
            /// single clip.
            /// </summary>
            public const string ZaldezoShieldParryStart = "shield_parry_start";
            public const string ZaldezoShieldParryLoop = "shield_parry_loop";
            public const string ZaldezoShieldParryEnd = "shield_parry_end";

            public const string ZaldezoInvisOn = "invis_on";
            public const string ZaldezoInvisOff = "invis_off";

            public const string ZaldezoRevive = "revive";

            /// <summary>
            /// Bearclaw uses start, idle and end rather than start, loop and end, so a name built
            /// as "bearclaw_loop" matches no member.
            /// </summary>
            public const string ZaldezoBearclawStart = "bearclaw_start";
            public const string ZaldezoBearclawIdle = "bearclaw_idle";
            public const string ZaldezoBearclawEnd = "bearclaw_end";

            public const string ZaldezoShieldDash = "shield_dash";

            public const string ZaldezoSleep = "sleeping";
            public const string ZaldezoGetUp = "getup";

            /// <summary>
            /// This clip name, "shovel_dig", and CombatMoveNames.ZaldezoDigg, "ZaldezoDigg", share
            /// a member name but not a value. The same holds elsewhere: Animations.KoscheiMeleeAxe
            /// is "attack_axe" while CombatMoveNames.KoscheiMeleeAxe is "KoscheiMeleeAxe", so the
            /// two classes cannot stand in for each other.
            /// </summary>
            public const string ZaldezoDigg = "shovel_dig";
            public const string ZaldezoGainTool = "gain_tool";
            public const string ScytheWhirlwind = "sickle_whirlwind_loop";
            public const string SickleAttack = "sickle_attack";
            public const string ZaldezoShieldParryMove = "shield_parry_move";

            /// <summary>
            /// Hook throw is a start, loop and end set under "hook_throw_", the same shape as the
            /// Chort hook pull set further down but with different text.
            /// </summary>
            public const string ZaldezoHookStart = "hook_throw_start";
            public const string ZaldezoHookLoop = "hook_throw_loop";
            public const string ZaldezoHookEnd = "hook_throw_end";

            public const string ZaldezoDrink = "drink";

            public const string ZaldezoLearnNewRune = "learn_new_rune";

            /// <summary>
            /// Kerchief use is another start, loop and end set, under "use_kerchief_".
            /// </summary>
            public const string ZaldezoUseKerchiefStart = "use_kerchief_start";
            public const string ZaldezoUseKerchiefLoop = "use_kerchief_loop";
            public const string ZaldezoUseKerchiefEnd = "use_kerchief_end";

            //Bukavac animation names
            public const string BukavacSpit = "spit";
            /// <summary>
            /// BukavacJump and BukavacLand have the same text as NightingaleJump and
            /// NightingaleLand. The Bukavac spit, jump and land values, and Death's "death", also
            /// equal AnimParameters.BukavacSpit, BukavacJump, BukavacLand and BukavacDeath, which
            /// name animator parameters rather than clips.
            /// </summary>
            public const string BukavacJump = "jump";
            public const string BukavacJumpSimple = "jump_simple";
            public const string BukavacLand = "land";
            public const string BukavacPuke = "puke";
            /// <summary>
            /// The yield clips are a start and a loop followed by one of two endings, success or
            /// failure, instead of a single end clip.
            /// </summary>
            public const string BukavacYieldFailure = "yield_failure";
            public const string BukavacYieldLoop = "yield_loop";
            public const string BukavacYieldStart = "yield_start";
            public const string BukavacYieldSuccess = "yield_success";

            // Common
            public const string Death = "death";

            // Projectile animations
            public const string ProjectileSplash = "splash";

            // King Animations
            public const string KingPointing = "pointing";

            //Big Hen
            public const string HenStomp = "stomp";
            /// <summary>
            /// HenMelee is "melee_attack" like MorozkoMeleeAttack, and HenStomp's "stomp" equals
            /// MorozkoStomp. Both Morozko members are in Values, so picking either from that list
            /// produces a string equal to the hen's clip of the same kind.
            /// </summary>
            public const string HenMelee = "melee_attack";
            public const string HenGettingUp = "getting_on_feet";
            public const string HenSittingDown = "sitting_on_ground";
            public const string HenSittingIdle = "sitting_idle";

            // Vodyanoy
            public const string VodyanoyKidHide = "hide";
            /// <summary>
            /// Kid and mama share "hide" and "unhide", and the mama's puddle spawn and death reuse
            /// the common "spawn" and "death", so only the character playing them tells these
            /// apart.
            /// </summary>
            public const string VodyanoyKidUnhide = "unhide";
            public const string VodyanoyMamaMelee = "melee";
            public const string VodyanoyMamaHide = "hide";
            public const string VodyanoyMamaUnhide = "unhide";
            public const string VodyanoyMamaPuddleSpawn = "spawn";
            public const string VodyanoyMamaPuddleDeath = "death";
            public const string VodyanoyMamaIdleChildren = "idle_playing_with_children";
            public const string VodyanoyMamaIdleChildrenAfterBandits = "idle_playing_with_children_after_eating_bandits";

            //Item
            public const string ItemChestOpen = "open";
            /// <summary>
            /// BearTrapDestroyed reuses "death", the same as the common Death clip, while
            /// BearTrapClose and ItemChestOpen are the only "close" and "open" names here.
            /// </summary>
            public const string BearTrapClose = "close";
            public const string BearTrapDestroyed = "death";

            // FriendlyVFXS
            public const string FriendlyVFXSPawn = "spawn";
            public const string FriendlyVFXLoop = "idle";
            //Vodnik
            public const string VodnikHealing = "healing";
            public const string VodnikChant = "chant";

            //Common
            public const string Disappear = "disappear";
            /// <summary>
            /// Disappear's "disappear" is also held by NightingaleDissapear, KoscheiShieldDisappear
            /// and KoscheiSteadDisappear, and Appear's "appear" by CombatBlockerAppear and
            /// KoscheiSteadAppear.
            /// </summary>
            public const string Appear = "appear";

            //Combat blocker
            public const string CombatBlockerAppear = "appear";
            public const string CombatBlockerDeath = "death";
            public const string CombatBlockerIdle = "idle";
            // Fly
            public const string FlyRise = "rise";

            //Dorvino's Hut
            public const string DorvinoHutFall = "fall";
            /// <summary>
            /// DorvinoHutFall shares "fall" with NightingaleArrowFall, and DorvinoHutIdle shares
            /// "idle" with Idle.
            /// </summary>
            public const string DorvinoHutIdle = "idle";

            //Common
            public const string Scream = "scream";
            /// <summary>
            /// Stagger is the only one of these three in Values. Its text "stagger" differs from
            /// the longer stagger clips such as "stagger_during_channeling" for the Samovila
            /// members and "heal_stagger" for BigBear, so an equality test with "stagger" does not
            /// catch them, while a Contains test would.
            /// </summary>
            public const string Stagger = "stagger";
            public const string Disarm = "disarm";

            //Nightingale
            public const string NightingaleAmbush = "ambush";
            /// <summary>
            /// In the Stuhac and Likho pairs the recovery clip is the base name with
            /// "_with_recovery" appended, but here the short throw is "throw_knife_short" and the
            /// recovery throw "throw_knife_with_recovery", so neither can be built from the other.
            /// </summary>
            public const string NightingaleDissapear = "disappear";
            public const string NightingaleJump = "jump";
            public const string NightingaleLand = "land";
            public const string NightingaleMeleeAttack = "melee_attack";
            public const string NightingaleShoorArrow = "shoot_arrow";
            public const string NightingaleThrowKnife = "throw_knife_short";
            public const string NightingaleThrowKnifeWithRecovery = "throw_knife_with_recovery";
            public const string NightingaleThrowSatchel = "throw_satchel";
            public const string NightingaleWhistle = "whistle";
            public const string NightingaleArrowFall = "fall";
            public const string NightingaleArrowShortFall = "short_fall";

            // Poludnica
            public const string HeadbuttStart = "headbutt_start";
            /// <summary>
            /// HeadbuttStart, HeadbuttLoop and HeadbuttEnd are in Values. The charge set below
            /// inserts "_charge" after "headbutt" and adds a fourth clip for hitting an obstacle,
            /// so "headbutt_start" and "headbutt_charge_start" are separate clips.
            /// </summary>
            public const string HeadbuttLoop = "headbutt_loop";
            public const string HeadbuttEnd = "headbutt_end";
            public const string SummonPitcher = "summon_pitcher";
            public const string StaggerWithPithcer = "stagger_with_pitcher";
            public const string SummonBeam = "summon_beam";
            public const string SummonMiror = "summon_mirror";
            public const string GetAngry = "get_angry";

            // Polevik
            public const string HeadbuttChargeStart = "headbutt_charge_start";
            /// <summary>
            /// The member names say HitEnvironment, but both this value and
            /// SickleChargeHitEnvironment end in "_hit_obstacle", so matching by text has to use
            /// the value.
            /// </summary>
            public const string HeadbuttChargeLoop = "headbutt_charge_loop";
            public const string HeadbuttChargeEnd = "headbutt_charge_end";
            public const string HeadbuttChargeHitEnvironment = "headbutt_charge_hit_obstacle";

            /// <summary>
            /// The sickle charge has the same four parts as the headbutt charge, under
            /// "sickle_charge_"; all eight charge clips are in Values.
            /// </summary>
            public const string SickleChargeStart = "sickle_charge_start";
            public const string SickleChargeLoop = "sickle_charge_loop";
            public const string SickleChargeEnd = "sickle_charge_end";
            public const string SickleChargeHitEnvironment = "sickle_charge_hit_obstacle";

            // Bird
            public const string CrowLandOnRock = "land_on_rock";
            public const string CrowDropItem = "crow_drop";

            // Item
            public const string WorldItemDrop = "drop";
            /// <summary>
            /// Item clips: a drop, a fall from the sky, a collect and a give, each a single clip
            /// with no loop.
            /// </summary>
            public const string WorldItemFallFromSky = "fall_from_sky";
            public const string WorldItemCollect = "collect";
            public const string WorldItemGive = "give";

            // Night Flower
            public const string NuzdhaCrackerdIdle = "cracked_rock";
            public const string NuzdhaIdleRock = "idle_rock";
            public const string NuzdhaLeaveAngry = "leave_angry";
            public const string NuzdhaLeaveTapRock = "leave_tap_rock";

            //Koschei
            public const string KoscheiChannelingStart = "channel_start";
            /// <summary>
            /// Koschei's channel set has start, loop and end, while the teleport and near-death
            /// teleport each have only a start and an end. The four melee clips are "attack_" + the
            /// weapon, and the shield's "disappear" is the same text as the steed's and as the
            /// common Disappear.
            /// </summary>
            public const string KoscheiChannelingLoop = "channel_loop";
            public const string KoscheiChannelingEnd = "channel_end";
            public const string KoscheiMeleeAxe = "attack_axe";
            public const string KoscheiMeleeLongSword = "attack_longsword";
            public const string KoscheiMeleeShortSword = "attack_shortsword";
            public const string KoscheiMeleeMace = "attack_mace";
            public const string KoscheiShieldHit = "was_hit";
            public const string KoscheiShieldDisappear = "disappear";
            public const string KoscheiTeleportStart = "teleport_start";
            public const string KoscheiTeleportEnd = "teleport_end";
            public const string KoscheiNearDeathTeleportStart = "near_death_teleport_start";
            public const string KoscheiNearDeathTeleportEnd = "near_death_teleport_end";
            public const string KoscheiSteadAppear = "appear";
            public const string KoscheiSteadDisappear = "disappear";
            public const string KoscheiSteadRun = "run";

            // Boar
            public const string BoarChargeStart = "charge_start";
            /// <summary>
            /// These three are the first three entries of Values, at indices 0, 1 and 2.
            /// </summary>
            public const string BoarChargeLoop = "charge_loop";
            public const string BoarChargeEnd = "charge_end";

            //PsoglavWife
            public const string PsoglavWifeThrowSteak = "throw_steak";

            //Unfortunately, animations are different with no real convention between them, so some
            //of them need special names
            public const string Block = "block";
            public const string MorozkoMeleeAttack = "melee_attack";
            public const string MorozkoStomp = "stomp";
            /// <summary>
            /// The sprite summon has start, loop and end clips plus a fourth, "summon_sprite_full";
            /// breathing in and breathing out each have their own start, loop and end. Values ends
            /// with Block, MorozkoMeleeAttack and MorozkoStomp.
            /// </summary>
            public const string MorozkoSummonSpriteStart = "summon_sprite_start";
            public const string MorozkoSummonSpriteLoop = "summon_sprite_loop";
            public const string MorozkoSummonSpriteEnd = "summon_sprite_end";
            public const string MorozkoSummonSpriteFull = "summon_sprite_full";
            public const string MorozkoBreatheInStart = "breathe_in_start";
            public const string MorozkoBreatheInLoop = "breathe_in_loop";
            public const string MorozkoBreatheInEnd = "breathe_in_end";
            public const string MorozkoBreatheOutStart = "breathe_out_start";
            public const string MorozkoBreatheOutLoop = "breathe_out_loop";
            public const string MorozkoBreatheOutEnd = "breathe_out_end";

            //StuhacBoss
            public const string StuhacBossBolt = "shoot_frost_bolt";
            /// <summary>
            /// StuhacBossBoltRecovery is StuhacBossBolt's text with "_with_recovery" appended; the
            /// wind blow is a start, loop and end set under "radial_wind_blow_".
            /// </summary>
            public const string StuhacBossBoltRecovery = "shoot_frost_bolt_with_recovery";
            public const string StuhacWindStart = "radial_wind_blow_start";
            public const string StuhacWindLoop = "radial_wind_blow_loop";
            public const string StuhacWindEnd = "radial_wind_blow_end";

            //chort
            public const string ChortHookPullEnd = "hook_pull_end";
            /// <summary>
            /// The hook pull set is declared end first, but its three clips are still start, loop
            /// and end under "hook_pull_". Heal is a plain "heal", separate from the BigBear clips
            /// that begin "heal_".
            /// </summary>
            public const string ChortHookPullStart = "hook_pull_start";
            public const string ChortHookPullLoop = "hook_pull_loop";
            public const string Heal = "heal";
            public const string ChortStenchOfEvil = "fart";

            //Striga
            public const string StrigaFlyIn = "fly_in";
            public const string StrigaFlyAway = "fly_away";

            //Samoviles
            public const string SamovilaCrinaChannelingStagger = "stagger_during_channeling";
            /// <summary>
            /// All three members hold "stagger_during_channeling", so any one of them gives the
            /// clip name for all three Samovila characters.
            /// </summary>
            public const string SamovilaKalinaChannelingStagger = "stagger_during_channeling";
            public const string SamovilaIrinaChannelingStagger = "stagger_during_channeling";
            public const string SamovilaEscape = "escape";

            //Likho
            public const string LikhoThrowLaugh = "laugh";
            /// <summary>
            /// LikhoThrowKnifeWithRecovery is LikhoThrowKnife's text with "_with_recovery"
            /// appended, the same pattern as the Stuhac bolt pair.
            /// </summary>
            public const string LikhoThrowKnife = "short_ranged_throw";
            public const string LikhoThrowKnifeWithRecovery = "short_ranged_throw_with_recovery";
            public const string LikhoPolishKnives = "polish_knives";

            //BigBear
            public const string Wounded = "wounded";
            /// <summary>
            /// Wounded is declared here without a BigBear prefix. The lightning clips are a start,
            /// loop and end set under "balalightning_", and healing is a start, loop and end set
            /// under "heal_" plus a fourth clip, "heal_stagger".
            /// </summary>
            public const string BigBearLightningStart = "balalightning_start";
            public const string BigBearLightningLoop = "balalightning_loop";
            public const string BigBearLightningEnd = "balalightning_end";
            public const string BigBearHealingEnd = "heal_end";
            public const string BigBearHealingStart = "heal_start";
            public const string BigBearHealingLoop = "heal_loop";
            public const string BigBearHealingStagger = "heal_stagger";

            //Rusalka
            public const string RusalkaTickleStart = "tickle_start";
            /// <summary>
            /// Tickle has start, loop and end plus a stagger clip, the same shape as the BigBear
            /// healing set; transformation is a single clip.
            /// </summary>
            public const string RusalkaTickleLoop = "tickle_loop";
            public const string RusalkaTickleEnd = "tickle_end";
            public const string RusalkaTickleStagger = "tickle_stagger";
            public const string RusalkaTransformation = "transformation";

            // Bad Luck
            public const string BadLuckBlinkLevel_0 = "blink_level0";
            /// <summary>
            /// The blink names are "blink_level" + n for n from 0 to 3, and the idle names
            /// "idle_level" + n for n from 0 to 4. Level 4 therefore has an idle clip but no blink
            /// clip here, and a name built as "blink_level" + 4 matches no member.
            /// </summary>
            public const string BadLuckBlinkLevel_1 = "blink_level1";
            public const string BadLuckBlinkLevel_2 = "blink_level2";
            public const string BadLuckBlinkLevel_3 = "blink_level3";
            public const string BadLuckIdleLevel_0 = "idle_level0";
            public const string BadLuckIdleLevel_1 = "idle_level1";
            public const string BadLuckIdleLevel_2 = "idle_level2";
            public const string BadLuckIdleLevel_3 = "idle_level3";
            public const string BadLuckIdleLevel_4 = "idle_level4";

            // Enemies common
            public const string EnemyDodge = "dodge";
            /// <summary>
            /// EnemyDodge is "dodge" like ZaldezoDodge, and Spawn's "spawn" is also held by
            /// VodyanoyMamaPuddleSpawn and FriendlyVFXSPawn.
            /// </summary>
            public const string Spawn = "spawn";
            public const string Attack = "attack";

            // Pickaxe
            public const string PickAxeAttackStart = "pickaxe_attack_start";
            /// <summary>
            /// The pickaxe attack has start, loop and end, plus a second end,
            /// "pickaxe_attack_end_finisher"; mining ore and the dash are single clips.
            /// </summary>
            public const string PickAxeAttackLoop = "pickaxe_attack_loop";
            public const string PickAxeAttackEnd = "pickaxe_attack_end";
            public const string PickAxeAttackEndFinisher = "pickaxe_attack_end_finisher";
            public const string PickAxeMineOre = "pickaxe_mine_ore";
            public const string ZaldezoPickaxeDash = "pickaxe_dash";

            // Ooze
            public const string OozeSplit = "split";
            /// <summary>
            /// OozeRise's "rise" is the same text as FlyRise.
            /// </summary>
            public const string OozeRise = "rise";
            public const string OozePartRecall = "recall";
            public const string OozeSwallowHammer = "swallow_hammer";

            // Leshy


            public const string LeshySelfBurrow = "L1_self_burrow";
            /// <summary>
            /// Leshy clips carry a level prefix, "L1_", "L2_" or "L3_". Level one has only the self
            /// burrow pair and "L1_scream_to_L2"; levels two and three add an idle, a scream and a
            /// hands burrow set of start, loop and end.
            /// </summary>
            public const string LeshySelfBurrowEnd = "L1_self_burrow_end";
            public const string LeshyL1ToL2Scream = "L1_scream_to_L2";

            public const string LeshySelfBurrowL2 = "L2_self_burrow";
            public const string LeshySelfBurrowEndL2 = "L2_self_burrow_end";
            public const string LeshyHandsBurrowStartL2 = "L2_hands_burrow_start";
            public const string LeshyHandsBurrowLoopL2 = "L2_hands_burrow_loop";
            public const string LeshyHandsBurrowEndL2 = "L2_hands_burrow_end";
            public const string LeshyIdleL2 = "L2_idle";
            public const string LeshyIdleL3 = "L3_idle";

            /// <summary>
            /// These add "_no_hands" to the level-two self burrow names declared above, giving a
            /// second pair for the same level.
            /// </summary>
            public const string LeshySelfBurrowNoHandsL2 = "L2_self_burrow_no_hands";
            public const string LeshySelfBurrowNoHandsEndL2 = "L2_self_burrow_no_hands_end";
            public const string LeshyScreamL2 = "L2_scream";

            public const string LeshySelfBurrowL3 = "L3_self_burrow";
            public const string LeshySelfBurrowEndL3 = "L3_self_burrow_end";
            /// <summary>
            /// ProduceGooL3 has no Leshy prefix in its member name, but its value carries the "L3_"
            /// level prefix like the rest.
            /// </summary>
            public const string ProduceGooL3 = "L3_produce_goo";
            public const string LeshyScreamL3 = "L3_scream";
            public const string LeshySpitL3 = "L3_spit";
            public const string LeshyHandsBurrowStartL3 = "L3_hands_burrow_start";
            public const string LeshyHandsBurrowLoopL3 = "L3_hands_burrow_loop";
            public const string LeshyHandsBurrowEndL3 = "L3_hands_burrow_end";

            // New animation definition.
            public const string MeleeAttack = "melee_attack";
            /// <summary>
            /// SweepAttack is "sweep" in lower case, while AnimParameters.ZaldezoSweep is "Sweep";
            /// an ordinal comparison treats them as different strings. MeleeAttack above is
            /// "melee_attack", shared with HenMelee, NightingaleMeleeAttack and MorozkoMeleeAttack.
            /// </summary>
            public const string SweepAttack = "sweep";

            // Small Leshy
            public const string SmallLeshyRaiseShieldStart = "raise_shield_start";
            public const string SmallLeshyRaiseShieldLoop = "raise_shield_loop";
            public const string SmallLeshyRaiseShieldEnd = "raise_shield_end";
            public const string SmallLeshyTendrilLashStart = "tendril_lash_start";
            public const string SmallLeshyTendrilLashLoop = "tendril_lash_loop";
            public const string SmallLeshyTendrilLashEnd = "tendril_lash_end";

            // Money hater
            public const string MoneyHaterTransition = "transition_to_combat";
        }

        /// <summary>
        /// Animator parameter names, not clip names. The class is internal, so only code in the
        /// same assembly can reach it. The Zaldezo parameters are Pascal case, while the four
        /// Bukavac ones are lower case and equal the clip names Animations.BukavacSpit,
        /// BukavacJump, BukavacLand and Death, so which kind of name a string is has to be known
        /// from where it is used.
        /// </summary>
        internal class AnimParameters
        {
            public const string ZaldezoSpeedMultiplier = "SpeedMultiplier";
            public const string ZaldezoThrowInput = "ThrowInput";
            public const string ZaldezoDodgeInput = "DodgeInput";
            public const string ZaldezoMeleeInput = "MeleeInput";
            // Used for defining which attack comes next while another is being played
            public const string ZaldezoComboInput = "ComboMelee1";
            /// <summary>
            /// ZaldezoSweep is "Sweep" and ZaldezoNextMoveFire "NextMoveFire"; the Zaldezo
            /// parameters here equal their member name minus the "Zaldezo" prefix, except
            /// ZaldezoComboInput, which is "ComboMelee1", and ZaldezoDied, which keeps the prefix
            /// in its value.
            /// </summary>
            public const string ZaldezoSweep = "Sweep";
            public const string ZaldezoNextMoveFire = "NextMoveFire";

            public const string BukavacSpit = "spit";
            public const string BukavacJump = "jump";
            public const string BukavacLand = "land";
            public const string BukavacDeath = "death";

            public const string ZaldezoDied = "ZaldezoDied";
        }

        /// <summary>
        /// Five input names. Melee and Dodge have the same text as ZaldezoActionSet.Melee and
        /// Dodge, but Throw has no counterpart there, where the ranged action is "Ranged". Within
        /// Strings the simple name Input refers to this class, so code written inside Strings that
        /// wants Unity's Input class has to write UnityEngine.Input.
        /// </summary>
        internal class Input
        {
            public const string Horizontal = "Horizontal";
            public const string Vertical = "Vertical";

            public const string Melee = "Melee";
            public const string Throw = "Throw";
            public const string Dodge = "Dodge";
        }

        /// <summary>
        /// Entity tags in lower snake case, internal to the assembly. Some share a word with other
        /// registries but not its case: EntityTags.Underground is "underground" while
        /// LayerMasks.Underground and AnimationEvents.Underground are "Underground", and
        /// EntityTags.Enemy "enemy" is not Tags.Enemy "Enemy", so ordinal comparisons keep them
        /// apart. ZaldezoHammer's "zaldezo_hammer" is also the value of
        /// ZaldezoAnimation.HammerSlotName.
        /// </summary>
        internal class EntityTags
        {
            public const string Enemy = "enemy";
            public const string Hitable = "hitable";
            public const string Collidable = "collidable";
            public const string Gap = "gap";
            public const string Jumpable = "jumpable";
            public const string Filler = "filler";
            public const string BehaviourTreeOwner = "behaviour_tree_owner";
            public const string MovingEntity = "moving_entity";
            public const string Zaldezo = "zaldezo";
            public const string ZaldezoHammer = "zaldezo_hammer";
            public const string PickableObject = "pickable_object";
            public const string Spikes = "spikes";
            public const string Exploding = "exploding";
            public const string Monolith = "monolith";
            public const string Throwback = "throwback";
            public const string CharmImmune = "charm_immune";
            public const string LocalizedString = "localized_string";

            /// <summary>
            /// The four start sensors differ only in their last word, princess, wife, treasure or
            /// firebird, after "sensor_start_".
            /// </summary>
            public const string SensorStartPrincess = "sensor_start_princess";
            public const string SensorStartWife = "sensor_start_wife";
            public const string SensorStartTreasure = "sensor_start_treasure";
            public const string SensorStartFirebird = "sensor_start_firebird";

            /// <summary>
            /// Boss room, combat room and road sensors all sit under "sensor_", like the start
            /// sensors above, so a StartsWith test on "sensor_" matches every sensor tag.
            /// </summary>
            public const string SensorBossRoom = "sensor_boss_room";
            public const string SensorCombatRoom = "sensor_combat_room";
            public const string SensorRoad = "sensor_road";
            public const string SensorPromptHighlight = "sensor_prompt_higlight";
            public const string SensorPromptAction = "sensor_promp_action";
            public const string Shield = "shield";
            public const string Projectile = "projectile";
            public const string Deflect = "deflect";
            public const string HammerDeflection = "hammer_deflection";
            public const string DodgeRanged = "dodge_ranged";
            public const string Ghost = "ghost";
            public const string Detachable = "detachable";
            /// <summary>
            /// Ten tags share the "pickaxe_" prefix. Two of them extend "pickaxe_extra_damage" with
            /// "_unclean" and "_magic", so a StartsWith test for "pickaxe_extra_damage" matches
            /// three tags, and one for "pickaxe_extra" matches four once "pickaxe_extra_kopeks" is
            /// counted.
            /// </summary>
            public const string PickaxeDisarm = "pickaxe_disarm";
            public const string PickaxeExtraKopeks = "pickaxe_extra_kopeks";
            public const string PickaxeExtraDamage = "pickaxe_extra_damage";
            public const string PickaxeSelfHarm = "pickaxe_self_harm";
            public const string PickaxeIncreasingDamage = "pickaxe_increasing_damage";
            public const string PickaxeExtraDamageUnclean = "pickaxe_extra_damage_unclean";
            public const string PickaxeExtraDamageMagic = "pickaxe_extra_damage_magic";
            public const string PickaxeChanceCritical = "pickaxe_chance_critical";
            public const string PickaxeLowerStaminaCost = "pickaxe_lower_stamina_cost";
            public const string PickaxeTimeDilation = "pickaxe_time_dilation";

            public const string Underground = "underground";
            public const string CombatBlocker = "combat_blocker";

            // Generic enemy/people tags
            public const string Unclean = "unclean";
            /// <summary>
            /// PickaxeExtraDamageUnclean ends in this tag's text, "unclean", but
            /// PickaxeExtraDamageMagic ends in "magic", not in Magical's "magical", so the two
            /// pickaxe tags cannot both be built by appending a group tag.
            /// </summary>
            public const string Human = "human";
            public const string Beast = "beast";
            public const string Magical = "magical";

            // Bukavac tags
            public const string Backstabed = "backstabed";

            // Stuhac tags
            public const string Stuhac = "stuhac";

            // Chort tags
            public const string ChortTarget = "chort_target";

            /// <summary>
            /// LikhoRoomTag is "likho", while CharacterNames.Likho is "Likho"; an ordinal
            /// comparison treats the two as different.
            /// </summary>
            public const string LikhoRoomTag = "likho";
            public const string Boss = "boss";

            public const string Friend = "friend";

            /// <summary>
            /// SporePod here is "spore_pod", while CharacterNames.SporePod is "SporePod", so the
            /// tag and the character name are separate strings.
            /// </summary>
            public const string Corrupted = "corrupted";
            public const string SporePod = "spore_pod";

            /// <summary>
            /// Each corrupted animal tag is Corrupted + "_" + the plain animal tag: "corrupted" +
            /// "_" + Wolf gives "corrupted_wolf", equal to CorruptedWolf, and the same holds for
            /// boar and bear. CharacterNames.CorruptedWolf is "Corrupted Wolf", with a space and
            /// capitals, so tags and character names cannot be swapped.
            /// </summary>
            public const string CorruptedWolf = "corrupted_wolf";
            public const string CorruptedBoar = "corrupted_boar";
            public const string CorruptedBear = "corrupted_bear";
            public const string Wolf = "wolf";
            public const string Bear = "bear";
            public const string Boar = "boar";

            public const string LeshyHatchingPod = "leshy_hatching_pod";

            /// <summary>
            /// The level-one value has no level suffix, while the level-two and level-three values
            /// end in "_L2" and "_L3", so "leshy_teleport_target" + "_L1" matches no tag. Because
            /// the level-one value is a prefix of the other two, a StartsWith test on it matches
            /// all three.
            /// </summary>
            public const string LeshyTelportTarget_L1 = "leshy_teleport_target";
            public const string LeshyTelportTarget_L2 = "leshy_teleport_target_L2";
            public const string LeshyTelportTarget_L3 = "leshy_teleport_target_L3";
            public const string FlyRepellent = "fly_repellent";
            public const string Fly = "fly";
            public const string VileTongue = "vile_tongue";
            public const string SillyHammer = "silly_hammer";
        }

        internal class RoomTags
        {
            public const string Combat = "combat";

            /// Type of room identification
            public const string Treasure = "treasure";

            /// Individual room tagging based on the reward
            public const string ShovelTreasure = "dig_spot";
            /// <summary>
            /// The chest tags do not repeat WeaponId text: the chainfork chest is
            /// "chest_chainedfork" while WeaponId.Chainfork is "tool_chained_fork", and
            /// ShovelTreasure is "dig_spot" with no tool name in it, so a room tag cannot be built
            /// from a weapon id.
            /// </summary>
            public const string ChainforkTreasure = "chest_chainedfork";
            public const string BearpawTreasure = "chest_bearpaw";
            public const string SickleTreasure = "chest_sickle";
        }

        /// <summary>
        /// Internal item tags. MagicItem's "magic_item" is also the value of
        /// ZaldezoAnimation.MagicItemSlotName; the two registries share that one string only in
        /// spelling.
        /// </summary>
        internal class DorvinoTags
        {
            public const string MagicItem = "magic_item";
            public const string QuestItem = "quest_item";
        }

        /// <summary>
        /// Six environment names in lower snake case. Three of them contain "forest", so a
        /// Contains("forest") test matches forest, creepy_forest and corrupted_forest alike, and
        /// only an equality test picks out Forest itself.
        /// </summary>
        internal class EnvironmentTags
        {
            public const string Forest = "forest";
            public const string Farms = "farms";
            public const string CreepyForest = "creepy_forest";
            public const string Winter = "winter";
            public const string Swamp = "swamp";
            public const string CorruptedForest = "corrupted_forest";
        }

        /// <summary>
        /// Tags with capitalised values, internal to the assembly. MainCamera and Player are
        /// spelled like the tags Unity predefines in every project. Curse alone is lower case,
        /// "curse", so a case-sensitive lookup of "Curse" will not find it.
        /// </summary>
        internal class Tags
        {
            public const string Enemy = "Enemy";
            public const string JumpyBoss = "JumpyBoss";
            public const string Bukavac = "Bukavac";
            public const string Player = "Player";
            public const string Projectile = "Projectile";
            public const string HeroProjectile = "HeroProjectile";
            public const string Shadows = "Shadows";
            public const string HeroHammer = "HeroHammer";
            public const string HurtboxCollider = "HurtboxCollider";
            public const string Room = "Room";
            public const string SpawnPoint = "SpawnPoint";
            public const string MainCamera = "MainCamera";
            public const string InGameCamera = "InGameCamera";
            public const string UICamera = "UICamera";
            public const string PickableObject = "PickableObject";
            public const string GameState = "GameState";
            public const string Curse = "curse";
        }

        /// <summary>
        /// Strings related to animations
        /// </summary>
        public class AnimationEvents
        {
            /// <summary>
            /// Event dispatched when an animation starts
            /// </summary>
            public const string Start = "Start";
            /// <summary>
            /// Event dispatched when in an animation, the interesting action happens (eg. damage start and stop)
            /// </summary>
            public const string AnimationPeak = "Peak";
            /// <summary>
            /// Event dispatched when a jump starts
            /// </summary>
            public const string Jump = "Jump";

            /// <summary>
            /// Values in this class mostly equal their member names, but LaunchProjectile is
            /// "AnimLaunchProjectile", AnimationPeak is "Peak" and ScreenShake is "Screenshake"
            /// with a lower-case s, so these three cannot be recovered from the member name.
            /// Footstep here and AudibleEvents.Footstep hold the same text.
            /// </summary>
            public const string Hurtbox = "Hurtbox";

            public const string AnticipationEnd = "AnticipationEnd";

            public const string Complete = "Complete";

            public const string Translation = "Translation";

            public const string Land = "Land";

            public const string Footstep = "Footstep";

            public const string LaunchProjectile = "AnimLaunchProjectile";

            public const string RecoveryStart = "RecoveryStart";

            public const string IsInAir = "IsInAir";

            public const string HitGround = "HitGround";

            public const string Shoot = "Shoot";

            public const string Interrupted = "Interrupted";

            public const string Colliders = "Colliders";

            public const string Flying = "Flying";

            public const string Parry = "Parry";

            public const string StartVFX = "StartVFX";

            public const string InputBuffering = "InputBuffering";

            public const string CancellableByDodge = "CancellableByDodge";

            public const string Powershot = "Powershot";

            public const string Invis = "Invis";

            public const string EnableHammer = "EnableHammer";

            public const string EnableItemHandSlot = "EnableItemHandSlot";

            public const string EnableItemHipSlot = "EnableItemHipSlot";

            public const string Half = "Half";

            public const string Parryable = "Parryable";

            public const string IsTargetting = "IsTargetting";

            public const string Deflect = "Deflect";

            public const string WhirlwindStart = "WhirlwindStart";

            public const string Underground = "Underground";

            public const string RaiseSpikes = "RaiseSpikes";

            public const string Pickup = "Pickup";

            public const string Drop = "Drop";

            public const string ScreenShake = "Screenshake";

            public const string HammerTrailEnabled = "HammerTrailEnabled";

            /// <summary>
            /// Start, AnimationPeak and Jump lead the list at indices 0 to 2 in the order declared,
            /// and HammerTrailEnabled is last. The getter hands out the array itself, so any caller
            /// can overwrite an entry and every later reader sees the change.
            /// </summary>
            public static string[] Values { get { return values; } }
            static string[] values = new string[] {
                Start,
                AnimationPeak,
                Jump,
                Hurtbox,
                AnticipationEnd,
                Complete,
                Translation,
                Land,
                Footstep,
                LaunchProjectile,
                RecoveryStart,
                IsInAir,
                HitGround,
                Shoot,
                Interrupted,
                Colliders,
                Flying,
                StartVFX,
                Invis,
                EnableHammer,
                EnableItemHandSlot,
                EnableItemHipSlot,
                Half,
                Parryable,
                IsTargetting,
                WhirlwindStart,
                Underground,
                RaiseSpikes,
                Drop,
                HammerTrailEnabled
            };
        }

        /// <summary>
        /// General event strings'
        /// </summary>
        public class AudibleEvents
        {
            /// <summary>
            /// Event dispatched when animation interacts!
            /// </summary>
            public const string OnHit = "OnHit";
            
            /// <summary>
            /// Footstep has the same text as AnimationEvents.Footstep, so a "Footstep" string
            /// matches a member of both classes.
            /// </summary>
            public const string Footstep = "Footstep";

            public const string AnimationStart = "AnimationStart";

            public const string CustomAnimationEvent = "CustomAnimationEvent";

            /// <summary>
            /// The getter returns ValuesList, which holds the four events declared above with OnHit
            /// at index 0. The private setter has an empty body, so an assignment to Values inside
            /// this class does nothing and ValuesList keeps its array.
            /// </summary>
            public static string[] Values { get { return ValuesList; } private set { } }
            static string[] ValuesList = new string[] { OnHit, Footstep, AnimationStart, CustomAnimationEvent };
        }

        /// <summary>
        /// These values are layer names, not bit masks; a name must be turned into a layer index or
        /// mask, for example with LayerMask.NameToLayer or LayerMask.GetMask, before a physics
        /// query can use it. Each value equals its member name except HitableEnvironment, which is
        /// "Hitable_Environment". Default and UI carry the names of layers Unity creates in every
        /// project.
        /// </summary>
        public class LayerMasks
        {
            public const string Environment = "Environment";
            public const string Enemy = "Enemy";
            public const string Player = "Player";
            public const string EnvironmentGap = "EnvironmentGap";
            public const string EnvironmentBox = "EnvironmentBox";
            public const string HitableEnvironment = "Hitable_Environment";
            public const string Outlines = "Outlines"; // Empty layer for all outlines objects to avoid flickering
            public const string Default = "Default";
            public const string UI = "UI";
            public const string Damager = "Damager";
            public const string RaltenexOverlay = "RaltenexOverlay";
            public const string Underground = "Underground";
            public const string Projectiles = "Projectiles";
            public const string WorldItems = "WorldItems";

            /// <summary>
            /// Twelve layer names with Environment at index 0 and WorldItems last at index 11.
            /// LayerMask.GetMask takes a params array of names, so this array can be passed to it
            /// whole to build one combined mask.
            /// </summary>
            public static string[] Values { get { return values; } }
            static string[] values = new string[] {
                Environment,
                Enemy,
                Player,
                EnvironmentGap,
                EnvironmentBox,
                Outlines,
                Default,
                Damager,
                RaltenexOverlay,
                Underground,
                Projectiles,
                WorldItems
            };
        }

        public class ZaldezoAnimation
        {
            //Slots are where the remaining step happens, in this case, the changes in activeness.
            public const string HammerSlotName = "zaldezo_hammer";
            /// <summary>
            /// The five hammer parts share the "zaldezo_hammer_" prefix, which is HammerSlotName's
            /// value plus an underscore, split into backward handle and head, forward handle and
            /// head, and a top head.
            /// </summary>
            public const string HammerBackwardHandleSlot = "zaldezo_hammer_backward_handle";
            public const string HammerBackwardHeadSlot = "zaldezo_hammer_backward_head";
            public const string HammerForwardHandle = "zaldezo_hammer_forward_handle";
            public const string HammerForwardHead = "zaldezo_hammer_forward_head";
            public const string HammerTopHead = "zaldezo_hammer_top_head";
            /// <summary>
            /// The missing-part attachments follow "missing_" + the part: hammer and bandage here,
            /// tool and magic item below.
            /// </summary>
            public const string MissingHammerAttachment = "missing_hammer";
            public const string MissingBandageAttachment = "missing_bandage";

            public const string ToolSlotName = "front_weapon";
            public const string ToolArmAttachment = "zaldezo_front_forearm";
            public const string MissingToolAttachment = "missing_tool";

            /// <summary>
            /// BandageSlotName is "zaldezo_front_arm", and its two attachments append "_bandaged"
            /// or "_unbandaged", so the slot's value is a prefix of both and a StartsWith test
            /// cannot tell the slot from its attachments.
            /// </summary>
            public const string BandageSlotName = "zaldezo_front_arm";
            public const string BandageAttachment = "zaldezo_front_arm_bandaged";
            public const string NoBandageAttachment = "zaldezo_front_arm_unbandaged";

            /// <summary>
            /// MagicItemInHandSlot is "magic_item_in_hand", MagicItemSlotName's text with
            /// "_in_hand" appended.
            /// </summary>
            public const string MagicItemSlotName = "magic_item";
            public const string MissingMagicItemAttachment = "missing_magic_item";
            public const string MagicItemInHandSlot = "magic_item_in_hand";

            /// <summary>
            /// The four bandage names, backward, down front, forward and side, all begin
            /// "bandage_".
            /// </summary>
            public const string BandageBackward = "bandage_backward";
            public const string BandageDownFront = "bandage_down_front";
            public const string BandageForward = "bandage_forward";
            public const string BandageSide = "bandage_side";
        }

        /// <summary>
        /// Character names. Most are Pascal case with no spaces, but some contain spaces
        /// ("Krivomjeri Daggers", "Vodyanoy Kid Green"), underscores ("Swarmer_Friendly_Fire_On",
        /// "OozeLimb_1") or an apostrophe ("Zaldezo's Shield"), so a value cannot be produced from
        /// its member name by one rule. Several equal a value in CombatMoveNames, such as
        /// BanditMelee and BanditRanged, where the same text names moves instead.
        /// </summary>
        public class CharacterNames
        {

            public const string Undefined = "Undefined";
            public const string Zaldezo = "Zaldezo";

            public const string Vodyanoy = "Vodyanoy";

            public const string Bukavac = "Bukavac";

            public const string Bagiennik = "Bagiennik";

            public const string Rusalka = "Rusalka";


            public const string Nocnitsa = "Nocnitsa";

            public const string KrivomjeriDaggers = "Krivomjeri Daggers";
            public const string KrivomjeriCandles = "Krivomjeri Candles";

            public const string OgnikHeadCharging = "Ognik Head Charging";
            public const string OgnikHeadScreaming = "Ognik Head Screaming";
            public const string OgnikHands = "Ognik Hands";

            public const string SpikesMushroom = "Spikes Mushroom";
            public const string PoisonMushroom = "Poison Mushroom";

            public const string Spawner = "Spawner";
            public const string Swarmer = "Swarmer";
            /// <summary>
            /// The two Swarmer variants differ only in their last word, On or Off, after
            /// "Swarmer_Friendly_Fire_", and both are separate names from plain Swarmer.
            /// </summary>
            public const string SwarmerFriendlyFireOn = "Swarmer_Friendly_Fire_On";
            public const string SwarmerFriendlyFireOff = "Swarmer_Friendly_Fire_Off";

            public const string Psoglav = "Psoglav";
            public const string VodyanoyInvisible = "Vodyanoy Invisible";

            public const string TestMelee = "TestMelee";
            public const string TestMeleeHeavy = "TestMeleeHeavy";
            public const string TestRanged = "TestRanged";
            public const string TestRangedHeavy = "TestRangedHeavy";
            public const string TestSpawner = "TestSpawner";
            public const string TestSwarmer = "TestSwarmer";
            public const string TestDummy = "TestDummy";

            public const string GiantHen = "GiantHen";

            /// <summary>
            /// The three kids differ only in the colour word after "Vodyanoy Kid ".
            /// </summary>
            public const string VodyanoyKidGreen = "Vodyanoy Kid Green";
            public const string VodyanoyKidPink = "Vodyanoy Kid Pink";
            public const string VodyanoyKidYellow = "Vodyanoy Kid Yellow";

            public const string VodyanoyMama = "Vodyanoy Mama";

            public const string VodyanoyHeavy = "Vodyanoy Heavy";

            public const string ZaldezoShield = "Zaldezo's Shield";
            public const string VodyanoyFriend = "VodyanoyFriend";

            public const string Fly = "Fly";

            public const string NightingaleRobber = "NightingaleRobber";

            public const string Merchant = "Merchant";

            public const string Priest = "Priest";

            public const string Undertaker = "Undertaker";

            public const string Widow = "Widow";

            public const string PerunAltar = "Perun Altar";

            public const string OldTree = "OldTree";

            public const string Vodnik = "Vodnik";

            public const string TNT = "TNT";

            /// <summary>
            /// VodyanoyMamaBoss is "VodyanoyMamaBoss" with no spaces, while VodyanoyMama is
            /// "Vodyanoy Mama" with one, so appending "Boss" to the mama's text does not give the
            /// boss name; for plain Vodyanoy, "Vodyanoy" + "Boss" does give VodyanoyBoss.
            /// </summary>
            public const string VodyanoyBoss = "VodyanoyBoss";
            public const string VodyanoyMamaBoss = "VodyanoyMamaBoss";
            public const string StationaryTurret = "StationaryTurret";
            public const string Circle = "Circle";

            public const string ZaldezoEnemy = "ZaldezoEnemy";

            public const string Poludnica = "Poludnica";

            public const string Polevik = "Polevik";
            public const string PolevikBoss = "PolevikBoss";
            public const string PolevikMinion = "PolevikMinion";

            public const string KikimoraSpikes = "KikimoraSpikes";
            public const string KikimoraPoison = "KikimoraPoison";
            public const string KikimoraSlow = "KikimoraSlow";

            public const string Nuzdha = "Nuzdha";

            public const string Koschei = "Koschei";

            public const string Wolf = "Wolf";
            public const string Boar = "Boar";
            public const string Bear = "Bear";

            public const string PsoglavWife = "PsoglavWife";

            public const string WinterWolf = "WinterWolf";

            public const string PolevikHurler = "PolevikHurler";

            public const string StuhacPummeler = "StuhacPummeler";
            public const string StuhacWindcaller = "StuhacWindcaller";
            public const string StuhacHound = "StuhacHound";
            public const string FrostSprite = "FrostSprite";
            public const string Morozko = "Morozko";
            public const string StuhacBoss = "StuhacBoss";

            public const string Chort = "Chort";

            public const string BanditMelee = "BanditMelee";
            public const string BanditRanged = "BanditRanged";

            public const string Striga = "Striga";

            public const string Drekavak = "Drekavak";

            public const string SamovilaIrina = "SamovilaIrina";
            public const string SamovilaKalina = "SamovilaKalina";
            public const string SamovilaCrina = "SamovilaCrina";

            public const string Likho = "Likho";

            /// <summary>
            /// The four Friend names append "Friend" with no space, while the enemy names they
            /// echo, such as "Ognik Hands", use spaces, so "Ognik Hands" + "Friend" is not
            /// "OgnikHandsFriend".
            /// </summary>
            public const string IceSharedFriend = "IceSharedFriend";
            public const string KrivomjeriFriend = "KrivomjeriFriend";
            public const string OgnikHandsFriend = "OgnikHandsFriend";
            public const string OgnikHeadChargingFriend = "OgnikHeadChargingFriend";

            public const string WaterBukavac = "WaterBukavac";

            public const string BigBear = "BigBear";
            public const string DeadBigBear = "DeadBigBear";

            /// <summary>
            /// Corrupted animal names use a space, as in "Corrupted Wolf", while the plain Wolf,
            /// Boar and Bear have no prefix; EntityTags spells the same pairing "corrupted_wolf".
            /// </summary>
            public const string CorruptedWolf = "Corrupted Wolf";
            public const string CorruptedBoar = "Corrupted Boar";
            public const string CorruptedBear = "Corrupted Bear";

            public const string SpiderSpawn = "Spider Spawn";
            public const string SpiderMother = "Spider Mother";
            /// <summary>
            /// Each spider name has a placeholder twin with " Placeholder" appended, and
            /// CombatMoveNames follows the same split with moves such as
            /// SpiderMotherPlaceholderDash beside SpiderMotherDash.
            /// </summary>
            public const string SpiderSpawnPlaceholder = "Spider Spawn Placeholder";
            public const string SpiderMotherPlaceholder = "Spider Mother Placeholder";
            public const string HatchingPod = "HatchingPod";
            public const string SporePod = "SporePod";

            public const string CorruptedBanditMelee = "CorruptedBanditMelee";
            public const string CorruptedBanditRanged = "CorruptedBanditRanged";

            public const string OozeBoss = "OozeBoss";
            /// <summary>
            /// Ooze parts are numbered after an underscore: limbs 1 and 2, heads 1 to 3, and a
            /// single spiky part numbered 1.
            /// </summary>
            public const string OozeLimb_1 = "OozeLimb_1";
            public const string OozeLimb_2 = "OozeLimb_2";
            public const string OozeHead_1 = "OozeHead_1";
            public const string OozeHead_2 = "OozeHead_2";
            public const string OozeHead_3 = "OozeHead_3";
            public const string OozeSpikyPart_1 = "OozeSpikyPart_1";

            public const string CorruptedLeshy = "CorruptedLeshy";
            /// <summary>
            /// The Leshy hands carry "_L2" and "_L3" as suffixes, the same form as the Leshy
            /// teleport target tags in EntityTags, while the Leshy clip names put the level first
            /// as "L2_".
            /// </summary>
            public const string CorruptedLeshyHand_L2 = "CorruptedLeshyHand_L2";
            public const string CorruptedLeshyHand_L3 = "CorruptedLeshyHand_L3";
            public const string LeshyHandFriend = "LeshyHandFriend";

            /// <summary>
            /// NamesList holds each of the 109 names declared above once, Undefined first at index
            /// 0, so an index left at its default of zero selects Undefined. The private setter has
            /// an empty body, so assigning to Values inside the class leaves NamesList as it is.
            /// </summary>
            public static string[] Values { get { return NamesList; } private set { } }
            /// <summary>
            /// The list follows the declaration order only loosely. For example, StationaryTurret
            /// comes before ZaldezoShield. Append new names at the end.
            /// </summary>
            static string[] NamesList = new string[] {
                Undefined, Zaldezo, Vodyanoy, Bukavac, Bagiennik, Rusalka, Nocnitsa,
                KrivomjeriDaggers, KrivomjeriCandles, OgnikHeadCharging, OgnikHeadScreaming,
                OgnikHands, SpikesMushroom, PoisonMushroom, Spawner, Swarmer, SwarmerFriendlyFireOn,
                SwarmerFriendlyFireOff, Psoglav, VodyanoyInvisible, TestMelee, TestMeleeHeavy,
                TestRanged, TestRangedHeavy, TestSpawner, TestSwarmer, TestDummy,
                GiantHen, VodyanoyKidGreen, VodyanoyKidPink, VodyanoyKidYellow, VodyanoyMama, VodyanoyHeavy, StationaryTurret,ZaldezoShield,VodyanoyFriend,
                NightingaleRobber, Merchant, Priest, PerunAltar, OldTree, Widow, Undertaker,
                Vodnik, TNT,
                Fly, VodyanoyBoss, VodyanoyMamaBoss, Circle, ZaldezoEnemy,
                Polevik, Poludnica, PolevikBoss, PolevikMinion, 
                KikimoraSpikes, KikimoraPoison, KikimoraSlow, Nuzdha, Koschei,
                Wolf, Boar, Bear, PsoglavWife, WinterWolf, PolevikHurler, 
                StuhacPummeler, StuhacWindcaller, StuhacHound, FrostSprite, Morozko,
                StuhacBoss, Chort, BanditMelee, BanditRanged, Striga, Drekavak,
                SamovilaIrina, SamovilaKalina, SamovilaCrina, Likho,
                IceSharedFriend, KrivomjeriFriend, OgnikHandsFriend, OgnikHeadChargingFriend,
                WaterBukavac,
                BigBear, DeadBigBear, CorruptedWolf, CorruptedBoar, CorruptedBear, SpiderSpawn, SpiderMother, SpiderSpawnPlaceholder, SpiderMotherPlaceholder,
                HatchingPod, SporePod,
                CorruptedBanditMelee, CorruptedBanditRanged,
                OozeBoss, OozeLimb_1, OozeLimb_2, OozeHead_1, OozeHead_2, OozeHead_3, OozeSpikyPart_1,
                CorruptedLeshy, CorruptedLeshyHand_L2, CorruptedLeshyHand_L3, LeshyHandFriend
            };
        }

        /// <summary>
        /// Five action names with no Values array. TakeScreenshot and OneHitOneKill contain spaces;
        /// GodMode, Restart and Speedy are single words.
        /// </summary>
        public class UserActionSet
        {
            public const string TakeScreenshot = "Take Screenshot";
            public const string GodMode = "GodMode";
            public const string Restart = "Restart";
            public const string OneHitOneKill = "One Hit One Kill";
            public const string Speedy = "Speedy";

        }

        /// <summary>
        /// UI action names. The triggers and bumpers use the short values "RT", "LT", "RB" and "LB"
        /// instead of spelled-out names. AxisHorizontal and AxisVertical have the same text as the
        /// ZaldezoActionSet members of those names, so such a string alone does not say which set
        /// it belongs to. FavouritsMenu is "QuickMenu", while the similar map name in RewiredMaps
        /// is "Quick Menu Map".
        /// </summary>
        public class UIInteractionsSet
        {
            public const string MenuUp = "MenuUp";
            public const string MenuDown = "MenuDown";
            public const string MenuLeft = "MenuLeft";
            public const string MenuRight = "MenuRight";

            /// <summary>
            /// The right-side directions put "Right" in front of the MenuUp, MenuDown, MenuLeft and
            /// MenuRight names.
            /// </summary>
            public const string RightMenuUp = "RightMenuUp";
            public const string RightMenuDown = "RightMenuDown";
            public const string RightMenuLeft = "RightMenuLeft";
            public const string RightMenuRight = "RightMenuRight";

            // Xbox
            public const string AButton = "AButton";
            public const string BButton = "BButton";
            public const string XButton = "XButton";
            public const string YButton = "YButton";

            // PS
            public const string Dialogue0 = "Dialogue0";
            public const string Dialogue1 = "Dialogue1";
            public const string Dialogue2 = "Dialogue2";
            public const string Dialogue3 = "Dialogue3";
            public const string WorldTake = "Take";
            public const string RadialMenuOpen = "RadialMenuOpen";
            public const string QuickActionOpen = "QuickActionOpen";
            public const string Minimap = "Minimap";
            public const string CharacterScreen = "CharacterScreen";
            public const string Menu = "Menu";
            public const string AxisHorizontal = "AxisHorizontal";
            public const string AxisVertical = "AxisVertical";
            public const string LeftStickHorizontalselection = "LeftStickHorizontalselection";
            public const string MagicItemMenu = "MagicItemMenu";
            public const string SecondaryWeaponMenu = "SecondaryWeaponMenu";
            public const string RightTrigger = "RT";
            public const string LeftTrigger = "LT";
            public const string RightButton = "RB";
            public const string LeftButton = "LB";
            public const string SkipCutscene = "SkipCutscene";

            /// <summary>
            /// CharacterScreenMFi is CharacterScreen's text with "MFi" appended, a second name
            /// beside the plain character screen action.
            /// </summary>
            public const string CharacterScreenMFi = "CharacterScreenMFi";

            public const string FavouritsMenu = "QuickMenu";

            public const string QuickMenuSelect = "QuickMenuSelect";


            /// <summary>
            /// Thirty-one entries: the four menu directions MenuUp to MenuRight at indices 0 to 3,
            /// the four face buttons next, and QuickMenuSelect last at index 30.
            /// </summary>
            public static string[] Values { get { return values; } }
            static string[] values = new string[] {
                MenuUp, MenuDown, MenuLeft, MenuRight, AButton, BButton,
                XButton, YButton, Dialogue0, Dialogue1, Dialogue2, Dialogue3, WorldTake,
                RadialMenuOpen, QuickActionOpen, Minimap, CharacterScreen, Menu, AxisHorizontal,
                AxisVertical, LeftStickHorizontalselection, MagicItemMenu, SecondaryWeaponMenu, RightTrigger,
                LeftTrigger, RightButton, LeftButton, SkipCutscene, CharacterScreenMFi, FavouritsMenu, QuickMenuSelect
            };
        }

        /// <summary>
        /// Player action names. MoveHorizontally and MoveVertically contain a space ("Move
        /// Horizontally"), while AxisHorizontal and AxisVertical do not, so the two pairs are
        /// distinct strings.
        /// </summary>
        public class ZaldezoActionSet
        {
            public const string Undefined = "Undefined";

            public const string MoveHorizontally = "Move Horizontally";
            public const string MoveVertically = "Move Vertically";
            public const string Melee = "Melee";
            public const string Ranged = "Ranged";
            public const string Item = "Item";
            public const string Dodge = "Dodge";
            public const string Drink = "Drink";

            public const string Take = "Take";

            public const string SecondaryAttack = "SecondaryAttack";

            public const string CallSavior = "CallSavior";

            public const string Block = "Block";

            public const string Sprint = "Sprint";
            
            public const string AxisHorizontal = "AxisHorizontal";
            public const string AxisVertical = "AxisVertical";

            /// <summary>
            /// Twelve entries with Undefined at index 0. Item is placed after SecondaryAttack
            /// rather than after Ranged where it is declared, so indices follow this list: Ranged
            /// 4, Dodge 5, Take 6, SecondaryAttack 7, Item 8, CallSavior 9, Block 10, Sprint 11. A
            /// stored index stays correct only while this order is kept.
            /// </summary>
            public static string[] Values { get { return NamesList; } private set { } }
            static string[] NamesList = new string[] {
                Undefined, MoveHorizontally, MoveVertically, Melee,
                Ranged, Dodge, Take, SecondaryAttack, Item,CallSavior,
                Block,Sprint
            };
        }

        /// <summary>
        /// Spawn point names in Pascal case with no spaces; every value equals its member name, so
        /// nameof gives the same text.
        /// </summary>
        public class SpawnPoints
        {


            public const string LevelStart = "LevelStart";

            public const string ThroneRoomKing = "ThroneRoomKing";
            public const string ThroneRoomDoorInside = "ThroneRoomDoorInside";

            public const string ZaldezoHouseStart = "ZaldezoHouseStart";
            public const string ZaldezoHouseDoorInside = "ZaldezoHouseDoorInside";
            public const string ZaldezoHouseDoorOutside = "ZaldezoHouseDoorOutside";

            public const string TutorialStart = "TutorialStart";
            public const string TutorialForest = "TutorialForest";

            public const string VillageCastleDoor = "VillageCastleDoor";
            public const string VillageCrossroads = "VillageCrossroads";

            public const string DorvinoHutDoorInside = "DorvinoHutDoorInside";
            public const string DorvinoHutDoorOutside = "DorvinoHutDoorOutside";

            public const string MariaMorevnaSpawnPoint = "MariaMorevnaSpawnPoint";

            public const string CaveFrozenMountainsInside = "CaveFrozenMountainsInside";
            public const string CaveFrozenMountainsOutside = "CaveFrozenMountainsOutside";

            public const string WeddingEnding = "WeddingEnding";
            public const string EndgameTapestry = "EndgameTapestry";
            /// <summary>
            /// These two are declared here but placed after LeshysVillageFrontdoor in Values.
            /// </summary>
            public const string LeshyPostCombat = "LeshyPostCombat";
            public const string MillerGoodbye = "MillerGoodbye";

            public const string LikhoAmbushSpawnPoint = "LikhoAmbushSpawnPoint";

            public const string FountainOfLifeSpawnPoint = "FountainOfLifeSpawnPoint";
            public const string FountainOfNoLifeSpawnPoint = "FountainOfNoLifeSpawnPoint";
            public const string GoldenAppleTreeSpawnPoint = "GoldenAppleTreeSpawnPoint";
            public const string GoldenAppleNoTreeSpawnPoint = "GoldenAppleNoTreeSpawnPoint";

            public const string SecretRoomInside = "SecretRoomInside";
            public const string SecretRoomOutside = "SecretRoomOutside";
            public const string ExtraSecretRoomOutside = "ExtraSecretRoomOutside";
            public const string ExtraSecretRoomInside = "ExtraSecretRoomInside";
            public const string LeshysVillageBackdoor = "LeshysVillageBackdoor";
            public const string LeshysVillageFrontdoor = "LeshysVillageFrontdoor";
            public const string OnionKingdomExit = "OnionKingdomExit";
            public const string OnionKingdomEntrance = "OnionKingdomEntrance";
            public const string OnionKingdomCrowPlatform = "OnionKingdomCrowPlatform";

            public const string ChasmBanditsLeft = "ChasmBanditsLeft";
            public const string ChasmBanditsRight = "ChasmBanditsRight";

            /// <summary>
            /// All thirty-five spawn points, LevelStart at index 0 and ChasmBanditsRight at 34. The
            /// list follows declaration order except that LeshyPostCombat and MillerGoodbye come
            /// after the Leshy village doors instead of after EndgameTapestry, so the points from
            /// LikhoAmbushSpawnPoint to LeshysVillageFrontdoor sit two places earlier than in
            /// declaration order.
            /// </summary>
            public static string[] Values { get { return values; } }
            static string[] values = new string[] {
                LevelStart,
                ThroneRoomKing,
                ThroneRoomDoorInside,
                ZaldezoHouseStart,
                ZaldezoHouseDoorInside,
                ZaldezoHouseDoorOutside,
                TutorialStart,
                TutorialForest,
                VillageCastleDoor,
                VillageCrossroads,
                DorvinoHutDoorInside,
                DorvinoHutDoorOutside,
                MariaMorevnaSpawnPoint,
                CaveFrozenMountainsInside,
                CaveFrozenMountainsOutside,
                WeddingEnding,
                EndgameTapestry,
                LikhoAmbushSpawnPoint,
                FountainOfLifeSpawnPoint,
                FountainOfNoLifeSpawnPoint,
                GoldenAppleTreeSpawnPoint,
                GoldenAppleNoTreeSpawnPoint,
                SecretRoomInside,
                SecretRoomOutside,
                ExtraSecretRoomOutside,
                ExtraSecretRoomInside,
                LeshysVillageBackdoor,
                LeshysVillageFrontdoor,
                LeshyPostCombat,
                MillerGoodbye,
                OnionKingdomExit,
                OnionKingdomEntrance,
                OnionKingdomCrowPlatform,
                ChasmBanditsLeft,
                ChasmBanditsRight

            };
        }

        /// <summary>
        /// EnglishName is the only display name; the rest are codes. They are lower-case language
        /// subtags, with an upper-case region after a hyphen for the two Chinese entries and the
        /// Brazilian Portuguese one, as in BCP 47 tags, so text such as "zh_CN" with an underscore
        /// does not match under exact comparison. There is no Values array.
        /// </summary>
        public class Language
        {
            public const string EnglishName = "English";
            public const string EnglishCode = "en";
            public const string ArabicCode = "ar";
            public const string ChineseSimplifiedCode = "zh-CN";
            public const string ChineseTraditionalCode = "zh-TW";
            public const string JapaneseCode = "ja";
            public const string KoreanCode = "ko";
            public const string NetherlandsCode = "nl";
            public const string PolishCode = "pl";
            public const string PortugueseBrazilCode = "pt-BR";
            public const string TurkishCode = "tr";

        }

        /// <summary>
        /// Combat move names in two styles, Pascal case with no spaces ("ZaldezoDodge") and words
        /// with spaces ("Vodyanoy Kid Fart"). Several values differ from their member names:
        /// ZaldezoMeleCharged is "ZaldezoMeleeCharged", ZaldezoItemWeakenAll is
        /// "IvamItemWeakenAll", EnemyTaunt is "MinionTaunt", KoscheiDancingWeaponMelee ends in
        /// "Melees" and MorozkoBreatheIn is "MorozkoBreathIn", so matching by string has to use the
        /// value.
        /// </summary>
        public class CombatMoveNames
        {
            public const string Undefined = "Undefined";
            public const string ZaldezoDodge = "ZaldezoDodge";
            public const string BukavacJump = "BukavacJump";
            public const string BukavacRanged = "BukavacRanged";
            public const string BukavacEscape = "BukavacEscape";
            public const string BukavacYieldFailure = "BukavacYieldFailure";
            public const string BukavacSaviorRanged = "BukavacSaviorRanged";
            public const string BukavacSaviorLand = "BukavacSaviorLand";

            /// <summary>
            /// Three instant melee steps numbered 1 to 3 and a charged one; the hammerless set
            /// below repeats that shape with "Hammerless" in each name, and ZaldezoMeleeTired is a
            /// single move of its own.
            /// </summary>
            public const string ZaldezoMeleeRanged = "ZaldezoMeleeRanged";
            public const string ZaldezoMeleeInstant1 = "ZaldezoMeleeInstant1";
            public const string ZaldezoMeleeInstant2 = "ZaldezoMeleeInstant2";
            public const string ZaldezoMeleeInstant3 = "ZaldezoMeleeInstant3";
            public const string ZaldezoMeleCharged = "ZaldezoMeleeCharged";

            public const string ZaldezoMeleeHammerless1 = "ZaldezoMeleeHammerless1";
            public const string ZaldezoMeleeHammerless2 = "ZaldezoMeleeHammerless2";
            public const string ZaldezoMeleeHammerless3 = "ZaldezoMeleeHammerless3";
            public const string ZaldezoMeleeHammerlessCharged = "ZaldezoMeleeHammerlessCharged";
            public const string ZaldezoMeleeTired = "ZaldezoMeleeTired";
            public const string ZaldezoMagicComb = "ZaldezoMagicComb";
            public const string ZaldezoMine = "ZaldezoMine";
            public const string ZaldezoForge = "ZaldezoForge";
            public const string ZaldezoForgeAnvil = "ZaldezoForgeAnvil";
            public const string ZaldezoBearDash = "ZaldezoBearDash";

            /// <summary>
            /// ZaldezoRanged and ZaldezoRangedCharged pair the same way as "ZaldezoDodge" and
            /// "ZaldezoDodgeCharged", the charged value being the plain one with "Charged"
            /// appended.
            /// </summary>
            public const string ZaldezoRanged = "ZaldezoRanged";
            public const string ZaldezoRangedCharged = "ZaldezoRangedCharged";
            public const string ZaldezoDodgeCharged = "ZaldezoDodgeCharged";
            public const string ZaldezoChangeFormFly = "ZaldezoChangeFormFly";
            public const string ZaldezoThrowObject = "ZaldezoThrowObject";
            public const string ZaldezoRevive = "ZaldezoRevive"; // Revives the player
            public const string ZaldezoWakeUp = "ZaldezoWakeUp";
            public const string ZaldezoDigg = "ZaldezoDigg";
            public const string ZaldezoGainTool = "ZaldezoGainTool";
            public const string ZaldezoMagicTowel = "ZaldezoMagicTowel";
            public const string ZaldezoEvilEye = "ZaldezoEvilEye";
            public const string ZaldezoMagicCross = "ZaldezoMagicCross";
            public const string ZaldezoMagicSpringWater = "ZaldezoMagicSpringWater";
            public const string ZaldezoSecondaryBearClaw = "ZaldezoSecondaryBearClaw";
            public const string ZaldezoSecondaryShield = "ZaldezoSecondaryShield";
            /// <summary>
            /// The value "ZaldezoSecondsaryWoodenClub" is not spelled like the member name. References
            /// in data use the value's spelling.
            /// </summary>
            public const string ZaldezoSecondaryWoodenClub = "ZaldezoSecondsaryWoodenClub";
            public const string ZaldezoSecondaryScythe = "ZaldezoSecondaryScythe";
            public const string ZaldezoSecondaryScytheWhirlwind = "ZaldezoSecondaryScytheWhirlwind";
            public const string ZaldezoSecondaryCross = "ZaldezoSecondaryCross";
            public const string ZaldezoSecondaryBroom = "ZaldezoSecondaryBroom";

            /// <summary>
            /// Item moves mostly follow "ZaldezoItem" + the item, but
            /// ZaldezoMagicSpawnFriendlyIceShard and ZaldezoMagicFingerBone use "ZaldezoMagic"
            /// instead.
            /// </summary>
            public const string ZaldezoItemSpikes = "ZaldezoItemSpikes";
            public const string ZaldezoItemWeakenAll = "IvamItemWeakenAll";
            public const string ZaldezoItemWaterOfLife = "ZaldezoItemWaterOfLife";
            public const string ZaldezoItemWine = "ZaldezoItemWine";
            public const string ZaldezoItemTuica = "ZaldezoItemTuica";
            public const string ZaldezoItemConvertNearest = "ZaldezoItemConvertNearest";
            public const string ZaldezoItemBlindingFlash = "ZaldezoItemBlindingFlash";
            public const string ZaldezoItemDamageForHealth = "ZaldezoItemDamageForHealth";
            public const string ZaldezoItemSpawnFriendlyUnit = "ZaldezoItemSpawnFriendlyUnit";
            public const string ZaldezoMagicSpawnFriendlyIceShard = "ZaldezoMagicSpawnFriendlyIceShard";
            public const string ZaldezoMagicFingerBone = "ZaldezoMagicFingerBone";
            public const string ZaldezoItemSlowTime = "ZaldezoItemSlowTime";
            public const string ZaldezoItemInvisibility = "ZaldezoItemInvisibility";
            public const string ZaldezoItemBearTrap = "ZaldezoItemBearTrap";
            public const string ZaldezoItemFourLeafClover = "ZaldezoItemFourLeafClover";
            public const string ZaldezoItemBread = "ZaldezoItemBread";
            public const string ZaldezoItemBitcoin = "ZaldezoItemBitcoin";
            public const string ZaldezoItemBodyParts = "ZaldezoItemBodyParts";
            public const string ZaldezoItemBukavac = "ZaldezoItemBukavac";
            public const string ZaldezoItemWaterBukavac = "ZaldezoItemWaterBukavac";
            public const string ZaldezoItemRusalka = "ZaldezoItemRusalka";
            public const string ZaldezoItemBigBear = "ZaldezoItemBigBear";
            public const string ZaldezoItemGiantHen = "ZaldezoItemGiantHen";
            public const string ZaldezoItemEagleWhistle = "ZaldezoItemEagleWhistle";
            public const string ZaldezoItemPerunHorn = "ZaldezoItemPerunHorn";
            public const string ZaldezoItemChernobogIdol = "ZaldezoItemChernobogIdol";
            public const string ZaldezoItemSvarogIdol = "ZaldezoItemSvarogIdol";
            public const string ZaldezoItemFiveLeafClover = "ZaldezoItemFiveLeafClover";
            public const string ZaldezoItemEmptyGlass = "ZaldezoItemEmptyGlass";
            public const string ZaldezoItemBrokenMirror = "ZaldezoItemBrokenMirror";
            public const string ZaldezoItemCatEye = "ZaldezoItemCatEye";
            public const string ZaldezoItemSlanina = "ZaldezoItemSlanina";
            public const string ZaldezoItemSmolZaldezo = "ZaldezoItemSmolZaldezo";
            public const string ZaldezoItemSmokeMirrors = "ZaldezoItemSmokeMirrors";
            public const string ZaldezoItemVodnikasMilk = "ZaldezoItemVodnikasMilk";
            /// <summary>
            /// Minion moves equal their member names, except EnemyTaunt, whose value begins
            /// "Minion" like its neighbours.
            /// </summary>
            public const string MinionRanged = "MinionRanged";
            public const string EnemyTaunt = "MinionTaunt";
            public const string MinionRangedHeavy = "MinionRangedHeavy";
            public const string MinionMelee = "MinionMelee";
            public const string MinionMeleeHeavy = "MinionMeleeHeavy";
            public const string MinionDash = "MinionDash";
            public const string MinionConeAttack = "MinionConeAttack";
            public const string SpawnMinion = "SpawnMinion";
            public const string Explosion = "Explosion";
            
            public const string GiantHenMelee = "GiantHenMelee";
            public const string GiantHenStomp = "GiantHenStomp";
            public const string GiantHenAppearStomp = "GiantHenAppearStomp";
            public const string GiantHenEscape = "GiantHenEscape";
            
            /// <summary>
            /// Vodyanoy kid, mama and heavy moves use spaced values ("Vodyanoy Kid Fart"), with
            /// VodyanoyMamaBurp, VodyanoyMelee and VodyanoyFriendlyMelee the Pascal case
            /// exceptions, so the style of a value cannot be guessed from its group.
            /// </summary>
            public const string VodyanoyKidFart = "Vodyanoy Kid Fart";
            public const string VodyanoyKidPerfume = "Vodyanoy Kid Perfume";
            public const string VodyanoyKidPush = "Vodyanoy Kid Push";
            public const string VodyanoyKidHide = "Vodyanoy Kid Hide";
            public const string VodyanoyMamaSeduce = "Vodyanoy Mama Seduce";
            public const string VodyanoyMamaMelee = "Vodyanoy Mama Melee";
            public const string VodyanoyMamaPuddle = "Vodyanoy Mama Puddle";
            public const string VodyanoyMamaBurp = "VodyanoyMamaBurp";
            public const string VodyanoyMamaSpawn = "Vodyanoy Mama Spawn";
            public const string VodyanoyMamaSummonKids = "Vodyanoy Mama Summon Kids";
            public const string VodyanoyHeavyMelee = "Vodyanoy Heavy Melee";
            public const string VodyanoyHeavyMeleePower = "Vodyanoy Heaver Melee Power";
            public const string VodyanoyHeavyBash = "Vodyanoy Heavy Bash";
            public const string VodyanoyHeavyStunned = "Vodyanoy Heavy Stunned";
            public const string VodyanoyMelee = "VodyanoyMelee";
            public const string VodyanoyFriendlyMelee ="VodyanoyFriendlyMelee";
            /// <summary>
            /// PsoglavMelee and PsoglavDash read "Psoglav Husband Melee" and "Psoglav Husband
            /// Dash", with a word the member names do not carry.
            /// </summary>
            public const string PsoglavMelee = "Psoglav Husband Melee";
            public const string PsoglavDash = "Psoglav Husband Dash";

            public const string VodnikChant = "Vodnik Chant";
            public const string VodnikHealing = "Vodnik Healing";
            public const string VodnikTeleport = "Vodnik Teleport";
            public const string VodnikRanged = "Vodnik Ranged";
            public const string VodnikRangedAOE = "Vodnik Ranged AOE";

            /// <summary>
            /// Only the melee and bash values of the heavy boss are the heavy values with " Boss"
            /// inserted after "Vodyanoy Heavy"; the power values differ in more than that inserted
            /// word.
            /// </summary>
            public const string VodyanoyHeavyBossMelee = "Vodyanoy Heavy Boss Melee";
            public const string VodyanoyHeavyBossPower = "Vodyanoy Heavey Boss Power";
            public const string VodyanoyHeavyBossBash = "Vodyanoy Heavy Boss Bash";

            /// <summary>
            /// The Mama boss moves insert " Boss" after "Vodyanoy Mama" in every case, including
            /// "Vodyanoy Mama Boss Burp", whose non-boss counterpart VodyanoyMamaBurp is
            /// "VodyanoyMamaBurp" without spaces.
            /// </summary>
            public const string VodyanoyMamaBossSeduce = "Vodyanoy Mama Boss Seduce";
            public const string VodyanoyMamaBossMelee = "Vodyanoy Mama Boss Melee";
            public const string VodyanoyMamaBossPuddle = "Vodyanoy Mama Boss Puddle";
            public const string VodyanoyMamaBossBurp = "Vodyanoy Mama Boss Burp";
            public const string VodyanoyMamaBossSpawn = "Vodyanoy Mama Boss Spawn";
            public const string VodyanoyMamaBossSummonKids = "Vodyanoy Mama Boss Summon Kids";

            /// <summary>
            /// The grappling hook and shovel secondaries here use spaced values, unlike the other
            /// ZaldezoSecondary moves above, which are Pascal case.
            /// </summary>
            public const string MinionSmarterMelee = "Minion Smarter Melee";
            public const string MinioinSmartParry = "Minion Smart Parry";
            public const string TurrentRanged = "Turrent Ranged";
            public const string ZaldezoSecondaryGrapplingHook = "Zaldezo Secondary Grappling Hook";
            public const string ZaldezoSecondaryShovel = "Zaldezo Secondary Shovel";

            public const string NocnitsaDrainLife = "Nocnitsa Drain Life";
            public const string NocnitsaScream = "Nocnitsa Scream";

            public const string KrivomjeriDash = "Krivomjeri Dash";
            public const string KrivomjeriRanged = "Krivomjeri Ranged";
            public const string KrivomjeriAOE = "Krivomjeri AOE";

            public const string OgnikHeadCharge = "Ognik Head Charge";
            public const string OgnikHeadScream = "Ognik Head Scream";
            public const string OgnikHandsMelee = "Ognik Hands Melee";
            public const string OgnikHandsWhirlwind = "Ognik Hands Whirlwind";
            public const string OgnikLadySummon = "Ognik Lady Summon";

            public const string KrivomjeriMelee = "KrivomjeriMelee";
            public const string PoisonMushroomCloud = "Poison Mushroom Cloud";
            public const string SpikesMushroomThrow = "Spikes Mushroom Throw";

            /// <summary>
            /// Staggered and Disarm carry no character name. Disarm's "Disarm" and
            /// Animations.Disarm's "disarm" differ only in case, which ordinal comparison does not
            /// ignore.
            /// </summary>
            public const string Staggered = "Staggered";
            public const string ZaldezoBlock = "ZaldezoBlock";
            public const string Disarm = "Disarm";

            public const string ZaldezoShieldDash = "Zaldezo Shield Dash";

            /// <summary>
            /// Nightingale moves all use "Nightingale " + the move, with a space.
            /// </summary>
            public const string NightingaleArrowCage = "Nightingale Arrow Cage";
            public const string NightingaleArrowShower = "Nightingale Arrow Shower";
            public const string NightingaleGuidedArrows = "Nightingale Guided Arrows";
            public const string NightingaleThrowSatchel = "Nightingale Throw Satchel";
            public const string NightingaleThrowKnives = "Nightingale Throw Knives";
            public const string NightingaleTeleport = "Nightingale Teleport";
            public const string NightingaleAmbush = "Nightingale Ambush";
            public const string NightingaleWhistle = "Nightingale Whistle";

            public const string PolevikDash = "Polevik Dash";
            public const string PolevikMelee = "Polevik Melee";

            /// <summary>
            /// StaggerWithPitcher is "Stagger With Pitcher" without a Poludnica prefix, while the
            /// clip of the same member name in Animations is "stagger_with_pitcher".
            /// </summary>
            public const string PoludnicaBoilingPitcher = "Poludnica Boiling Pitcher";
            public const string StaggerWithPitcher = "Stagger With Pitcher";
            public const string PoludnicaSummonSkyBeam = "Poludnica Summon Sky Beam";
            public const string PoludnicaSummonMirror = "Poludnica Summon Mirror";
            public const string PoludnicaDash = "Poludnica Dash";
            public const string PoludnicaAnger = "Poludnica Anger";

            /// <summary>
            /// The Polevik boss moves are "Polevik Boss " + the move, separate strings from the
            /// plain Polevik dash and melee above.
            /// </summary>
            public const string PolevikBossDash = "Polevik Boss Dash";
            public const string PolevikBossSickleDash = "Polevik Boss Sickle Dash";
            public const string PolevikBossRanged = "Polevik Boss Ranged";
            public const string PolevikBossMelee = "Polevik Boss Melee";
            public const string PolevikBossStagger = "Polevik Boss Stagger";
            public const string PolevikBossAnger = "Polevik Boss Anger";

            /// <summary>
            /// Kikimora moves are Pascal case; the ranged set has one move per variant, spikes,
            /// poison and slow, matching the three Kikimora character names, and the boss set adds
            /// charge, multispear and a special ranged move.
            /// </summary>
            public const string KikimoraMelee = "KikimoraMelee";
            public const string KikimoraCharge = "KikimoraCharge";
            public const string KikimoraMultispear = "KikimoraMultispear";
            public const string KikimoraRangedSpikes = "KikimoraRangedSpikes";
            public const string KikimoraRangedPoison = "KikimoraRangedPoison";
            public const string KikimoraRangedSlow = "KikimoraRangedSlow";
            public const string KikimoraBossCharge = "KikimoraBossCharge";
            public const string KikimoraBossMultispear = "KikimoraBossMultispear";
            public const string KikimoraBossRangedSpecial = "KikimoraBossRangedSpecial";

            /// <summary>
            /// The four weapon melees share member names with the Koschei melee clips in
            /// Animations, but here the values are Pascal case ("KoscheiMeleeAxe") while the clips
            /// are "attack_axe" and the like.
            /// </summary>
            public const string KoscheiDancingWeaponMelee = "KoscheiDancingWeaponMelees";
            public const string KoscheiHorseCharge = "KoscheiHorseCharge";
            public const string KoscheiSpawnWeapons = "KoscheiSpawnWeapons";
            public const string KoscheiTeleportToClosestWeapon = "KoscheiTeleportToClosestWeapon";
            public const string KoscheiTeleportToFurthestWeapon = "KoscheiTeleportToFurthestWeapon";
            public const string KoscheiMeleeShortSword = "KoscheiMeleeShortSword";
            public const string KoscheiMeleeLongSword = "KoscheiMeleeLongSword";
            public const string KoscheiMeleeMace = "KoscheiMeleeMace";
            public const string KoscheiMeleeAxe = "KoscheiMeleeAxe";

            /// <summary>
            /// Wolf, bear and boar moves are Pascal case and each equals its member name.
            /// </summary>
            public const string WolfBite = "WolfBite";
            public const string WolfRegeneration = "WolfRegeneration";

            public const string BearAttack = "BearAttack";
            public const string BearRegeneration = "BearRegeneration";

            public const string BoarRanged = "BoarRanged";
            public const string BoarDash = "BoarDash";

            public const string PsoglavWifeSpawnHelp = "PsoglavWifeSpawnHelp";
            public const string PsoglavWifeThrowSteak = "PsoglavWifeThrowSteak";

            public const string WinterWolfBite = "WinterWolfBite";
            public const string WinterWolfHowl = "WinterWolfHowl";

            public const string PolevikHurlerRanged ="PolevikHurlerRanged";
            public const string PolevikHurlerMelee = "PolevikHurlerMelee";

            public const string StuhacPummelerMelee = "StuhacPummelerMelee";
            public const string StuhacPummelerRanged = "StuhacPummelerRanged";
            /// <summary>
            /// Block is "Block", the same text as ZaldezoActionSet.Block, while Zaldezo's own block
            /// move is the separate "ZaldezoBlock".
            /// </summary>
            public const string Block = "Block";

            public const string StuhacWindcallerSpawnSpikes = "StuhacWindcallerSpawnSpikes";
            public const string StuhacWindcallerSpawnTornado = "StuhacWindcallerSpawnTornado";
            public const string StuhacTornadoDeath = "StuhacTornadoDeath";
            public const string StuhacWindcallerDash = "StuhacWindcallerDash";

            public const string StuhacHoundBite = "StuhacHoundBite";

            public const string MorozkoMelee = "MorozkoMelee";
            public const string MorozkoBreatheIn = "MorozkoBreathIn";
            public const string MorozkoBreatheOut = "MorozkoBreathOut";
            public const string MorozkoSpawnSpikes = "MorozkoSpawnSpikes";
            public const string MorozkoSpawnSprites = "MorozkoSpawnSprites";

            public const string StuhacBossBolts = "StuhacBossBolts";
            public const string StuhacBossSpawnSpikes = "StuhacBossSpawnSpikes";
            public const string StuhacBossWind = "StuhacBossWind";
            public const string StuhacBossIceShatter = "StuhacBossIceShatter";

            public const string ChortRanged = "ChortRanged";
            public const string ChortMelee = "ChortMelee";
            public const string ChortHeal = "ChortHeal";
            public const string ChortStenchOfEvil = "ChortStenchOfEvil";

            public const string BanditMelee = "BanditMelee";
            public const string BanditRanged = "BanditRanged";

            public const string StrigaTalonsDash = "StrigaTalonsDash";
            public const string StrigaScream = "StrigaScream";
            public const string StrigaDashCloser = "StrigaDashCloser";
            public const string StrigaDashAway = "StrigaDashAway";
            public const string FetchEnemy = "FetchEnemy";

            public const string DrekavakMelee = "DrekavakMelee";
            public const string DrekavakHeavy = "DrekavakHeavy";
            public const string DrekavakRanged = "DrekavakRanged";

            public const string SamovilaIrinaFlame = "SamovilaIrinaFlame";
            public const string SamovilaIrinaChanneling = "SamovilaIrinaChanneling";
            public const string SamovilaKalinaFirebolts = "SamovilaKalinaFirebolts";
            public const string SamovilaKalinaChanneling = "SamovilaKalinaChanneling";
            public const string SamovilaCrinaButterflies = "SamovilaCrinaButterflies";
            public const string SamovilaCrinaChanneling = "SamovilaCrinaChanneling";
            public const string SamovilaCrinaGeyser = "SamovilaCrinaGeyser";
            public const string SamovilaIrinaDash = "SamovilaIrinaDash";
            public const string SamovilaCrinaDash = "SamovilaCrinaDash";
            public const string SamovilaKalinaDash = "SamovilaKalinaDash";
            public const string SamovilaEscape = "SamovilaEscape";

            public const string LikhoMelee = "LikhoMelee";
            public const string LikhoRangedNormal = "LikhoRangedNormal";
            public const string LikhoRangedMultiple = "LikhoRangedMultiple";
            public const string LikhoBuffSelf = "LikhoBuffSelf";

            public const string WaterBukavacJump = "WaterBukavacJump";
            public const string WaterBukavacRanged = "WaterBukavacRanged";
            public const string WaterBukavacFriendlyRanged = "WaterBukavacFriendlyRanged";
            public const string WaterBukavacMelee = "WaterBukavacMelee";
            public const string WaterBukavacEscape = "WaterBukavacEscape";
            public const string WaterBukavacSaviorRanged = "WaterBukavacSaviorRanged";
            public const string WaterBukavacSaviorLand = "WaterBukavacSaviorLand";
            public const string WaterBukavacYieldFailure = "WaterBukavacYieldFailure";

            public const string BigBearBalalaikaSong = "BigBearBalalaikaSong";
            public const string BigBearBalalaikaStrum = "BigBearBalalaikaStrum";
            public const string BigBearBalalaikaKnock = "BigBearBalalaikaKnock";
            public const string Balalightning = "Balalightning";
            public const string FriendlyBalalightning = "FriendlyBalalightning";
            public const string BigBearStagger = "BigBearStagger";
            public const string BigBearFriendlyBalalaikaStrum = "BigBearFriendlyBalalaikaStrum";
            public const string BigBearSaviorAppear = "BigBearSaviorAppear";
            public const string BigBearSaviorDisappear = "BigBearSaviorDisappear";
            public const string BigBearCreepyBalalaikaSong = "BigBearCreepyBalalaikaSong";
            public const string BigBearCreepyBalalaikaStrum = "BigBearCreepyBalalaikaStrum";
            public const string BigBearCreepyBalalaikaKnock = "BigBearCreepyBalalaikaKnock";
            public const string CreepyBalalightning = "CreepyBalalightning";
            public const string BossYieldSuccess = "BossYieldSuccess";
            public const string BossYieldFailure = "BossYieldFailure";

            public const string RusalkaMelee = "RusalkaMelee";
            public const string RusalkaBouquetThrow = "RusalkaBouquetThrow";
            public const string RusalkaTickle = "RusalkaTickle";
            public const string RusalkaTeleport = "RusalkaTeleport";
            public const string RusalkaFriendlyMelee = "RusalkaFriendlyMelee";
            public const string RusalkaFriendlyBouquetThrow = "RusalkaFriendlyBouquetThrow";
            public const string RusalkaFriendlyAppear = "RusalkaFriendlyAppear";
            public const string RusalkaFriendlyEscape = "RusalkaFriendlyEscape";
            public const string BagiennikRanged = "BagiennikRanged";

            public const string FrostSpritePushback = "FrostSpritePushback";
            public const string StuhacWindcallerBolt = "StuhacWindcallerBolt";
            public const string StuhacWindcallerDashTowards = "StuhacWindcallerDashTowards";

            /// <summary>
            /// The value is just "Dodge", unlike ZaldezoDodge's "ZaldezoDodge". Enemy dodges and Zaldezo's
            /// dodge are different moves.
            /// </summary>
            public const string EnemyDodge = "Dodge";

            public const string CorruptedWolfBite = "CorruptedWolfBite";
            public const string CorruptedBoarDash = "CorruptedBoarDash";
            public const string CorruptedBoarRanged = "CorruptedBoarRanged";
            public const string CorruptedBearRanged = "CorruptedBearRanged";
            public const string CorruptedBearMelee = "CorruptedBearMelee";
            public const string CorruptedBearStomp = "CorruptedBearStomp";
            public const string SpiderSpawnAttack = "SpiderSpawnAttack";
            public const string SpiderMotherDash = "SpiderMotherDash";
            public const string SpiderMotherEvade = "SpiderMotherEvade";
            public const string SpiderMotherRanged = "SpiderMotherRanged";
            public const string SpiderMotherAttack = "SpiderMotherAttack";
            public const string SpiderMotherPlaceholderDash = "SpiderMotherPlaceholderDash";
            public const string SpiderMotherPlaceholderEvade = "SpiderMotherPlaceholderEvade";
            public const string SpiderMotherPlaceholderRanged = "SpiderMotherPlaceholderRanged";
            public const string SpiderSpawnPlaceholderAttack = "SpiderSpawnPlaceholderAttack";
            public const string SpiderMotherPlaceholderAttack = "SpiderMotherPlaceholderAttack";
            public const string HatchingPodSpawn = "HatchingPodSpawn";
            public const string SporePodRevive = "SporePodRevive";
            public const string SporePodConvertToCorrupted = "SporePodConvertToCorrupted";
            public const string SporePodReplicate = "SporePodReplicate";
            public const string PodAppear = "PodAppear";

            public const string CorruptedBanditRanged = "CorruptedBanditRanged";
            public const string CorruptedBanditMelee = "CorruptedBanditMelee";
            public const string CorruptedBanditScream = "CorruptedBanditScream";

            // Ooze
            public const string OozeBossSplit = "OozeBossSplit";
            public const string OozeBossReunite = "OozeBossReunite";
            public const string OozeBossMelee = "OozeBossMelee";
            public const string OozeBossSpikes = "OozeBossSpikes";
            public const string OozeBossRanged = "OozeBossRanged";
            public const string OozePartMelee = "OozePartMelee";
            public const string OozePartSpiky = "OozePartSpiky";
            public const string OozePartRanged = "OozePartRanged";

            public const string OozeBossLimbMelee = "OozeBossLimbMelee";
            public const string OozeBossSpikyMelee = "OozeBossSpikyMelee";
            public const string OozeBossHeadRanged = "OozeBossHeadRanged";
            public const string OozePartDissapear = "OozePartDissapear";

            public const string OozeBossApear = "OozeBossApear";
            public const string OozeBossSwallowHammer = "OozeBossSwallowHammer";

            public const string OozeReunite = "OozeReunite";
            public const string OozeSplit = "OozeSplit";

            // Corrupted Leshy
            public const string LeshyAOE_LVL_1 = "LeshyAOE_LVL_1";
            public const string LeshySpawnEnemy_LVL_1 = "LeshySpawnEnemy_LVL_1";
            public const string LeshyRanged_LVL1 = "LeshyRanged_LVL1";
            public const string LeshyTeleport_LVL1 = "LeshyTeleport_LVL1";

            public const string LeshySpawnEnemies_LVL_1_to_LVL_2 = "LeshySpawnEnemies_LVL_1_to_LVL_2";
            public const string LeshyBurrowHands_LVL_2 = "LeshyBurrowHands_LVL_2";
            public const string LeshyHandsDestroyed_LVL_2 = "LeshyHandsDestroyed_LVL_2";
            public const string LeshyBurrowChomp_LVL_2 = "LeshyBurrowChomp_LVL_2";
            public const string LeshySpawnEnemies_LVL_2 = "LeshySpawnEnemies_LVL_2";
            public const string LeshyRegeneration_LVL_2 = "LeshyRegeneration_LVL_2";
            public const string LeshyTeleport_LVL_2 = "LeshyTeleport_LVL_2";
            public const string LeshyArmAttack_LVL_2 = "LeshyArmAttack_LVL_2";

            public const string LeshyArmAttack_LVL_3 = "LeshyArmAttack_LVL_3";
            public const string LeshyArmAttackSweep_LVL_3 = "LeshyArmAttackSweep_LVL_3";
            public const string NonZaldezoRevive = "NonZaldezoRevive";

            public const string LeshyArmsDestroyedScream_LVL_2 = "LeshyArmsDestroyedScream_LVL_2";
            public const string LeshySpawnEnemy_LVL_2 = "LeshySpawnEnemy_LVL_2";
            public const string LeshyRanged_LVL2 = "LeshyRanged_LVL2";
            public const string LeshyTeleport_LVL_2_to_LVL_3 = "LeshyTeleport_LVL_2_to_LVL_3";
            public const string LeshySpawnEnemies_LVL_3 = "LeshySpawnEnemies_LVL_3";
            public const string LeshyRanged_LVL3 = "LeshyRanged_LVL3";
            public const string LeshyBurrowHands_LVL_3 = "LeshyBurrowHands_LVL_3";
            public const string LeshyProduceGoo_LVL_3 = "LeshyProduceGoo_LVL_3";
            public const string LeshyHandTeleport = "LeshyHandTeleport";

            public const string Disappear = "Disappear";

            public const string BagiennikMadRanged = "BagiennikMadRanged";

            public const string ZaldezoSecondaryPickaxeThrow = "ZaldezoSecondaryPickaxeThrow";
            public const string ZaldezoSecondaryPickaxe = "ZaldezoSecondaryPickaxe";
            public const string ZaldezoMineOre = "ZaldezoMineOre";

            public const string ZaldezoItemMead = "ZaldezoItemMead";
            public const string ZaldezoItemChernobogsSpirit = "ZaldezoItemChernobogsSpirit";
            public const string ZaldezoItemGoonWhistle = "ZaldezoItemGoonWhistle";
            public const string ZaldezoItemZduhacsKerchief = "ZaldezoItemZduhacsKerchief";
            public const string ZaldezoItemLeafWhistle = "ZaldezoItemLeafWhistle";
            public const string ZaldezoItemStribogsEssence = "ZaldezoItemStribogsEssence";
            public const string ZaldezoItemPerunitsasNectar = "ZaldezoItemPerunitsasNectar";
            public const string ZaldezoItemBogatyrsBrew = "ZaldezoItemBogatyrsBrew";
            public const string ZaldezoItemBabasKompot = "ZaldezoItemBabasKompot";
            public const string StandardAppear = "StandardAppear";
            public const string LeshyFriendlyHandMelee = "LeshyFriendlyHandMelee";
            public const string LeshyFriendlyHandSwing = "LeshyFriendlyHandSwing";
            public const string LeshyFriendlyHandDisapear = "LeshyFriendlyHandDisapear";

            public const string SmallLeshySpawnMinions = "SmallLeshySpawnMinions";
            public const string SmallLeshySpawnTendrils = "SmallLeshySpawnTendrils";

            public const string MoneyHaterRage = "MoneyHaterRage";
            public const string MoneyHaterMelee = "MoneyHaterMelee";


            public const string MilitiaLeaderMelee = "MilitiaLeaderMelee";
            public const string MilitiaLeaderMelee2 = "MilitiaLeaderMelee2";
            public const string MilitiaLeaderRegeneration = "MilitiaLeaderRegeneration";

            public static string[] Values { get { return NamesList; } private set { } }
            /// <summary>
            /// The order of this list differs from the declaration order in many places. For
            /// example, the Mama boss moves come right after Undefined, and ZaldezoDigg sits among the
            /// Samovila and Likho moves. Append new moves at the end so existing positions stay
            /// put.
            /// </summary>
            static string[] NamesList = new string[] {
                Undefined, VodyanoyMamaBossBurp, VodyanoyMamaBossMelee, VodyanoyMamaBossPuddle, VodyanoyMamaBossSeduce, VodyanoyMamaBossSummonKids, VodyanoyMamaBossSpawn,
                ZaldezoDodge, BukavacJump, BukavacRanged, BukavacEscape, BukavacSaviorRanged,BukavacSaviorLand,BukavacYieldFailure,  ZaldezoMeleeRanged, ZaldezoMeleeInstant1, ZaldezoMeleeInstant2,
                ZaldezoMeleeInstant3,ZaldezoMeleCharged, ZaldezoMeleeHammerless1, ZaldezoMeleeHammerless2, ZaldezoMeleeHammerless3,
                ZaldezoMeleeHammerlessCharged,ZaldezoMeleeTired, ZaldezoMagicComb, ZaldezoMine, ZaldezoForge, ZaldezoForgeAnvil, ZaldezoBearDash, ZaldezoRanged,
                ZaldezoChangeFormFly,ZaldezoRangedCharged, ZaldezoDodgeCharged, ZaldezoThrowObject, ZaldezoRevive, ZaldezoWakeUp, ZaldezoGainTool, ZaldezoMagicTowel, ZaldezoEvilEye, ZaldezoMagicCross, ZaldezoMagicSpringWater,
                ZaldezoSecondaryBearClaw, ZaldezoSecondaryShield, ZaldezoSecondaryWoodenClub, ZaldezoSecondaryScythe, ZaldezoSecondaryScytheWhirlwind, ZaldezoSecondaryCross, ZaldezoSecondaryBroom,
                ZaldezoItemSpikes, ZaldezoItemWeakenAll, ZaldezoItemWaterOfLife, ZaldezoItemWine, ZaldezoItemTuica, ZaldezoItemConvertNearest,
                ZaldezoItemBlindingFlash, ZaldezoItemDamageForHealth, ZaldezoItemSpawnFriendlyUnit, ZaldezoMagicSpawnFriendlyIceShard, ZaldezoMagicFingerBone,
                ZaldezoItemSlowTime, ZaldezoItemInvisibility, ZaldezoItemBearTrap, ZaldezoItemFourLeafClover, ZaldezoItemBread, ZaldezoItemBitcoin, ZaldezoItemBodyParts, ZaldezoItemBukavac, ZaldezoItemWaterBukavac,
                ZaldezoItemRusalka, ZaldezoItemBigBear, ZaldezoItemGiantHen, ZaldezoItemEagleWhistle, ZaldezoItemPerunHorn, ZaldezoItemChernobogIdol, ZaldezoItemSvarogIdol, ZaldezoItemFiveLeafClover,
                ZaldezoItemEmptyGlass, ZaldezoItemBrokenMirror, ZaldezoItemCatEye, ZaldezoItemSlanina, ZaldezoItemSmolZaldezo, ZaldezoItemSmokeMirrors, ZaldezoItemVodnikasMilk, ZaldezoItemMead,
                ZaldezoItemChernobogsSpirit, ZaldezoItemGoonWhistle, ZaldezoItemZduhacsKerchief, ZaldezoItemLeafWhistle, ZaldezoItemStribogsEssence, ZaldezoItemPerunitsasNectar, ZaldezoItemBogatyrsBrew,
                ZaldezoItemBabasKompot, MinionRanged, EnemyTaunt, MinionRangedHeavy, MinionMelee, MinionMeleeHeavy, MinionDash, MinionConeAttack,
                SpawnMinion, Explosion, GiantHenMelee, GiantHenStomp, GiantHenAppearStomp, GiantHenEscape, VodyanoyKidFart, VodyanoyKidPerfume, VodyanoyKidPush, VodyanoyKidHide, VodyanoyMamaMelee, VodyanoyMamaPuddle,
                VodyanoyMamaSeduce, VodyanoyMamaSpawn, VodyanoyMamaSummonKids, VodyanoyMamaBurp, VodyanoyHeavyMelee, VodyanoyHeavyMeleePower, VodyanoyHeavyBash, VodyanoyHeavyStunned,
                VodyanoyMelee, VodyanoyFriendlyMelee, PsoglavMelee, PsoglavDash, VodnikChant, VodnikHealing, VodnikTeleport, VodnikRanged, VodnikRangedAOE,
                VodyanoyHeavyBossMelee, VodyanoyHeavyBossPower, VodyanoyHeavyBossBash, MinionSmarterMelee, MinioinSmartParry, TurrentRanged, ZaldezoSecondaryGrapplingHook, ZaldezoSecondaryShovel, NocnitsaDrainLife, NocnitsaScream,
                KrivomjeriDash, KrivomjeriRanged, KrivomjeriAOE, KrivomjeriMelee, OgnikHeadCharge, OgnikHeadScream, OgnikHandsMelee,
                OgnikHandsWhirlwind, OgnikLadySummon, PoisonMushroomCloud, SpikesMushroomThrow, Staggered, ZaldezoBlock, Disarm,
                ZaldezoShieldDash, NightingaleArrowCage, NightingaleArrowShower, NightingaleGuidedArrows, NightingaleThrowSatchel, NightingaleThrowKnives, NightingaleTeleport, NightingaleAmbush, NightingaleWhistle, 
                PolevikDash, PolevikMelee, PoludnicaBoilingPitcher, StaggerWithPitcher,PoludnicaSummonSkyBeam,PoludnicaSummonMirror,PoludnicaDash,
                PoludnicaAnger, PolevikBossDash,PolevikBossSickleDash,PolevikBossRanged,PolevikBossMelee, PolevikBossStagger,PolevikBossAnger,
                KikimoraMelee,KikimoraCharge,KikimoraMultispear,KikimoraRangedSpikes, KikimoraRangedPoison, KikimoraRangedSlow, KikimoraBossCharge, KikimoraBossMultispear, KikimoraBossRangedSpecial,
                KoscheiDancingWeaponMelee,KoscheiHorseCharge,KoscheiSpawnWeapons,KoscheiTeleportToClosestWeapon,KoscheiTeleportToFurthestWeapon,KoscheiMeleeShortSword,KoscheiMeleeLongSword,KoscheiMeleeMace,KoscheiMeleeAxe,
                WolfBite, WolfRegeneration, BearAttack, BearRegeneration,BoarRanged,BoarDash,PsoglavWifeSpawnHelp,PsoglavWifeThrowSteak,WinterWolfBite,WinterWolfHowl,
                PolevikHurlerRanged, PolevikHurlerMelee, 
                StuhacPummelerMelee, StuhacPummelerRanged, Block, StuhacWindcallerSpawnSpikes, StuhacWindcallerSpawnTornado, StuhacTornadoDeath,StuhacWindcallerDash,
                StuhacHoundBite,MorozkoMelee,MorozkoBreatheIn,MorozkoBreatheOut,MorozkoSpawnSpikes,MorozkoSpawnSprites,
                StuhacBossBolts,StuhacBossSpawnSpikes,StuhacBossWind,StuhacBossIceShatter,
                ChortRanged,ChortMelee,ChortHeal,ChortStenchOfEvil,
                BanditMelee,BanditRanged,
                StrigaTalonsDash,StrigaScream,StrigaDashAway,StrigaDashCloser,FetchEnemy,
                DrekavakMelee,DrekavakHeavy,DrekavakRanged,
                SamovilaIrinaFlame,SamovilaIrinaChanneling,SamovilaKalinaFirebolts,SamovilaKalinaChanneling,SamovilaCrinaButterflies,SamovilaCrinaChanneling,SamovilaCrinaGeyser,SamovilaIrinaDash,SamovilaCrinaDash,SamovilaKalinaDash,SamovilaEscape,
                ZaldezoDigg, LikhoMelee, LikhoRangedNormal, LikhoRangedMultiple, LikhoBuffSelf, WaterBukavacJump,WaterBukavacRanged,WaterBukavacFriendlyRanged,WaterBukavacMelee,WaterBukavacEscape,WaterBukavacSaviorRanged,WaterBukavacSaviorLand,WaterBukavacYieldFailure,
                BigBearBalalaikaSong, BigBearBalalaikaStrum, BigBearBalalaikaKnock, Balalightning, FriendlyBalalightning, BigBearStagger,BigBearFriendlyBalalaikaStrum,BigBearSaviorAppear,BigBearSaviorDisappear,BigBearCreepyBalalaikaSong,BigBearCreepyBalalaikaStrum,BigBearCreepyBalalaikaKnock,
                CreepyBalalightning,BossYieldSuccess,BossYieldFailure,
                RusalkaMelee,RusalkaBouquetThrow,RusalkaTickle,RusalkaTeleport,
                RusalkaFriendlyMelee, RusalkaFriendlyBouquetThrow,RusalkaFriendlyAppear,RusalkaFriendlyEscape, BagiennikRanged, FrostSpritePushback,StuhacWindcallerBolt,StuhacWindcallerDashTowards,
                EnemyDodge, CorruptedWolfBite, CorruptedBoarDash, CorruptedBoarRanged, CorruptedBearRanged, CorruptedBearMelee, CorruptedBearStomp, 
                SpiderMotherDash,SpiderMotherEvade, SpiderMotherRanged, SpiderSpawnAttack, SpiderMotherAttack,SpiderMotherPlaceholderDash, SpiderMotherPlaceholderEvade, 
                SpiderMotherPlaceholderRanged, SpiderSpawnPlaceholderAttack,SpiderMotherPlaceholderAttack, HatchingPodSpawn, SporePodRevive,SporePodConvertToCorrupted,SporePodReplicate,PodAppear,
                CorruptedBanditRanged,CorruptedBanditMelee,CorruptedBanditScream,OozeBossSplit,OozeBossReunite,OozeBossMelee,OozeBossSpikes,OozeBossRanged,OozePartMelee,OozePartSpiky,OozePartRanged,
                OozeBossLimbMelee,OozeBossSpikyMelee,OozeBossHeadRanged,OozePartDissapear,OozeBossSwallowHammer,OozeReunite,OozeSplit,
                LeshyAOE_LVL_1,LeshySpawnEnemy_LVL_1,LeshyRanged_LVL1,LeshyTeleport_LVL1,
                LeshySpawnEnemies_LVL_1_to_LVL_2,LeshyBurrowHands_LVL_2,LeshyHandsDestroyed_LVL_2,LeshyBurrowChomp_LVL_2,
                LeshySpawnEnemies_LVL_2,LeshyRegeneration_LVL_2,LeshyTeleport_LVL_2,LeshyArmAttack_LVL_2,LeshyArmAttack_LVL_3, LeshyArmAttackSweep_LVL_3,NonZaldezoRevive,
                LeshyArmsDestroyedScream_LVL_2, LeshySpawnEnemy_LVL_2, LeshyRanged_LVL2, LeshyTeleport_LVL_2_to_LVL_3, LeshySpawnEnemies_LVL_3, LeshyRanged_LVL3,
                LeshyBurrowHands_LVL_3,LeshyProduceGoo_LVL_3,LeshyHandTeleport, Disappear, BagiennikMadRanged, ZaldezoSecondaryPickaxe, ZaldezoMineOre, ZaldezoSecondaryPickaxeThrow,
                StandardAppear, LeshyFriendlyHandMelee,LeshyFriendlyHandSwing,LeshyFriendlyHandDisapear,
                SmallLeshySpawnMinions,SmallLeshySpawnTendrils, MoneyHaterRage, MoneyHaterMelee,
                MilitiaLeaderMelee, MilitiaLeaderMelee2, MilitiaLeaderRegeneration

        };
        }

        public class DamagerNames
        {
            public const string Arc = "Arc";
            public const string Circular = "Circular";
            public const string BallisticProjectile = "BallisticProjectile";
            public const string MagicHammerProjectile = "MagicHammerProjectile";
            public const string ThrownObjectProjectile = "ThrownObjectProjectile";
            public const string Spikes = "Spikes";
            public const string MagicComb = "MagicComb";
            public const string Trap = "Trap";
            public const string BukavacProjectile = "Bukavac Projectile";
            public const string WaterBukavacProjectile = "WaterBukavacProjectile";
            public const string WaterBukavacFriendlyProjectile = "WaterBukavacFriendlyProjectile";
            public const string GrapplingHook = "Grappling Hook";
            public const string Bread = "Bread";
            public const string KrivomjeriProjectile = "KrivomjeriProjectile";
            public const string SpikeMushroomProjectile = "SpikeMushroomProjectile";
            public const string NightingaleGuidedArrow = "NightingaleGuidedArrow";
            public const string NightingaleSatchel = "NightingaleSatchel";
            public const string NightingaleKnive = "NightingaleKnive";
            public const string PoludnicaPitcher = "PoludnicaPitcher";
            public const string PolevikBossProjectile = "PolevikBossProjectile";
            public const string KoscheiSteedProjectile = "KoscheiSteedProjectile";
            public const string BoarProjectile = "BoarProjectile";
            public const string PsoglavWifeSteak = "PsoglavWifeSteak";
            public const string PolevikBoulder = "PolevikBoulder";
            public const string StuhacHoundBite = "StuhacHoundBite";
            public const string StuhacBossBolt = "StuhacBossBolt";
            public const string ChortProjectile = "ChortProjectile";
            public const string ChortGraplingHook = "ChortGraplingHook";
            public const string BanditProjectile = "BanditProjectile";
            public const string StrigaSoundWave = "StrigaSoundWave";
            public const string DrekavakSoundWave = "DrekavakSoundWave";
            public const string SamovilaKalinaProjectile = "SamovilaKalinaProjectile";
            public const string LikhoKnifeNormal = "LikhoKnifeNormal";
            public const string ZaldezoMagicTowelProjectile = "ZaldezoMagicTowelProjectile";
            public const string RusalkaBouquet = "RusalkaBouquet";
            public const string RusalkaSpikes = "RusalkaSpikes";
            public const string BagiennikProjectile = "BagiennikProjectile";
            public const string StuhacWindcallerBolt = "StuhacWindcallerBolt";
            public const string LikhoKnifeMulti = "LikhoKnifeMulti";
            public const string SickleWhirlwind = "SickleWhirlwind";
            public const string BukavacGutsProjectile = "BukavacGutsProjectile";

            public const string CorruptedBoarProjectile = "CorruptedBoarProjectile";
            public const string CorruptedBearProjectile = "CorruptedBearProjectile";
            public const string SpiderMotherProjectile = "SpiderMotherProjectile";
            public const string SpiderMotherPlaceholderProjectile = "SpiderMotherPlaceholderProjectile";
            public const string SporePodReviveProjectile = "SporePodReviveProjectile";
            public const string SporePodReplicateProjectile = "SporePodReplicateProjectile";
            public const string SporePodTransformProjectile = "SporePodTransformProjectile";
            public const string CorruptedHumanProjectile = "CorruptedHumanProjectile";

            public const string OozeBossProjectile = "OozeBossProjectile";
            public const string OozeBossHeadProjectile = "OozeBossHeadProjectile";
            public const string OozeHeadProjectile = "OozeHeadProjectile";
            public const string OozeBossSplitProjectile = "OozeBossSplitProjectile";
            public const string OozeSplitProjectile = "OozeSplitProjectile";

            public const string LeshyProjectile_LVL1 = "LeshyProjectile_LVL1";
            public const string LeshyProjectile_LVL2 = "LeshyProjectile_LVL2";
            public const string LeshyProjectile_LVL3 = "LeshyProjectile_LVL3";

            public const string BagiennikMadProjectile = "BagiennikMadProjectile";

            public const string PickaxeDashCircle = "PickaxeDashCircle";

            public static string[] Values { get { return NamesList; } private set { } }
            static string[] NamesList = new string[] {
                Arc, Circular, BallisticProjectile, MagicHammerProjectile,ThrownObjectProjectile,Spikes,MagicComb,Trap,BukavacProjectile,
                WaterBukavacProjectile, WaterBukavacFriendlyProjectile, GrapplingHook, Bread, KrivomjeriProjectile, SpikeMushroomProjectile, NightingaleGuidedArrow,NightingaleSatchel,NightingaleKnive,PoludnicaPitcher,
                PolevikBossProjectile, KoscheiSteedProjectile, BoarProjectile, PsoglavWifeSteak, PolevikBoulder, StuhacHoundBite, StuhacBossBolt,
                ChortProjectile,ChortGraplingHook, BanditProjectile, StrigaSoundWave,DrekavakSoundWave,SamovilaKalinaProjectile,LikhoKnifeNormal,
                ZaldezoMagicTowelProjectile,RusalkaBouquet,BagiennikProjectile, RusalkaSpikes, StuhacWindcallerBolt,SickleWhirlwind,BukavacGutsProjectile,
                CorruptedBoarProjectile,CorruptedBearProjectile, SpiderMotherProjectile,SpiderMotherPlaceholderProjectile, SporePodReviveProjectile,
                SporePodReplicateProjectile, SporePodTransformProjectile, CorruptedHumanProjectile, OozeBossProjectile, OozeBossHeadProjectile, 
                OozeHeadProjectile, OozeBossSplitProjectile, OozeSplitProjectile, LeshyProjectile_LVL1, LeshyProjectile_LVL2, LeshyProjectile_LVL3,
                BagiennikMadProjectile, PickaxeDashCircle
            };
        }

        public class LocalizedKeys
        {
            public const string StartGame = "MainMenu.StartGame";
            public const string Resume = "MainMenu.ResumeGame";
            public const string ResetData = "MainMenu.ResetData";
            public const string Skip = "Ui.Action.Skip";
            public const string Leave = "Ui.Action.Leave";
            public const string Cancel = "Ui.Action.Cancel";

            public const string ItemTypeHammer = "Inventory.ItemType.Hammer";
            public const string ItemTypeMagicItem = "Inventory.ItemType.MagicItem";
            public const string ItemTypeTool = "Inventory.ItemType.Tool";
            public const string ItemTypeOre = "Inventory.ItemType.Ore";
            public const string ItemTypeTalisman = "Inventory.ItemType.Talisman";
            public const string ItemTypeEnhancement = "Inventory.ItemType.Enhancement";
            public const string ItemTypeRune = "Inventory.ItemType.Rune";
            public const string InventoryEnhancementAlreadyEquiped = "Inventory.Alert.EnhancementEquiped";
            public const string InventoryOreAlreadyEquiped = "Inventory.Alert.OreEquiped";
            public const string InventoryEnhancementNotAvailable = "Inventory.Alert.EnhancementNotAvailable";
            public const string Selected = "Intentory.ItemState.Selected";
            public const string Equipped = "Intentory.ItemState.Equipped";

            public const string GiftMenuTitle = "GiveMenu.Give";
            public const string TradeMenuTitle = "GiveMenu.Sell";

            public const string WeaponHammerLost = "Inventory.LostHammer";
            public const string WeaponToolLost = "Inventory.LostTool";

            public const string AnvilUpgrade = "Notification.ForgingUpgrade";

            public const string QuestStart = "Notification.QuestStart";
            public const string QuestEnd = "Notification.QuestEnd";

            public const string TutorialBadLuckBlessing = "tutorial.bad_luck.blessing";
            public const string TutorialBadLuckMagic = "tutorial.bad_luck.magic";
            public const string TutorialBadLuckChoices = "tutorial.bad_luck.choices";
            public const string TutorialBadLuckStrike = "tutorial.bad_luck.strike";
            public const string TutorialBadLuckThresholdLarge = "tutorial.bad_luck.threshold_large";
            public const string TutorialBadLuckThresholdMedium = "tutorial.bad_luck.threshold_medium";
            public const string TutorialBAdLuckFragileWeapons = "tutorial.bad_luck.got_fragile_weapons";
            public const string TutorialDurabilityFragile = "tutorial.durability.fragile";

            public const string TutorialPress = "tutorial.action.press";
            public const string TutorialHold = "tutorial.action.hold";
            public const string TutorialToolHint = "tutorial.action.tool";
            public const string TutorialMagicHint = "tutorial.action.magic";

            public const string TutorialBearpawCombatHint = "tutorial.action.bearpawpushback";
            public const string TutorialBearpawTreasureHint = "tutorial.action.bearpawfocus";
            public const string TutorialBearpawDeflectHint = "tutorial.action.bearpawdeflect";
            public const string TutorialCartwheelBlockHint = "tutorial.action.block";

            public const string TutorialCartwheelStaminaHint = "tutorial.action.blockstamina";
            public const string TutorialCartwheelParryHint = "tutorial.action.parry";
            public const string TutorialChainforkDisarmHint = "tutorial.action.chainforkdisarm";
            public const string TutorialWhirlwindHint = "tutorial.action.whirlwind";
            public const string TutorialWhirlwindDisarmHint = "tutorial.action.whirlwinddisarm";
            public const string TutorialShovelTreasureHint = "tutorial.action.shoveltreasure";
            public const string TutorialShovelBurrowHint = "tutorial.action.shovelburrow";
            public const string TutorialShovelMoveHint = "tutorial.action.shovelmove";

            public const string CurrencyBodyPart = "currency.bodypart";
            public const string CurrencyBodyParts = "currency.bodyparts";
            public const string CurrencyKopek = "currency.kopek";
            public const string CurrencyKopeks = "currency.kopeks";
            
            public const string HideUIDescription = "Options.Game.HideUI.desc";
            public const string HideDialogueAvatarsDescription = "Options.Game.HideDialogueAvatars.desc";
            public const string LanguageDescription = "Options.Game.Language.desc";
            public const string BloodDescription = "Options.Game.Blood.desc";
            public const string VibrationDescription = "Options.Game.Vibration.desc";
            public const string ResolutionDescription = "Options.Game.Resolution.desc";
            public const string DetailsDescription = "Options.Game.Details.desc";
            public const string WindowModeDescription = "Options.Game.Window.desc";
            public const string MusicVolumeDescription = "Options.Game.Music.desc";
            public const string EffectsVolumeDescription = "Options.Game.Effects.desc";
            public const string VoideVolumeDescription = "Options.Game.Voice.desc";
            public const string AutoAimDescription = "Options.Game.AutoAim.desc";
            public const string HideSpidersDescription = "Options.Game.HideSpiders.desc";
            
            public const string CraftingComponentTypeBlueprintTitle = "UI.Crafting.Blueprint.title";
            public const string CraftingComponentTypeBlueprintName = "UI.Crafting.Blueprint.slot.name";
            public const string CraftingComponentTypeBlueprintDesc = "UI.Crafting.Blueprint.slot.desc";

            public const string CraftingComponentTypeRuneTitle = "UI.Crafting.Rune.title";
            public const string CraftingComponentTypeRuneName = "UI.Crafting.Rune.slot.name";
            public const string CraftingComponentTypeRuneDesc = "UI.Crafting.Rune.slot.desc";

            public const string CraftingComponentTypeEnhancementTitle = "Inventory.ItemType.Enhancement";
            public const string CraftingComponentTypeEnhancementName = "UI.Crafting.Enhancements.slot.name";
            public const string CraftingComponentTypeEnhancementDesc = "UI.Crafting.Enhancements.slot.desc";
            
            public const string CraftingComponentTypeOreTitle = "Inventory.ItemType.Ore";
            public const string CraftingComponentTypeOreName = "UI.Crafting.Ore.slot.name";
            public const string CraftingComponentTypeOreDesc = "UI.Crafting.Ore.slot.desc";

            public const string UnlockRuneSlotName = "UI.Crafting.SlotTypeRuneDescription.name";
            public const string UnlockEnhancementSlotName = "UI.Crafting.SlotTypeEnhancementDescription.name";
            public const string UnlockOreSlotName = "UI.Crafting.SlotTypeOreDescription.name";

            public const string CraftingAnvilUpgrade = "UI.Crafting.SlotTypeDescription.type";

            public const string DifficultyModeNormalTitle = "UI.SelectDifficulty.NormalMode.title";
            public const string DifficultyModeNormalDesc = "UI.SelectDifficulty.NormalMode.desc";
            public const string DifficultyModeNormalMoreInfo = "UI.SelectDifficulty.NormalMode.MoreInfo";

            public const string DifficultyModeStoryTitle = "UI.SelectDifficulty.StoryMode.title";
            public const string DifficultyModeStoryDesc = "UI.SelectDifficulty.StoryMode.desc";
            public const string DifficultyModeStoryMoreInfo = "UI.SelectDifficulty.StoryMode.MoreInfo";

            public const string DifficultyModeHardcoreTitle = "UI.SelectDifficulty.HardcoreMode.title";
            public const string DifficultyModeHardcoreDesc = "UI.SelectDifficulty.HardcoreMode.desc";
            public const string DifficultyModeHardcoreMoreInfo = "UI.SelectDifficulty.HardcoreMode.MoreInfo";
            
            public const string AnvilUpgradeTypeEnhancementName = "UI.AnvilUpgrades.Enhancement.name";
            public const string AnvilUpgradeTypeEnhancementType = "UI.AnvilUpgrades.Enhancement.type";
            public const string AnvilUpgradeTypeEnhancementDesc = "UI.AnvilUpgrades.Enhancement.desc";

            public const string AnvilUpgradeTypeRuneName = "UI.AnvilUpgrades.Rune.name";
            public const string AnvilUpgradeTypeRuneType = "UI.AnvilUpgrades.Rune.type";
            public const string AnvilUpgradeTypeRuneDesc = "UI.AnvilUpgrades.Rune.desc";

            public const string AnvilUpgradeTypeOreName = "UI.AnvilUpgrades.Ore.name";
            public const string AnvilUpgradeTypeOreType = "UI.AnvilUpgrades.Ore.type";
            public const string AnvilUpgradeTypeOreDesc = "UI.AnvilUpgrades.Ore.desc";

            public const string AnvilUpgradeTypeRepair_1_Name = "UI.AnvilUpgrades.Repair_1.name";
            public const string AnvilUpgradeTypeRepair_2_Name = "UI.AnvilUpgrades.Repair_2.name";
            public const string AnvilUpgradeTypeRepair_3_Name = "UI.AnvilUpgrades.Repair_3.name";
            public const string AnvilUpgradeTypeRepairType = "UI.AnvilUpgrades.Repair.type";
            public const string AnvilUpgradeTypeRepair_1_Desc = "UI.AnvilUpgrades.Repair_1.desc";
            public const string AnvilUpgradeTypeRepair_2_Desc = "UI.AnvilUpgrades.Repair_2.desc";
            public const string AnvilUpgradeTypeRepair_3_Desc = "UI.AnvilUpgrades.Repair_3.desc";

            public const string AnvilUpgradeTypeSalvage_1_Name = "UI.AnvilUpgrades.Salvage_1.name";
            public const string AnvilUpgradeTypeSalvage_2_Name = "UI.AnvilUpgrades.Salvage_2.name";
            public const string AnvilUpgradeTypeSalvage_3_Name = "UI.AnvilUpgrades.Salvage_3.name";
            public const string AnvilUpgradeTypeSalvage = "UI.AnvilUpgrades.Salvage.type";
            public const string AnvilUpgradeTypeSalvage_1_Desc = "UI.AnvilUpgrades.Salvage_1.desc";
            public const string AnvilUpgradeTypeSalvage_2_Desc = "UI.AnvilUpgrades.Salvage_2.desc";
            public const string AnvilUpgradeTypeSalvage_3_Desc = "UI.AnvilUpgrades.Salvage_3.desc";

            public const string AnvilUnlockPreviousLevelWarning = "UI.AnvilUpgrades.UnlockPreviousLevel.name";
            public const string AnvilUnlockResourcesWarning = "UI.AnvilUpgrades.NotEnoughResources.name";

            public const string WarningAssignAllActions = "Remapping.Warning.AssginAllActions";
            public const string WarningKeyNotAvailable = "Remapping.Warning.KeyNotAvailable";

            public const string SelectActionToRemap = "Remapping.Action.SelectAction";

            public static string[] Values { get { return values; } }
            static string[] values = new string[] {
                StartGame, Resume, ResetData, Skip, Leave, Cancel,
                ItemTypeHammer, ItemTypeMagicItem, ItemTypeTool,
                 ItemTypeOre, ItemTypeTalisman, ItemTypeEnhancement,
                InventoryEnhancementAlreadyEquiped,InventoryOreAlreadyEquiped,InventoryEnhancementNotAvailable,
                Selected, Equipped,
                GiftMenuTitle,TradeMenuTitle,
                WeaponHammerLost, WeaponToolLost, QuestStart, QuestEnd,
                AnvilUpgrade, TutorialBadLuckBlessing,
                TutorialBadLuckMagic, TutorialBadLuckChoices,
                TutorialBadLuckStrike, TutorialBadLuckThresholdLarge, TutorialBadLuckThresholdMedium,
                CurrencyBodyPart,CurrencyBodyParts,CurrencyKopek, CurrencyKopeks,
                HideUIDescription, HideDialogueAvatarsDescription, LanguageDescription, BloodDescription, VibrationDescription, ResolutionDescription, DetailsDescription,
                WindowModeDescription, MusicVolumeDescription, EffectsVolumeDescription, VoideVolumeDescription,AutoAimDescription,HideSpidersDescription
            };
        }

        public class BlackboardParams
        {
            public const string TargetLayer = "target_layer";
            public const string Leader = "leader";

            // For GOAP AI
            public const string WalkTarget = "walk_target";
        }

        public class EntityMaterial
        {
            public const string Undead = "undead_meat";
            public const string Meat = "meat";
            public const string Wood = "wood";
            public const string Metal = "metal";
            public const string Ether = "ether";
            public const string Rock = "rock";
            public const string Dust = "dust";
            public const string Corruption = "corruption";
            public const string HitEffect = "hit_effect";
            public static string[] Values { get { return values; } }
            static string[] values = new string[] { HitEffect ,Undead, Meat, Wood, Metal, Ether, Rock, Dust, Corruption };
        }

        public class VFXNames
        {
            public const string OnHit = "on_hit";
            public const string HitSpill = "hit_spill";
            public const string Powershot = "powershot";
            public const string Lightning = "lightning";

            public const string Bleeding = "bleeding";
            public const string Blinded = "blinded";
            public const string Burning = "burning";
            public const string Crippled = "crippled";
            public const string Enraged = "enraged";
            public const string Feared = "feared";
            public const string Frail = "frail";
            public const string Friendly = "friendly";
            public const string Poisoned = "poisoned";
            public const string Stunned = "stunned";
            public const string Vulnerable = "vulnerable";
            public const string Weak = "weak";
            
            public const string CriticalHit = "critical";
            public const string Seduced = "seduced";
            public const string KnockedOut = "knocked_out";
            public const string Frozen = "frozen";

            public const string ProtectFromUnclean = "protection_from_unclean";

            public const string Slowed = "slowed";
            public const string DamageIncreased = "damage_increased";
            public const string Fast = "fast";
            public const string HastenedHits = "hastened_hits";

            public const string Invincible = "invincible";
            public const string InfiniteStamina = "infinite_stamina";
            public const string Swift = "swift";
            public const string Reckless = "reckless";

            // Powershot trails
            public const string VFXTrailRegular = "";
            public const string VFXTrailFire = "";
            public const string VFXTrailLightning = "";
            public const string VFXTrailPowershot = "";

            public static string[] Values { get { return values; } }
            static string[] values = new string[] {
                OnHit,
                HitSpill,
                Powershot,
                Lightning,
                Bleeding,
                Blinded,
                Burning,
                Crippled,
                Enraged,
                Feared,
                Frail,
                Friendly,
                Poisoned,
                Stunned,
                Vulnerable,
                Weak,
                CriticalHit,
                Seduced,
                KnockedOut,
                Frozen,
                ProtectFromUnclean,
                Slowed,
                DamageIncreased,
                Fast,
                HastenedHits,
                Invincible,
                InfiniteStamina,
                Swift,
                Reckless
            };
        }

        public class BuffIds
        {
            public const string FireDamageOverTimeBuff = "buff_fire_damage_over_time";
            public const string ConfuseBuff = "buff_confuse";
            public const string EnrageBuff = "buff_enraged";
            public const string BefriendBuff = "buff_friendly";
            public const string FearBuff = "buff_feared";
            public const string BleedBuff = "buff_bleeding_damage_over_time";
            public const string LightningBuff = "buff_lightning_damage_over_time";
            public const string PoisonBuff = "buff_poison_damage_over_time";
        }

        public class DorvinoTextMarkups
        {
            public static Dictionary<string, string> DorvinoToMarkup = new Dictionary<string, string>
            {
                // Here Name Colors are converted
                {"<red>", "<color=#b3140c>"},
                {"</red>", "</color>"},
                {"<blue>", "<color=#364c73>"},
                {"</blue>", "</color>"},
                {"<yellow>", "<color=#F6B428>"},
                {"</yellow>", "</color>"},
                {"<green>", "<color=#3a6d3c>"},
                {"</green>", "</color>"},
                // And bold/italic
                {"<b>", "<b>"},
                {"</b>", "</b>"},
                {"<i>", "<i>"},
                {"</i>", "</i>"}
            };
        }

        public class PunctuationMarks
        {
            // ALL OF THE MARKS BUT COMMAS
            public static string Comma = ",";
            public static string[] Values { get { return values; } }
            static string[] values = new string[] {".",";","!","?","…"};
        }

        public class DialogueTags
        {
            public const string Aggressive = "aggressive";
            public const string Fearful = "fearful";
            public const string Foolish = "foolish";
            public const string Righteous = "righteous";
            public const string Selfish = "selfish";
            public const string Neutral = "neutral";
            public const string Hidden = "hidden";

            public static string[] Values { get { return values; } }
            static string[] values = new string[] { Aggressive ,Fearful, Foolish, Righteous, Selfish, Neutral, Hidden };
        }

        public class QuestState
        {
            /// Generic state on all quests
            public const string Start = "start";
            public const string Completed = "completed";

            public const string WidowSwordAccepted = "widow_accepted";
            public const string WidowSwordAcceptedWithPromise = "widow_accepted_with_promise";
            public const string WidowFlowersStart = "widow_flowers_start";

            public const string MerchantFound = "merchant_found";
            public const string MerchantBoughtItem = "merchant_bought_item";

            public const string SleepingPeasantAwake = "awake";
            public const string SleepingPeasantStolen = "stolen";
            public const string SleepingPeasantBartered = "bartered";
            public const string SleepingPeasantPromised = "promised";

            public const string HenGuardianSeen = "seen";
            public const string HenGuardianGiven = "given";
            public const string HenGuardianMad = "mad";

            /// Appended to a quest id to form the flag of an objective item held or lost
            public const string ObjectiveFoundFlagSuffix = "_objective_found";
            public const string ObjectiveLostFlagSuffix = "_objective_lost";


            public static string[] Values { get { return values; } }
            static string[] values = new string[] {
                Start,
                Completed,
                WidowSwordAccepted,
                WidowSwordAcceptedWithPromise,
                WidowFlowersStart,
                MerchantFound,
                MerchantBoughtItem,
                SleepingPeasantAwake,
                SleepingPeasantStolen,
                SleepingPeasantBartered,
                SleepingPeasantPromised,
                HenGuardianSeen,
                HenGuardianGiven,
                HenGuardianMad,
            };
        }

        public class QuestIds
        {

            public const string GoldenApple = "golden_apple";
            public const string HenGuardian = "hen_guardian";
            public const string King = "king";
            public const string SleepingPeasant = "sleeping_peasant";
            public const string Merchant = "merchant";
            public const string OldTree = "old_tree";
            public const string PerunAltar = "perun_altar";
            public const string Priest = "priest";
            public const string SmartBird = "smart_bird";
            public const string RaltenexStart = "raltenex_start";
            public const string Undertaker = "undertaker";
            public const string Vodnik = "vodnik";
            public const string Widow = "widow";
            public const string WitchHouse = "witch_house";
            public const string DorvinoHut = "dorvino_hut";
            public const string MagicWell = "magic_well";
            public const string Bukavac = "bukavac";
            public const string MariaMorevnaCamp = "maria_morevna_camp";
            public const string CaveFrozenMountains = "cave_frozen_mountains";
            public const string WeddingEnding = "wedding_ending";


            public static string[] Values { get { return values; } }
            static string[] values = new string[] {
                GoldenApple,
                HenGuardian,
                King,
                SleepingPeasant,
                Merchant,
                OldTree,
                PerunAltar,
                Priest,
                SmartBird,
                RaltenexStart,
                Undertaker,
                Vodnik,
                Widow,
                Widow,
                WitchHouse,
                DorvinoHut, 
                MagicWell,
                Bukavac,
                MariaMorevnaCamp,
                CaveFrozenMountains,
                WeddingEnding
            };


        }

        public class AnvilFlags
        {
            public const string UpgradeOre2 = "anvil_upgrade_ore_2";

            public const string UpgradeRune1 = "anvil_upgrade_rune_1";
            public const string UpgradeRune2 = "anvil_upgrade_rune_2";
            public const string UpgradeRune3 = "anvil_upgrade_rune_3";

            public const string UpgradeEnhancements1 = "anvil_upgrade_enhancements_1";
            public const string UpgradeEnhancements2 = "anvil_upgrade_enhancements_2";
            public const string UpgradeEnhancements3 = "anvil_upgrade_enhancements_3";

            public const string UpgradeSalvage1 = "anvil_upgrade_salvage_1";
            public const string UpgradeSalvage2 = "anvil_upgrade_salvage_2";
            public const string UpgradeSalvage3 = "anvil_upgrade_salvage_3";

            public const string UpgradeRepair1 = "anvil_upgrade_repair_1";
            public const string UpgradeRepair2 = "anvil_upgrade_repair_2";
            public const string UpgradeRepair3 = "anvil_upgrade_repair_3";

            public const string UpgradeRuneSvarog = "anvil_upgrade_rune_svarog";
            public const string UpgradeRuneDazbog = "anvil_upgrade_rune_dazbog";
            public const string UpgradeRuneChernobog = "anvil_upgrade_rune_chernobog";
            public const string UpgradeRunePerun = "anvil_upgrade_rune_perun";
            public const string UpgradeRuneVeles = "anvil_upgrade_rune_veles";
        }

        public class WorldFlags
        {
            public const string BukavacEncounter = "bukavac_encounter";
            public const string SecondWind = "second_wind";
            public const string MondayCharmExtraEffect = "monday_charm_extra_effect";
            public const string TuesdayCharmExtraEffect = "tuesday_charm_extra_effect";
            public const string ThursdayCharmExtraEffect = "thursday_charm_extra_effect";
            public const string FridayCharmExtraEffect = "friday_charm_extra_effect";
            public const string CrowReceivedFood = "crow_received_food";
            public const string CrowDebt = "CampCrowDebt";
            public const string CrowPaidNow = "CampCrowPaidNow";
            public const string CrowReputation = "CampCrowReputation";
            public const string CrowReputationRank = "CampCrowReputationRank";
            public const string HammerOreToBeReturned = "hammer_ore_to_be_returned";
            public const string ToolOreToBeReturned = "tool_ore_to_be_returned";
            public const string GiveXPBoostOnDeath = "give_xp_boost_on_death";
            public const string ZaldezoIsDuringAmbush = "zaldezo_is_during_ambush";
            public const string GiveBread = "give_bread";
            public const string RefreshMerchant = "refresh_merchant";
            public const string TrinketPhoneUsed = "trinket_phone_used";
            public const string FakeKopekFirstItemUsed = "fake_kopek_first_item_used";
            public const string FakeKopekSecondItemUsed = "fake_kopek_second_item_used";
            public const string EnemiesCanPickUpStuff = "enemies_can_pickup_stuff";
            public const string MagicItemsUsageDisabled = "magic_items_usage_disabled";

            public static string[] Values { get { return values; } }
            /// <summary>
            /// Several flags are not listed here, including GiveXPBoostOnDeath, ZaldezoIsDuringAmbush,
            /// RefreshMerchant, the FakeKopek flags, EnemiesCanPickUpStuff and
            /// MagicItemsUsageDisabled. They are used from code only.
            /// </summary>
            static string[] values = new string[] {
                BukavacEncounter,
                SecondWind,
                MondayCharmExtraEffect,
                TuesdayCharmExtraEffect,
                ThursdayCharmExtraEffect,
                FridayCharmExtraEffect,
                CrowReceivedFood,
                CrowDebt,
                CrowPaidNow,
                CrowReputation,
                CrowReputationRank,
                HammerOreToBeReturned,
                ToolOreToBeReturned,
                GiveBread,
                TrinketPhoneUsed
            };


        }

        public class WorldFlagStates
        {
            public const string Spared = "spared";
            public const string Killed = "killed";
            public const string Helped = "helped";
            public const string Used = "used";
            public const string NotUsed = "not_used";
            public const string On = "on";
            public const string Off = "off";
            public const string True = "true";
            public const string False = "false";

            public static string[] Values { get { return values; } }
            static string[] values = new string[] {
                Spared,
                Killed,
                Helped,
                Used,
                NotUsed,
                On,
                Off,
                True,
                False
            };

        }


        public class MagicItems
        {
            public const string BearTrap = "magic_bear_trap";
            public const string Bitcoin = "magic_bitcoin";
            public const string BlindingFlash = "magic_blinding_flash";
            public const string Bread = "magic_bread";
            public const string Tuica = "magic_tuica";
            public const string ConvertNeareset = "magic_convert_nearest";
            public const string DmgForHealth = "magic_dmg_for_health";
            public const string FourLeafClover = "magic_four_leaf_clover";
            public const string FriendlyUnit = "magic_friendly_unit";
            public const string Invisibility = "magic_invisibility";
            public const string Comb = "magic_comb";
            public const string WaterOfLife = "magic_water_of_life";
            public const string IronOre = "ore_iron";
            public const string FriendlyBukavac = "magic_friendly_bukavac";
            public const string FriendlyWaterBukavac = "magic_friendly_water_bukavac";
            public const string FriendlyGiantHen = "magic_friendly_giant_hen";
            public const string BodyParts = "magic_body_parts";
            public const string PerunHorn = "magic_perun_horn";
            public const string ChernobogIdol = "magic_chernobog_idol";
            public const string SvarogIdol = "magic_svarog_idol";
            public const string BigBearBell = "magic_bear_bell";
            public const string RusalkaVeil = "magic_wedding_veil";
            public const string VodnikasMilk = "magic_vodnikas_milk";

            public static string[] Values { get { return values; } }
            static string[] values = new string[] {
                BearTrap,
                Bitcoin,
                BlindingFlash,
                Bread,
                ConvertNeareset,
                DmgForHealth,
                FourLeafClover,
                FriendlyUnit,
                Invisibility,
                Comb,
                WaterOfLife,
                IronOre,
                FriendlyBukavac,
                FriendlyWaterBukavac,
                FriendlyGiantHen,
                PerunHorn,
                ChernobogIdol,
                SvarogIdol,
                BigBearBell,
                RusalkaVeil,
                VodnikasMilk
            };

        }

        public class BlessingPerksID
        {
            public const string SvarogBlessing = "blessing_svarog";
            public const string BlessingWitchGoldHealth = "blessing_witch_gold_health";
            public const string PerkSelfishXPWhenGold = "personality_selfish_XP_when_receiving_gold";
            public const string PerkNeutralBoozeEffect = "personality_neutral_booze_effect_longer";

            public static string[] Values { get { return values; } }
            static readonly string[] values = new string[] {
                SvarogBlessing,
                BlessingWitchGoldHealth
            };
        }

        public class WeaponId
        {
            public const string Hammer = "hammer";
            public const string Bearpaw = "tool_bearpaw";
            public const string Cartwheel = "tool_cartwheel";
            public const string Chainfork = "tool_chained_fork";
            public const string Shovel = "tool_shovel";
            public const string Sickle = "tool_sickle";
            public const string Pickaxe = "tool_pickaxe";

            public static string[] Values { get { return values; } }
            static string[] values = new string[] {
                Hammer,
                Bearpaw,
                Cartwheel,
                Chainfork,
                Shovel,
                Sickle
            };
        }

        public class PersonalityId
        {
            public const string Aggressive = "aggressive";
            public const string Foolish = "foolish";
            public const string Righteous = "righteous";
            public const string Selfish = "selfish";
            public const string Neutral = "neutral";

            public static string[] Values { get { return values; } }
            static string[] values = new string[] {
                Aggressive,
                Foolish,
                Righteous,
                Selfish,
                Neutral
            };
        }

        public class Ores
        {
            public const string None = "ore_none";
            public const string Iron = "ore_iron";
            public const string Copper = "ore_copper";
            public const string Silver = "ore_silver";
            public const string Gold = "ore_gold";
            public const string Bronze = "ore_bronze";

            public static string[] Values { get { return values; } }
            static string[] values = new string[] {
                Iron,
                Copper,
                Silver,
                Gold,
                Bronze
            };
        }

        public class PickUps
        {
            public const string GoldPickUp = "item_coin_pickup";
            public const string BodyPartPickUp_1 = "item_body_part_pickup_version_1";
            public const string BodyPartPickUp_2 = "item_body_part_pickup_version_2";
            public const string BodyPartPickUp_3 = "item_body_part_pickup_version_3";
            public const string BodyPartPickUp_4 = "item_body_part_pickup_version_4";

            public static string[] Values { get { return values; } }
            static string[] values = new string[] {
                GoldPickUp,
                BodyPartPickUp_1,
                BodyPartPickUp_2,
                BodyPartPickUp_3,
                BodyPartPickUp_4
            };
        }

        public class LocalizedProperty
        {
            /// <summary>
            /// These pieces are joined around an id to form localisation keys. For example, Actor +
            /// "Zaldezo" + Name gives "Actor.Zaldezo.name", and Actor + "Zaldezo" + Desc gives
            /// "Actor.Zaldezo.desc". Actor ends with a dot and the suffixes start with one, so the id
            /// itself must contain neither at its ends.
            /// </summary>
            public const string Actor = "Actor.";
            public const string Name = ".name";
            public const string Desc = ".desc";
            public const string Backstory = ".backstory";
            public const string Usage = ".usage";
            public const string Title = ".title";
        }

        public class HammerSpirals
        {
            public const string SpiralRegular = "spiral_hammer";
            public const string SpiralPoweshot = "spiral_hammer_charged";
            public const string SpiralFire = "spiral_hammer_fire";
            public const string SpiralLightning = "spiral_hammer_lightning";
        }

        public class DialogueLines
        {
            /// <summary>
            /// DorvinoDefaultEndQuestion uses a lowercase "quests." key style, and it and
            /// ZaldezoQuestNotFinished are not in Values.
            /// </summary>
            public const string ZaldezoQuestNotFinished = "Dialogue.Zaldezo.QuestNotFinished";
            public const string DorvinoDeathDialogue = "Dialogue.DorvinoDeathSpeech";
            public const string DorvinoCharmSelectionDialogue = "Dialogue.DorvinoCharmSelection";
            public const string DorvinoDefaultEndQuestion = "quests.main.defaults.endquestion";

            public static string[] Values { get { return values; } }
            static string[] values = new string[] {
                DorvinoDeathDialogue,
                DorvinoCharmSelectionDialogue
            };
        }



    }
}
