/*
 * Runs story scenes on an AdvEngine. Init boots the engine from a boot file under the static data
 * URL. StartScenario loads the page UI and starts a coroutine that waits for loading, jumps to a
 * label and polls until the scene ends. While a scene plays, public methods such as InitUi,
 * CharaCreate, CharaAction, CharaLeaveField and EnemyCreate build a 2D background or a 3D field
 * and show Spine characters. A character can have a foreground instance and a 3D-field instance,
 * kept in two maps keyed by character id. EndScenario tears all of this down, restores the earlier
 * BGM and background, and reports the result through the stored callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ScenarioCtrl : BasePageCtrl, IBackKeyEventReceiver
{
    /// <summary>
    /// A voice id equal to this value makes CharaAction play no voice.
    /// </summary>
    public const int NO_VOICE_ID = 0;
    /// <summary>
    /// Shared "nothing" id: no BGM was recorded, or GetCurrentActiveForegroundSpine found no
    /// visible chara at a position.
    /// </summary>
    public const ulong NO_ID = 0;

    /// <summary>
    /// Extra upward lift for navi charas in the foreground in ThreeDbgSDSpine mode, applied after
    /// the root bone has been aligned to the base point.
    /// </summary>
    private const float NAVI_SD_Y_GAP = 1.5f;

    private const string BOOT_FILE_PATH = "scenario/Boot.tsv";
    /// <summary>
    /// Seconds. Both loading waits in _StartScenario draw on this one budget, not on a budget each.
    /// </summary>
    private const float SCENARIO_LOAD_TIME_OUT = 3f;
    private const string UI_RES_KEY = "ui_scenario";
    private const string UI_RES_PATH = "PageScenario/UIPageScenarioRoot";
    private const string UTAGE_SYSTEM_RES_PATH = "PageScenario/UtageSystem";
    private const string THREED_FIELD_CAMERA_RES_KEY = "scenario_field_camera";
    private const string THREED_FIELD_CAMERA_RES_PATH = "PageBattle/CameraWork/BattleCameraWork";

    /// <summary>
    /// How far on x a chara slides in or out in CharaSpringAppear; 3D charas use the larger
    /// distance because they live in world units under worldRoot.
    /// </summary>
    private const float CHARA_SPRING_FOREGROUND_DISTANCE = 5f;
    private const float CHARA_SPRING_3D_DISTANCE = 30f;
    private const float CHARA_SPRING_STRENGTH = 10f;

    private const float FOREGROUND_CHARA_LEFT_X = -1.7f;
    private const float FOREGROUND_CHARA_CENTER_X = 0f;
    private const float FOREGROUND_CHARA_RIGHT_X = 1.7f;
    /// <summary>
    /// Dimmed foreground charas are pushed back to this z, so they sit behind undimmed ones placed
    /// at z 0.
    /// </summary>
    private const float FOREGROUND_CHARA_DIM_Z = 10f;

    /// <summary>
    /// Offsets for each extra chara that takes a slot in the same 3D column; see
    /// GetThreeDFieldSpineNewPosition for a worked slot.
    /// </summary>
    private const float THREED_CHARA_X_INTERVAL = 1.2f;
    private const float THREED_CHARA_Z_INTERVAL = -1f;

    private const float ENEMY_INTERVAL = 1f;

    /// <summary>
    /// Character ids in this list are built from "navi_" bundles by CreateNaviSDSpine instead of by
    /// the unit builder used in CreateSDSpine.
    /// </summary>
    private static readonly List<ulong> NAVI_CHARA_IDS = new List<ulong>() { 6000, 6012 };

    /// <summary>
    /// Slot 0 of each 3D column, as a local position under worldRoot.
    /// </summary>
    private readonly Vector3 LEFT_3DCHARA_BASE_POSITION = new Vector3(-1.1f, 0f, 18f);
    private readonly Vector3 CENTER_3DCHARA_BASE_POSITION = new Vector3(0.1f, 0f, 19f);
    private readonly Vector3 RIGHT_3DCHARA_BASE_POSITION = new Vector3(2.5f, 0f, 17f);
    /// <summary>
    /// Enemies line up from here, ENEMY_INTERVAL apart on x, in the order they are created.
    /// </summary>
    private readonly Vector3 ENEMY_BASE_POSITION = new Vector3(0f, 0f, 27f);

    /// <summary>
    /// Stored by StartScenario and called by EndScenario with the success flag and, on failure, an
    /// error text.
    /// </summary>
    private System.Action<bool, string> onScenarioEnd;

    /// <summary>
    /// Reset to None by StartScenario and set by InitUi. It decides whether a 3D instance is built,
    /// how foreground charas are aligned, and whether EndScenario tears down the 3D world.
    /// </summary>
    private ScenarioMode scenarioMode = ScenarioMode.None;
    /// <summary>
    /// Number of slots handed out in each 3D column. The current value is the next slot index;
    /// MoveThreeDFieldSpine lowers it when a chara leaves the column. All are reset by
    /// StartScenario.
    /// </summary>
    private int left3DCharaCount;
    private int center3DCharaCount;
    private int right3DCharaCount;
    private int enemyCount;

    /// <summary>
    /// The same system instance is kept across scenarios. engine is assigned only here in Init, so
    /// Init must run before StartScenario.
    /// </summary>
    private GameObject utageSystem;
    private Utage.AdvEngine engine;
    private UIPageScenario ui;
    private GameObject worldRoot;
    private GameObject field;
    /// <summary>
    /// BGM playing when the scene jumped to its label. EndScenario plays it again only if one was
    /// recorded.
    /// </summary>
    private ulong beforeScenarioBgmId = NO_ID;
    /// <summary>
    /// Sprite copy of the background that was shown before InitUi replaced it in 2D mode.
    /// EndScenario puts it back.
    /// </summary>
    private Sprite currentBg;

    /// <summary>
    /// Foreground instances by character id. ScenarioSpine is a struct, so code that changes an
    /// entry must write it back into the map.
    /// </summary>
    private Dictionary<ulong, ScenarioSpine> foregroundSpineMap = new Dictionary<ulong, ScenarioSpine>();
    /// <summary>
    /// 3D-field instances by character id, parented under worldRoot.
    /// </summary>
    private Dictionary<ulong, ScenarioSpine> threeDFieldSpineMap = new Dictionary<ulong, ScenarioSpine>();
    /// <summary>
    /// Filled when a voice load finishes in CharaCreate; UnloadVoice releases each listed id.
    /// </summary>
    private List<ulong> loadedVoiceCharacterIds = new List<ulong>();

    public bool IsEngineStarted
    {
        get
        {
            // Unity's bool conversion is false when engine was never assigned or has been
            // destroyed, so this is false before Init.
            return engine && engine.IsStarted;
        }
    }

    /// <summary>
    /// True from StartScenario until the last line of EndScenario. Async load callbacks check it so
    /// results that arrive after a scene ended are dropped.
    /// </summary>
    public bool IsPlaying { get; private set; }



    /// <summary>
    /// Builds the Utage system once from Resources, hands Main to its custom command manager, and
    /// starts booting the engine unless it has already started. Calling it again after the engine
    /// started does nothing.
    /// </summary>
    public void Init()
    {
        var bootFileUrl = Path.Combine(Main.Model.StaticDataUrl, BOOT_FILE_PATH);

        if (!utageSystem)
        {
            utageSystem = Instantiate(Resources.Load(UTAGE_SYSTEM_RES_PATH)) as GameObject;
            var customCommandMgr = utageSystem.GetComponentInChildren<UtageCustomCommandManager>();
            customCommandMgr.Main = Main;

            engine = utageSystem.GetComponentInChildren<Utage.AdvEngine>();
        }

        if (engine.IsStarted) return;

        // The boot path is built before the check, but the coroutine only runs when the engine
        // still needs to boot.
        StartCoroutine(BootScenarioEngine(bootFileUrl));
    }

    /// <summary>
    /// Starts the scene whose label comes from scenarioId. onScenarioEnd is called once when it
    /// finishes or fails. State from any earlier scene (mode, column counts, enemy count, recorded
    /// BGM and background) is reset here before anything loads.
    /// </summary>
    public void StartScenario(ulong scenarioId, System.Action<bool, string> onScenarioEnd)
    {
        IsPlaying = true;
        this.onScenarioEnd = onScenarioEnd;
        this.scenarioMode = ScenarioMode.None;

        // Hides the home header and footer for the length of the scene.
        Main.Pages.HomeCtrl.SetupHeaderFooter(false, false, false, false, null);

        left3DCharaCount = 0;
        center3DCharaCount = 0;
        right3DCharaCount = 0;
        enemyCount = 0;

        beforeScenarioBgmId = NO_ID;
        currentBg = null;

        var resItems = new ResMng.Item[] {
            new ResMng.Item(UI_RES_KEY, UI_RES_PATH),
        };

        // The engine can only take the UI after the UI resource has loaded, so engine setup and
        // the coroutine start inside this callback.
        Main.Res.Load(resItems, () =>
        {
            ui = Main.Res.CreateUI(UI_RES_KEY, true).GetComponent<UIPageScenario>();
            // The engine must be given the UI before ui.Setup, which receives the engine in
            // return.
            engine.InitOnCreate(engine.LayerManager, engine.TransitionManager, ui);
            ui.Setup(engine);

            var jumpLabel = NameHelper.GetUtageJumpToLabel(scenarioId);
            StartCoroutine(_StartScenario(jumpLabel));
        });
    }

    /// <summary>
    /// Prepares the stage for the given mode and calls callback once the stage is ready. 3D modes
    /// load a field and a camera rig; 2D stand mode with a background id swaps the background;
    /// other cases call back at once.
    /// </summary>
    public void InitUi(ScenarioMode scenarioMode, ulong fieldId, ulong bgId, System.Action callback)
    {
        this.scenarioMode = scenarioMode;

        // Battle mode keeps whatever camera action is already set.
        if (scenarioMode != ScenarioMode.Battle)
        {
            Main.Cam.SetAction<HomeCameraAction>();
        }

        if (scenarioMode == ScenarioMode.ThreeDbgSDSpine || scenarioMode == ScenarioMode.ThreeDbgStandSpine)
        {
            var fieldKey = BattleCommon.FieldAssetBundleName(fieldId);

            Main.Res.Bundle.Load(fieldKey, (fieldBundle) =>
            {
                GameObject prefab = null;
                // The field is only created when both the bundle and its "field" prefab load. Even
                // if they do not, the camera rig still loads and callback still runs.
                if (fieldBundle != null && (prefab = fieldBundle.Load("field") as GameObject) != null)
                {
                    field = Instantiate(prefab) as GameObject;
                    field.SetActive(true);

                    // The bundle is released as soon as the prefab has been instantiated.
                    Main.Res.Bundle.Unload(fieldKey);
                }

                var resItems = new ResMng.Item[] {
                new ResMng.Item(THREED_FIELD_CAMERA_RES_KEY, THREED_FIELD_CAMERA_RES_PATH)
                };

                Main.Res.Load(resItems, () =>
                {
                    // worldRoot is the parent of the field camera, of every 3D-field chara and of
                    // every enemy. EndScenario destroys it in 3D modes.
                    worldRoot = new GameObject("WorldRoot");
                    var fieldCamera = U.Instantiate(Main.Res.Get(THREED_FIELD_CAMERA_RES_KEY), worldRoot.transform)
                        .GetComponent<BattleCameraWork>();
                    fieldCamera.FieldObj = field;
                    // The camera starts its StartToNormal work with an empty completion handler;
                    // callback does not wait for that work to finish.
                    fieldCamera.Change(BattleCameraWork.WorkType.StartToNormal, () => { });

                    callback();
                });
            });
        }
        else if (scenarioMode == ScenarioMode.TwoDbgStandSpine && bgId != NO_ID)
        {
            Main.Image.LoadChapterBgImageWithBgId(bgId, (bg) =>
            {
                // The copy is only made if a background exists. It is a new sprite over the whole
                // texture with a centred pivot, so EndScenario can restore it after SetBGTexture
                // replaces the background.
                if (Main.CurrentBg)
                {
                    currentBg = Sprite.Create(Main.CurrentBg.texture,
                       new Rect(0f, 0f, Main.CurrentBg.texture.width, Main.CurrentBg.texture.height),
                       Vector2.one * 0.5f);
                }

                Main.SetBGTexture(bg);
                callback();
            });
        }
        else
        {
            callback();
        }
    }

    /// <summary>
    /// Creates, or reuses from the maps, the foreground instance and, in 3D modes, the 3D-field
    /// instance for a character, then calls callback. The foreground instance is placed but left
    /// hidden until the first CharaAction for that id.
    /// </summary>
    public void CharaCreate(ulong characterId, ScenarioPosition positionForeground, ScenarioPosition position3D,
        bool is3DFieldCharaEquippingWeapon, bool visibleFromFirst, bool lookRight, System.Action callback)
    {
        // The voice load is not waited for; the id is recorded only when loading finishes, so
        // UnloadVoice only releases voices that actually loaded.
        AudioPlayer.GetInstance().LoadVoice(characterId, () =>
        {
            loadedVoiceCharacterIds.Add(characterId);
        });

        GetForegroundSpineChara(characterId, positionForeground, lookRight, (foregroundChara) =>
        {
            // lookRight is passed only here; later calls to SetForegroundSpine pass null and keep
            // the facing set now.
            SetForegroundSpine(characterId, foregroundChara, false, lookRight);

            foregroundChara.SpineUnit.gameObject.SetActive(false);

            switch(scenarioMode)
            {
                // 2D stand mode, Battle and any other mode build no 3D-field instance.
                case ScenarioMode.TwoDbgStandSpine:
                default:
                    callback();
                    break;
                case ScenarioMode.ThreeDbgSDSpine:
                case ScenarioMode.ThreeDbgStandSpine:
                    GetThreeDFieldSpineChara(characterId, position3D, is3DFieldCharaEquippingWeapon, lookRight, (threeDChara) =>
                    {
                        SetThreeDFieldSpine(threeDChara, lookRight);

                        // When visibleFromFirst is false the object is inactive, so
                        // CharaSpringAppear returns at once; the slide-in then happens on the
                        // first ThreeDFieldSpineAction for this id.
                        threeDChara.SpineUnit.gameObject.SetActive(visibleFromFirst);
                        CharaSpringAppear(threeDChara.SpineUnit.gameObject, position3D, true, true);

                        callback();
                    });
                    break;
            }
        });
    }

    /// <summary>
    /// Plays the voice if one is given, then applies the motion to each instance the character has.
    /// An empty ScenarioPosition.None keeps the current position.
    /// </summary>
    public void CharaAction(ulong characterId, ScenarioBasicMotion basicMotion,
        ScenarioEquippedCharaMotion equippedCharaMotion, int voiceId, bool flip, ScenarioPosition positionForeground, ScenarioPosition position3D)
    {
        if (voiceId != NO_VOICE_ID)
        {
            var voiceIdUlong = (ulong)voiceId;
            AudioPlayer.GetInstance().PlayVoice(characterId, voiceIdUlong);
        }

        // Each helper returns early when its map has no entry, for example the 3D helper in 2D
        // modes or before CharaCreate finished.
        ForegroundSpineAction(characterId, basicMotion, equippedCharaMotion, flip, positionForeground);
        ThreeDFieldSpineAction(characterId, basicMotion, equippedCharaMotion, flip, position3D);
    }

    /// <summary>
    /// The foreground instance always slides out. The 3D instance slides out only when asked. Both
    /// stay in their maps, hidden, and can reappear on a later CharaAction.
    /// </summary>
    public void CharaLeaveField(ulong characterId, bool leaveWith3DFieldChara)
    {
        DisappearForegroundSpine(characterId);
        if (leaveWith3DFieldChara)
        {
            DisappearThreeDFieldSpine(characterId);
        }
    }

    /// <summary>
    /// Places an enemy from its bundle under worldRoot, so it needs a 3D mode whose InitUi has
    /// finished. Example: with two enemies already placed, enemyCount is 2 and the new one goes to
    /// (2, 0, 27).
    /// </summary>
    public void EnemyCreate(ulong enemyId, System.Action callback)
    {
        var key = NameHelper.GetEnemyAssetBundleKey(enemyId);
        Main.Res.Bundle.Load(key, (assetBundle) =>
        {
            var enemyObject = U.Instantiate(assetBundle.Load("enemy"), worldRoot.transform);
            enemyObject.transform.localPosition =
                new Vector3(ENEMY_BASE_POSITION.x + ENEMY_INTERVAL * enemyCount, ENEMY_BASE_POSITION.y, ENEMY_BASE_POSITION.z);

            // The bundle is released once the enemy has been instantiated; enemyCount is only
            // raised after a successful load.
            Main.Res.Bundle.Unload(key);

            enemyCount++;

            callback();
        });
    }

    public void EnemyAction(ulong enemyId, ScenarioEnemyMotion enemyMotion)
    {
    }

    /// <summary>
    /// Grays every foreground chara without moving it, unlike DimForegroundSpine, which also pushes
    /// a chara back in z.
    /// </summary>
    public void ShowNarrative()
    {
        DimAllForegroundSpine();
    }

    /// <summary>
    /// A non-empty inputted name wins. Otherwise the master data name is used, and an unknown id
    /// gives an empty string.
    /// </summary>
    public string GetCharacterName(ulong characterId, string inputtedCharaName = null)
    {
        if (!string.IsNullOrEmpty(inputtedCharaName))
        {
            return inputtedCharaName;
        }

        var character = Main.Model.Mst.GetCharacter(characterId);
        if (character == null)
        {
            return string.Empty;
        }

        return character.Name();
    }

    /// <summary>
    /// Returns the cached foreground instance for the id, or creates one. Creation is async and
    /// adds the instance to foregroundSpineMap before callback runs.
    /// </summary>
    private void GetForegroundSpineChara(ulong characterId, ScenarioPosition position, bool lookRight, System.Action<ScenarioSpine> callback)
    {
        if (foregroundSpineMap.ContainsKey(characterId))
        {
            callback(foregroundSpineMap[characterId]);
            return;
        }

        // Modes that use stand bodies get stand art. Every other mode, None included, gets SD art:
        // the navi version for navi ids and the unit-builder version for others.
        switch (scenarioMode)
        {
            case ScenarioMode.TwoDbgStandSpine:
            case ScenarioMode.ThreeDbgStandSpine:
            case ScenarioMode.Battle:
                CreateStandSpine(characterId, position, lookRight, callback);
                break;
            default:
                if (IsNaviChara(characterId))
                {
                    CreateNaviSDSpine(characterId, position, lookRight, false, callback);
                }
                else
                {
                    CreateSDSpine(characterId, position, false, lookRight, false, callback);
                }
                break;
        }
    }

    /// <summary>
    /// Same as the foreground lookup, but for the 3D field, which always uses SD art, and the only
    /// place the weapon flag matters.
    /// </summary>
    private void GetThreeDFieldSpineChara(ulong characterId, ScenarioPosition position, bool is3DFieldCharaEquippingWeapon, bool lookRight, System.Action<ScenarioSpine> callback)
    {
        if (threeDFieldSpineMap.ContainsKey(characterId))
        {
            callback(threeDFieldSpineMap[characterId]);
            return;
        }

        if (IsNaviChara(characterId))
        {
            CreateNaviSDSpine(characterId, position, lookRight, true, callback);
        }
        else
        {
            CreateSDSpine(characterId, position, is3DFieldCharaEquippingWeapon, lookRight, true, callback);
        }
    }

    /// <summary>
    /// Loads a stand body from its bundle, starts the normal story animation once, and stores the
    /// result in foregroundSpineMap only; stand bodies never have a 3D-field instance.
    /// </summary>
    private void CreateStandSpine(ulong characterId, ScenarioPosition position, bool lookRight, System.Action<ScenarioSpine> callback)
    {
        var bundleKey = NameHelper.GetScenarioStandSpineBundleKey(characterId);
        Main.Res.Bundle.Load(bundleKey, (assetBundle) =>
        {
            // If the scene ended while the bundle was loading, the bundle is released and callback
            // is never invoked, so the CharaCreate that asked for it never completes.
            if (!IsPlaying)
            {
                Main.Res.Bundle.Unload(bundleKey);
                return;
            }

            var standObj = U.Instantiate(assetBundle.Load("character"), null);

            Main.Res.Bundle.Unload(bundleKey);

            var spineUnit = standObj.AddComponent<SpineUnit>();
            spineUnit.name = string.Format("ScenarioUnit ({0})", characterId);
            // Foreground instances go on the Scenario layer; the 3D-field builders below leave the
            // layer unchanged.
            spineUnit.gameObject.layer = LayerType.Scenario.GetIndex();

            spineUnit.SetOneTimeAnimation(StoryAnimationNames.normal.GetAnimationName(), false, null);

            var chara = new ScenarioSpine()
            {
                Position = position,
                SpineUnit = spineUnit,
                ScenarioSpineType = ScenarioSpineType.Stand,
            };

            foregroundSpineMap.Add(characterId, chara);
            callback(chara);
        });
    }

    /// <summary>
    /// Loads a navi SD body from its "navi_" bundle, loops its breath animation and stores it in
    /// the map chosen by is3DField. lookRight is not applied here; SetForegroundSpine or
    /// SetThreeDFieldSpine applies it later.
    /// </summary>
    private void CreateNaviSDSpine(ulong characterId, ScenarioPosition position, bool lookRight, bool is3DField, System.Action<ScenarioSpine> callback)
    {
        var bundleKey = string.Format("navi_{0}", characterId);
        Main.Res.Bundle.Load(bundleKey, (assetBundle) =>
        {
            if (!IsPlaying)
            {
                Main.Res.Bundle.Unload(bundleKey);
                return;
            }

            var naviObj = U.Instantiate(assetBundle.Load("navi"), null);

            Main.Res.Bundle.Unload(bundleKey);

            var spineUnit = naviObj.AddComponent<SpineUnit>();
            spineUnit.name = string.Format("ScenarioUnit ({0})", characterId);

            spineUnit.SetAnimation(NaviSDAnimationNames.breath.GetAnimationName(), true, null);

            var chara = new ScenarioSpine()
            {
                Position = position,
                SpineUnit = spineUnit,
                ScenarioSpineType = ScenarioSpineType.NaviSD
            };

            if (is3DField)
            {
                threeDFieldSpineMap.Add(characterId, chara);
            }
            else
            {
                spineUnit.gameObject.layer = LayerType.Scenario.GetIndex();
                foregroundSpineMap.Add(characterId, chara);
            }

            callback(chara);
        });
    }

    /// <summary>
    /// Builds an SD unit from the character's armour and weapon through the unit builder. The
    /// motion pack, and so the breath animation and the spine type, depend on whether this is an
    /// armed 3D-field instance.
    /// </summary>
    private void CreateSDSpine(ulong characterId, ScenarioPosition position, bool is3DFieldCharaEquippingWeapon, bool lookRight, bool is3DField, System.Action<ScenarioSpine> callback)
    {
        var character = Main.Model.Mst.GetCharacter(characterId);
        var weapon = Main.Model.Mst.GetEquipment(character.WeaponId());
        // Only a 3D-field instance with the weapon flag gets the Battle pack. A foreground
        // instance, or an unarmed 3D one, gets Basic even when the flag is set.
        var motionPackType = is3DFieldCharaEquippingWeapon && is3DField ? UnitCtrl.MotionPackType.Battle : UnitCtrl.MotionPackType.Basic;
        var motionPackName = UnitCtrl.CreateMotionType(motionPackType, weapon.GetAnimationType());

        var animationName = string.Empty;
        switch (motionPackType)
        {
            case UnitCtrl.MotionPackType.Basic:
            case UnitCtrl.MotionPackType.Preview:
            default:
                animationName = MotionBasicAnimationNames.breath.GetAnimationName();
                break;
            case UnitCtrl.MotionPackType.Battle:
                animationName = MotionWeaponAnimationNames.breath.GetAnimationName();
                break;
        }

        Main.Unit.CreateSpineUnit(motionPackName, character.BustSize(), UnitCtrl.CreateAssetName(characterId, character.ArmorId(),
            character.WeaponId()), (spineUnit) =>
        {
            // If the scene ended during the build, the new unit is destroyed and callback is never
            // called.
            if (!IsPlaying)
            {
                Destroy(spineUnit.gameObject);
                return;
            }

            spineUnit.name = string.Format("ScenarioUnit ({0})", characterId);
            spineUnit.SetAnimation(animationName, true, null);

            var chara = new ScenarioSpine()
            {
                Position = position,
                SpineUnit = spineUnit,
                ScenarioSpineType = is3DFieldCharaEquippingWeapon && is3DField ? ScenarioSpineType.WeaponEquippingSD : ScenarioSpineType.BasicSD
            };

            if (is3DField)
            {
                threeDFieldSpineMap.Add(characterId, chara);
            }
            else
            {
                spineUnit.gameObject.layer = LayerType.Scenario.GetIndex();
                foregroundSpineMap.Add(characterId, chara);
            }

            callback(chara);
        });
    }

    /// <summary>
    /// Positions and tints a foreground instance. isDim picks z 0 or the dim depth. lookRight and
    /// flip are optional, and stand bodies ignore both. The tint is always reset to white first.
    /// </summary>
    private void SetForegroundSpine(ulong characterId, ScenarioSpine scenarioSpine, bool isDim, bool? lookRight = null, bool? flip = null)
    {
        if (lookRight != null && scenarioSpine.ScenarioSpineType != ScenarioSpineType.Stand)
        {
            scenarioSpine.SpineUnit.LookToRight(lookRight.Value);
        }

        if (flip != null && flip.Value
            && scenarioSpine.ScenarioSpineType != ScenarioSpineType.Stand)
        {
            scenarioSpine.SpineUnit.FlipX();
        }
        
        // Resetting to white undims the chara; DimForegroundSpine reapplies gray after calling
        // this.
        scenarioSpine.SpineUnit.SetColor(Color.white);
        scenarioSpine.SpineUnit.transform.position = GetForegroundSpineBasePosition(scenarioSpine.Position, isDim);

        // Each mode subtracts a different bone's world offset so that bone, instead of the object
        // origin, lands on the base point: feet in 2D stand mode, root for SD, waist for 3D stand.
        // Battle and None get no offset.
        switch (scenarioMode)
        {
            case ScenarioMode.TwoDbgStandSpine:
                var footBone = scenarioSpine.SpineUnit.FindBone("foot");
                scenarioSpine.SpineUnit.transform.position -= new Vector3(footBone.WorldX, footBone.WorldY);
                break;
            case ScenarioMode.ThreeDbgSDSpine:
                var root = scenarioSpine.SpineUnit.FindBone("root");
                scenarioSpine.SpineUnit.transform.position -= new Vector3(root.WorldX, root.WorldY);

                if (IsNaviChara(characterId))
                {
                    scenarioSpine.SpineUnit.transform.localPosition += Vector3.up * NAVI_SD_Y_GAP;
                }
                break;
            case ScenarioMode.ThreeDbgStandSpine:
                var waist = scenarioSpine.SpineUnit.FindBone("waist");
                scenarioSpine.SpineUnit.transform.position -= new Vector3(waist.WorldX, waist.WorldY);
                break;
        }
    }

    /// <summary>
    /// Gives x from the position constant, z from isDim, and y from the world y of the bottom-left
    /// viewport corner of the foreground camera, so charas are based on the bottom edge of that
    /// view. None and unknown positions fall back to Left.
    /// </summary>
    private Vector3 GetForegroundSpineBasePosition(ScenarioPosition scenarioPosition, bool isDim)
    {
        var leftBottomCorner = ui.ForegroundCharaCamera.ViewportToWorldPoint(Vector3.zero);
        var z = isDim ? FOREGROUND_CHARA_DIM_Z : 0;
        switch (scenarioPosition)
        {
            case ScenarioPosition.Left:
            default:
                return new Vector3(FOREGROUND_CHARA_LEFT_X, leftBottomCorner.y, z);
            case ScenarioPosition.Center:
                return new Vector3(FOREGROUND_CHARA_CENTER_X, leftBottomCorner.y, z);
            case ScenarioPosition.Right:
                return new Vector3(FOREGROUND_CHARA_RIGHT_X, leftBottomCorner.y, z);
        }
    }

    /// <summary>
    /// Moves a 3D-field instance under worldRoot at unit scale and puts it in the next free slot of
    /// its column. Calling it consumes a slot.
    /// </summary>
    private void SetThreeDFieldSpine(ScenarioSpine scenarioSpine, bool lookRight)
    {
        scenarioSpine.SpineUnit.transform.parent = worldRoot.transform;
        scenarioSpine.SpineUnit.transform.localScale = Vector3.one;

        if (scenarioSpine.ScenarioSpineType != ScenarioSpineType.Stand)
        {
            scenarioSpine.SpineUnit.LookToRight(lookRight);
        }

        scenarioSpine.SpineUnit.transform.localPosition = GetThreeDFieldSpineNewPosition(scenarioSpine.Position);
    }

    /// <summary>
    /// Returns the next slot of a column and advances that column's counter. Example: the second
    /// Left chara gets count 1 and dir -1, so x = -1.1 - 1.2 = -2.3 and z = 18 - 1 = 17. The second
    /// Right chara goes to (3.7, 0, 16). Position None returns the origin without touching any
    /// counter.
    /// </summary>
    private Vector3 GetThreeDFieldSpineNewPosition(ScenarioPosition position)
    {
        var basePosition = Vector3.zero;
        var count = 0;
        var dir = 1;

        switch (position)
        {
            case ScenarioPosition.Left:
                basePosition = LEFT_3DCHARA_BASE_POSITION;
                count = left3DCharaCount++;
                dir = -1;
                break;
            case ScenarioPosition.Center:
                basePosition = CENTER_3DCHARA_BASE_POSITION;
                count = center3DCharaCount++;
                break;
            case ScenarioPosition.Right:
                basePosition = RIGHT_3DCHARA_BASE_POSITION;
                count = right3DCharaCount++;
                break;
        }

        return new Vector3(basePosition.x + THREED_CHARA_X_INTERVAL * count * dir, basePosition.y,
            basePosition.z + THREED_CHARA_Z_INTERVAL * count);
    }

    /// <summary>
    /// Releases one slot in the chara's old column, takes the next slot in the new column, and
    /// springs the chara there. Example: moving from Right into an empty Center column sends it to
    /// (0.1, 0, 19) and leaves center3DCharaCount at 1.
    /// </summary>
    private void MoveThreeDFieldSpine(ScenarioSpine chara, ScenarioPosition newPosition)
    {
        switch (chara.Position)
        {
            case ScenarioPosition.Left:
                left3DCharaCount--;
                break;
            case ScenarioPosition.Center:
                center3DCharaCount--;
                break;
            case ScenarioPosition.Right:
                right3DCharaCount--;
                break;
        }

        var position = GetThreeDFieldSpineNewPosition(newPosition);
        SpringPosition.Begin(chara.SpineUnit.gameObject, position, CHARA_SPRING_STRENGTH);
    }

    private bool IsNaviChara(ulong characterId)
    {
        return NAVI_CHARA_IDS.Contains(characterId);
    }

    /// <summary>
    /// Brings a foreground chara forward. It may move the chara, applies flip, plays the motion,
    /// clears or dims the other charas, and slides the chara in unless it was already the visible
    /// one at its slot.
    /// </summary>
    private void ForegroundSpineAction(ulong characterId, ScenarioBasicMotion basicMotion, ScenarioEquippedCharaMotion equippedCharaMotion, bool flip,
        ScenarioPosition positionForeground)
    {
        if (!foregroundSpineMap.ContainsKey(characterId))
        {
            return;
        }

        var chara = foregroundSpineMap[characterId];
        // The lookup uses the chara's position before any move, so a chara already showing there
        // gets no slide-in.
        var currentActiveCharacterId = GetCurrentActiveForegroundSpine(chara.Position);
        if (positionForeground != ScenarioPosition.None) 
        {
            chara.Position = positionForeground;
            // chara is a copy of the struct, so the new position must be stored back into the map.
            foregroundSpineMap[characterId] = chara;
        }

        SetForegroundSpine(characterId, chara, false, null, flip);

        // Stand bodies play the motion once through SetOneTimeAnimation; the other types use
        // SetAnimation. Both reset the pose first.
        if (chara.ScenarioSpineType == ScenarioSpineType.Stand)
        {
            chara.SetOneTimeAnimation(GetSpineAnimationName(chara, basicMotion, equippedCharaMotion));
        }
        else
        {
            chara.SetAnimation(GetSpineAnimationName(chara, basicMotion, equippedCharaMotion));
        }

        // Runs after this chara is positioned, so others at the same slot slide out and the rest
        // are dimmed.
        ReduceOtherCharas(characterId, chara.Position, foregroundSpineMap);

        chara.SpineUnit.gameObject.SetActive(true);

        if (currentActiveCharacterId != characterId)
        {
            CharaSpringAppear(chara.SpineUnit.gameObject, chara.Position, true, false);
        }
    }

    /// <summary>
    /// For every other chara in the map: one at the same position slides out, and one elsewhere is
    /// dimmed (grayed and pushed back to the dim depth). Hidden charas are skipped by the slide but
    /// are still dimmed.
    /// </summary>
    private void ReduceOtherCharas(ulong appearCharacterId, ScenarioPosition position, Dictionary<ulong, ScenarioSpine> charaMap)
    {
        foreach (var kvp in charaMap)
        {
            if (kvp.Key == appearCharacterId) continue;

            if (kvp.Value.Position == position)
            {
                DisappearForegroundSpine(kvp.Key);
            }

            if (kvp.Value.Position != position)
            {
                DimForegroundSpine(kvp.Key);
            }
        }
    }

    /// <summary>
    /// Slides a foreground chara out. CharaSpringAppear hides it when the slide ends; the map entry
    /// stays.
    /// </summary>
    private void DisappearForegroundSpine(ulong characterId)
    {
        if (foregroundSpineMap.ContainsKey(characterId))
        {
            var chara = foregroundSpineMap[characterId];
            CharaSpringAppear(chara.SpineUnit.gameObject, chara.Position, false, false);
        }
    }

    /// <summary>
    /// Like DisappearForegroundSpine, but for the 3D-field instance with the larger slide distance.
    /// </summary>
    private void DisappearThreeDFieldSpine(ulong characterId)
    {
        if (threeDFieldSpineMap.ContainsKey(characterId))
        {
            var chara = threeDFieldSpineMap[characterId];
            CharaSpringAppear(chara.SpineUnit.gameObject, chara.Position, false, true);
        }
    }

    /// <summary>
    /// SetForegroundSpine repositions the chara at the dim depth and resets it to white, so the
    /// gray tint must come after it.
    /// </summary>
    private void DimForegroundSpine(ulong characterId)
    {
        if (foregroundSpineMap.ContainsKey(characterId))
        {
            var chara = foregroundSpineMap[characterId];
            SetForegroundSpine(characterId, chara, true);
            chara.SpineUnit.SetColor(Color.gray);
        }
    }

    private void DimAllForegroundSpine()
    {
        foreach (var kvp in foregroundSpineMap)
        {
            kvp.Value.SpineUnit.SetColor(Color.gray);
        }
    }

    /// <summary>
    /// Slides an active object in or out on x with SpringPosition. Appearing starts at the offset
    /// spot and springs back to the current spot; leaving springs to the offset spot. Inactive
    /// objects are left untouched.
    /// </summary>
    private void CharaSpringAppear(GameObject targetObj, ScenarioPosition position, bool isAppear, bool is3D, System.Action onTweenFinish = null)
    {
        if (!targetObj.activeSelf) return;

        // Picks the slide direction. Example: a foreground chara at local x 1.7 appearing on the
        // Right gets dir -1, so it starts at -3.3 and springs to 1.7. A 3D chara leaving the Left
        // column moves by +30.
        var isMinus = ((position == ScenarioPosition.Right) && isAppear && !is3D)
                || ((position == ScenarioPosition.Left) && isAppear && is3D)
                || ((position != ScenarioPosition.Right) && !isAppear && !is3D)
                || ((position != ScenarioPosition.Left) && !isAppear && is3D);

        var dir = isMinus ? -1 : 1;
        var distance = is3D ? CHARA_SPRING_3D_DISTANCE : CHARA_SPRING_FOREGROUND_DISTANCE;

        var currentPos = targetObj.transform.localPosition;
        var movedPos = new Vector3(currentPos.x + distance * dir, currentPos.y, currentPos.z);
        var tweenStartPos = isAppear ? movedPos : currentPos;
        var tweenEndPos = isAppear ? currentPos : movedPos;

        targetObj.transform.localPosition = tweenStartPos;
        var spring = SpringPosition.Begin(targetObj, tweenEndPos, CHARA_SPRING_STRENGTH);
        // When a slide-out finishes, the object is hidden and put back at its start spot, so a
        // later slide-in starts from the right base position. onTweenFinish runs in both
        // directions.
        spring.onFinished = () =>
        {
            if (!isAppear)
            {
                targetObj.SetActive(false);
                targetObj.transform.localPosition = tweenStartPos;
            }
            if (onTweenFinish != null)
            {
                onTweenFinish();
            }
        };
    }

    /// <summary>
    /// Applies a motion to the 3D-field instance. It may move the instance to another column,
    /// applies flip, and plays the motion once, after a slide-in if the instance was hidden.
    /// </summary>
    private void ThreeDFieldSpineAction(ulong characterId, ScenarioBasicMotion basicMotion,
        ScenarioEquippedCharaMotion equippedCharaMotion, bool flip, ScenarioPosition position3D)
    {
        if (!threeDFieldSpineMap.ContainsKey(characterId))
        {
            return;
        }

        var chara = threeDFieldSpineMap[characterId];

        if (position3D != ScenarioPosition.None && chara.Position != position3D)
        {
            MoveThreeDFieldSpine(chara, position3D);
            chara.Position = position3D;
            // Written back because chara is a struct copy; MoveThreeDFieldSpine needed the old
            // position, so the update comes after it.
            threeDFieldSpineMap[characterId] = chara;
        }

        if (flip && chara.ScenarioSpineType != ScenarioSpineType.Stand)
        {
            chara.SpineUnit.FlipX();
        }

        // This closure calls SpineUnit.SetAnimation directly with looping off; unlike
        // ScenarioSpine.SetAnimation, it does not reset the pose.
        System.Action standSpineAnimal = () =>
        {
            chara.SpineUnit.SetAnimation(GetSpineAnimationName(chara, basicMotion, equippedCharaMotion), false, null);
        };

        // The object must be active before CharaSpringAppear, which skips inactive objects. The
        // motion then starts only after the slide-in ends.
        if (!chara.SpineUnit.gameObject.activeSelf)
        {
            chara.SpineUnit.gameObject.SetActive(true);
            CharaSpringAppear(chara.SpineUnit.gameObject, chara.Position, true, true, standSpineAnimal);
        }
        else
        {
            standSpineAnimal();
        }
    }

    /// <summary>
    /// Returns the id of the first active chara at the position, in the map's enumeration order, or
    /// NO_ID when none is visible there.
    /// </summary>
    private ulong GetCurrentActiveForegroundSpine(ScenarioPosition position)
    {
        foreach (var kvp in foregroundSpineMap)
        {
            if (kvp.Value.Position == position)
            {
                if (kvp.Value.SpineUnit.gameObject.activeSelf)
                {
                    return kvp.Key;
                }
            }
        }

        return NO_ID;
    }

    /// <summary>
    /// Picks the name table from the chara's spine type: basic SD, armed SD, stand and navi each
    /// have their own table. An unknown type gives null.
    /// </summary>
    private string GetSpineAnimationName(ScenarioSpine chara, ScenarioBasicMotion scenarioBasicMotion, ScenarioEquippedCharaMotion equippedCharaMotion)
    {
        switch (chara.ScenarioSpineType)
        {
            case ScenarioSpineType.BasicSD:
                return GetMotionBasicAnimationName(scenarioBasicMotion);
            case ScenarioSpineType.WeaponEquippingSD:
                return GetEquippedCharaAnimationName(equippedCharaMotion);
            case ScenarioSpineType.Stand:
                return GetStoryAnimationName(scenarioBasicMotion);
            case ScenarioSpineType.NaviSD:
                return GetNaviSDAnimationName(scenarioBasicMotion);
            default:
                return null;
        }
    }

    /// <summary>
    /// Motions without their own basic animation, and any unlisted value, fall back to breath.
    /// </summary>
    private string GetMotionBasicAnimationName(ScenarioBasicMotion scenarioBasicMotion)
    {
        switch (scenarioBasicMotion)
        {
            case ScenarioBasicMotion.Normal:
            case ScenarioBasicMotion.Decide:
            case ScenarioBasicMotion.Tired:
            case ScenarioBasicMotion.Victory:
            case ScenarioBasicMotion.Defeat:
            case ScenarioBasicMotion.Ridicule:
            case ScenarioBasicMotion.NaviWalk: // NaviCharaのみに使用できるもの
            default:
                return MotionBasicAnimationNames.breath.GetAnimationName();
            case ScenarioBasicMotion.Walk:
                return MotionBasicAnimationNames.walk.GetAnimationName();
            case ScenarioBasicMotion.Talk:
                return MotionBasicAnimationNames.talk.GetAnimationName();
            case ScenarioBasicMotion.Stretch:
                return MotionBasicAnimationNames.stretch.GetAnimationName();
            case ScenarioBasicMotion.Laugh:
                return MotionBasicAnimationNames.laugh.ToString();
            case ScenarioBasicMotion.Anger:
                return MotionBasicAnimationNames.anger.GetAnimationName();
            case ScenarioBasicMotion.Surprise:
                return MotionBasicAnimationNames.surprise.GetAnimationName();
            case ScenarioBasicMotion.Shy:
                return MotionBasicAnimationNames.shy.GetAnimationName();
            case ScenarioBasicMotion.Sweet:
                return MotionBasicAnimationNames.sweet.GetAnimationName();
            case ScenarioBasicMotion.Damage:
                return MotionBasicAnimationNames.damage.GetAnimationName();
            case ScenarioBasicMotion.Sad:
                return MotionBasicAnimationNames.sad.GetAnimationName();
        }
    }

    /// <summary>
    /// Any unlisted equipped motion falls back to the weapon breath animation.
    /// </summary>
    private string GetEquippedCharaAnimationName(ScenarioEquippedCharaMotion equippedCharaMotion)
    {
        switch (equippedCharaMotion)
        {
            case ScenarioEquippedCharaMotion.Breath:
            default:
                return MotionWeaponAnimationNames.breath.GetAnimationName();
            case ScenarioEquippedCharaMotion.AttackMiddle:
                return MotionWeaponAnimationNames.attack_middle.GetAnimationName();
            case ScenarioEquippedCharaMotion.AttackLarge:
                return MotionWeaponAnimationNames.attack_large.GetAnimationName();
            case ScenarioEquippedCharaMotion.CastOpening:
                return MotionWeaponAnimationNames.cast_opening.GetAnimationName();
            case ScenarioEquippedCharaMotion.Cast:
                return MotionWeaponAnimationNames.cast.GetAnimationName();
            case ScenarioEquippedCharaMotion.Support:
                return MotionWeaponAnimationNames.support.GetAnimationName();
            case ScenarioEquippedCharaMotion.DamageKnockOut:
                return MotionWeaponAnimationNames.damage_knockout.GetAnimationName();
            case ScenarioEquippedCharaMotion.DamageBack:
                return MotionWeaponAnimationNames.damage_back.GetAnimationName();
            case ScenarioEquippedCharaMotion.DamageDown:
                return MotionWeaponAnimationNames.damage_down.GetAnimationName();
            case ScenarioEquippedCharaMotion.Pleasure:
                return MotionWeaponAnimationNames.pleasure.GetAnimationName();
            case ScenarioEquippedCharaMotion.ReSurrection:
                return MotionWeaponAnimationNames.resurrection.GetAnimationName();
            case ScenarioEquippedCharaMotion.Dash:
                return MotionWeaponAnimationNames.dash.GetAnimationName();
            case ScenarioEquippedCharaMotion.BreathStep:
                return MotionWeaponAnimationNames.breath_step.GetAnimationName();
            case ScenarioEquippedCharaMotion.CastStep:
                return MotionWeaponAnimationNames.cast_step.GetAnimationName();
            case ScenarioEquippedCharaMotion.Walk:
                return MotionWeaponAnimationNames.walk.GetAnimationName();
        }
    }

    /// <summary>
    /// Stand bodies have no walk, talk or stretch animation, so those motions, and any unlisted
    /// value, play the normal pose.
    /// </summary>
    private string GetStoryAnimationName(ScenarioBasicMotion scenarioBasicMotion)
    {
        switch (scenarioBasicMotion)
        {
            case ScenarioBasicMotion.Normal:
            case ScenarioBasicMotion.Walk:
            case ScenarioBasicMotion.Decide:
            case ScenarioBasicMotion.Talk:
            case ScenarioBasicMotion.Stretch:
            case ScenarioBasicMotion.NaviWalk:
            default:
                return StoryAnimationNames.normal.GetAnimationName();
            case ScenarioBasicMotion.Laugh:
                return StoryAnimationNames.laugh.ToString();
            case ScenarioBasicMotion.Anger:
                return StoryAnimationNames.anger.GetAnimationName();
            case ScenarioBasicMotion.Surprise:
                return StoryAnimationNames.surprise.GetAnimationName();
            case ScenarioBasicMotion.Shy:
                return StoryAnimationNames.shy.GetAnimationName();
            case ScenarioBasicMotion.Sweet:
                return StoryAnimationNames.sweet.GetAnimationName();
            case ScenarioBasicMotion.Damage:
                return StoryAnimationNames.damage.GetAnimationName();
            case ScenarioBasicMotion.Sad:
                return StoryAnimationNames.sad.GetAnimationName();
            case ScenarioBasicMotion.Ridicule:
                return StoryAnimationNames.ridicule.GetAnimationName();
        }
    }

    /// <summary>
    /// Only this table maps NaviWalk to a real walk; Normal, Walk, Decide and unlisted values
    /// breathe.
    /// </summary>
    private string GetNaviSDAnimationName(ScenarioBasicMotion scenarioBasicMotion)
    {
        switch (scenarioBasicMotion)
        {
            case ScenarioBasicMotion.Normal:
            case ScenarioBasicMotion.Walk:
            case ScenarioBasicMotion.Decide:
            default:
                return NaviSDAnimationNames.breath.GetAnimationName();
            case ScenarioBasicMotion.Talk:
                return NaviSDAnimationNames.talk.GetAnimationName();
            case ScenarioBasicMotion.Stretch:
                return NaviSDAnimationNames.stretch.GetAnimationName();
            case ScenarioBasicMotion.Laugh:
                return NaviSDAnimationNames.laugh.ToString();
            case ScenarioBasicMotion.Anger:
                return NaviSDAnimationNames.anger.GetAnimationName();
            case ScenarioBasicMotion.Surprise:
                return NaviSDAnimationNames.surprise.GetAnimationName();
            case ScenarioBasicMotion.Shy:
                return NaviSDAnimationNames.shy.GetAnimationName();
            case ScenarioBasicMotion.Sweet:
                return NaviSDAnimationNames.sweet.GetAnimationName();
            case ScenarioBasicMotion.Damage:
                return NaviSDAnimationNames.damage.GetAnimationName();
            case ScenarioBasicMotion.Sad:
                return NaviSDAnimationNames.sad.GetAnimationName();
            case ScenarioBasicMotion.Ridicule:
                return NaviSDAnimationNames.ridicule.GetAnimationName();
            case ScenarioBasicMotion.NaviWalk:
                return NaviSDAnimationNames.walk.GetAnimationName();
        }
    }

    /// <summary>
    /// Defers BootFromCsv by one frame after Init starts this coroutine.
    /// </summary>
    private IEnumerator BootScenarioEngine(string bootFileUrl)
    {
        yield return null;
        engine.BootFromCsv(bootFileUrl);
    }

    /// <summary>
    /// Waits for engine boot and then for the label's data, runs the scene, and ends it with
    /// success, or with failure on timeout or when the label's data disappears. The UI stays hidden
    /// while loading.
    /// </summary>
    private IEnumerator _StartScenario(string jumpToLabel)
    {
        ui.gameObject.SetActive(false);

        // One counter for both waits. Example: if boot loading takes 2 s, the label must finish
        // loading within about 1 s more before the 3 s budget runs out.
        float loadingTime = 0;

        // The process dialog is deleted on each path out of the loading waits, before EndScenario
        // or before the UI opens.
        UIDialogProcess.Create(Main.Res);
        while (engine.IsWaitBootLoading)
        {
            yield return null;
            loadingTime += Time.deltaTime;
            if (loadingTime >= SCENARIO_LOAD_TIME_OUT)
            {
                UIDialogProcess.Delete();
                EndScenario(false, "Scenario Load Time Out.");
                yield break;
            }
        }

        while (!engine.DataManager.IsLoadEndScenarioLabel(jumpToLabel))
        {
            yield return null;
            loadingTime += Time.deltaTime;
            if (loadingTime >= SCENARIO_LOAD_TIME_OUT)
            {
                UIDialogProcess.Delete();
                EndScenario(false, "Scenario Load Time Out.");
                yield break;
            }
        }
        UIDialogProcess.Delete();

        ui.Open();

        // Only a non-zero current BGM is recorded, so EndScenario leaves the music alone if none
        // was playing.
        if (AudioPlayer.GetInstance().CurrentBGM != NO_ID)
        {
            beforeScenarioBgmId = AudioPlayer.GetInstance().CurrentBGM;
        }

        engine.JumpScenario(jumpToLabel);

        // Checked once per frame while the scene runs; if the label's scenario data can no longer
        // be found, the scene ends as a failure.
        while (!engine.IsEndScenario)
        {
            yield return null;
            var scenarioData = engine.DataManager.FindScenarioData(jumpToLabel);
            if (scenarioData == null)
            {
                EndScenario(false, string.Format("scenario {0} does not exist.", jumpToLabel));
                yield break;
            }
        }

        EndScenario(true);
    }

    /// <summary>
    /// Tears down one scene and reports isNormallyEnd and errorDetail to the stored callback. When
    /// it is called from _StartScenario, StopAllCoroutines stops that coroutine, and any pending
    /// boot coroutine, but the rest of this method still runs.
    /// </summary>
    private void EndScenario(bool isNormallyEnd, string errorDetail = null)
    {
        StopAllCoroutines();

        engine.EndScenario();
        engine.Clear();

        if (beforeScenarioBgmId != NO_ID)
        {
            AudioPlayer.GetInstance().PlayBGM(beforeScenarioBgmId);
        }
        // currentBg was only set by InitUi in 2D stand mode; in other modes the background is left
        // as it is.
        if (currentBg)
        {
            Main.SetBgSprite(currentBg);
        }

        ClearCharaMap();
        UnloadVoice();

        ui = null;
        Main.Res.DestroyUI(UI_RES_KEY, true);

        // Only 3D modes created the camera rig, worldRoot and field, so only they are released.
        if (scenarioMode == ScenarioMode.ThreeDbgSDSpine || scenarioMode == ScenarioMode.ThreeDbgStandSpine)
        {
            Main.Res.Unload(THREED_FIELD_CAMERA_RES_KEY);
            Object.Destroy(worldRoot);
            Object.Destroy(field);
        }

        // The callback runs while IsPlaying is still true. Load callbacks that finish after this
        // method returns see false and drop their results.
        if (onScenarioEnd != null)
        {
            onScenarioEnd(isNormallyEnd, errorDetail);
        }

        IsPlaying = false;
    }

    /// <summary>
    /// Destroys every character object in both maps and empties the maps, then asks Main to unload
    /// unused assets now that the Spine objects are gone.
    /// </summary>
    private void ClearCharaMap()
    {
        foreach (var kvp in threeDFieldSpineMap)
        {
            Destroy(kvp.Value.SpineUnit.gameObject);
        }
        threeDFieldSpineMap.Clear();

        foreach (var kvp in foregroundSpineMap)
        {
            Destroy(kvp.Value.SpineUnit.gameObject);
        }
        foregroundSpineMap.Clear();

        Main.UnloadUnusedAssets();
    }

    /// <summary>
    /// Unloads each voice recorded by CharaCreate, by index over loadedVoiceCharacterIds.
    /// </summary>
    private void UnloadVoice()
    {
        for (var i = 0; i < loadedVoiceCharacterIds.Count; i++)
        {
            AudioPlayer.GetInstance().UnloadVoice(loadedVoiceCharacterIds[i]);
        }
    }

    /// <summary>
    /// Returns true while a scene plays and false otherwise; what the caller does with that is
    /// decided outside this class.
    /// </summary>
    public bool OnBackKeyPressed()
    {
        if (IsPlaying) return true;

        return false;
    }

    /// <summary>
    /// One Spine instance with its slot position and art type. As a struct it is copied on read
    /// from a map, so position changes must be written back. Both helpers reset the pose before
    /// starting a non-looping animation.
    /// </summary>
    private struct ScenarioSpine
    {
        public ScenarioPosition Position;
        public SpineUnit SpineUnit;
        public ScenarioSpineType ScenarioSpineType;

        public void SetOneTimeAnimation(string animationName)
        {
            SpineUnit.ResetPose();
            SpineUnit.SetOneTimeAnimation(animationName, false, null);
        }

        public void SetAnimation(string animationName)
        {
            SpineUnit.ResetPose();
            SpineUnit.SetAnimation(animationName, false, null);
        }
    }
}
