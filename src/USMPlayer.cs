/*
 * Plays one or two CRI movie streams on quad planes drawn by an orthographic camera that this
 * component adds to its own GameObject, with optional character and skill name animations layered
 * between them. Awake builds the camera, four hidden planes and two overlay materials, and
 * FitScreen then sizes and stacks the planes for the current view. Each Play overload reduces its
 * arguments to file name arrays, sets the camera depth and starts the _Play coroutine. That
 * coroutine prepares a CriManaPlayer per side, shows the planes while they play, then destroys the
 * players and invokes the end callback. Concurrent calls share the same planes and camera.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// USM（動画）再生クラス.
/// </summary>
public class USMPlayer : MonoBehaviour
{
    /// <summary>
    /// 正面からみたキャラ画面の大きさ比率.
    /// </summary>
    private const float CHARACTER_SCREEN_SIZE_RATIO = 1.5f;

    /// <summary>
    /// USMを正面画面に設定可能な深度.
    /// </summary>
    public enum DepthType
    {
        /// <summary>
        /// Play writes each value straight into the camera depth, so Front (20) renders after
        /// cameras of lower depth, while BetweenNGUIAndMian (5) matches the depth Awake starts
        /// with.
        /// </summary>
        Front = 20,
        BetweenNGUIAndMian = 5
    }

    #region [static]USM表示比率
    /// <summary>
    /// USMの解像度.
    /// </summary>
    private static float USM_DISPLAY_ASPECT_RATIO = 9f / 16f;

    /// <summary>
    /// カスチン演出の解像度.
    /// </summary>
    private static float CHARACTER_DISPLAY_ASPECT_RATIO = 1f;

    /// <summary>
    /// スキル名演出の解像度.
    /// </summary>
    private static float SKILL_NAME_DISPLAY_ASPECT_RATIO = 2.694f;

    /// <summary>
    /// スキル名演出の座標.
    /// </summary>
    private static float SKILL_NAME_POS_RATIO = 85f / 250f;

    /// <summary>
    /// レイヤーマスク.
    /// </summary>
    private static int LAYER_MASK = LayerType.BattleUsm.GetIndex();
    #endregion

    /// <summary>
    /// キャラアニメ.
    /// </summary>
    [SerializeField]
    private AnimationClip characterAnime;

    /// <summary>
    /// スキル名アニメ.
    /// </summary>
    [SerializeField]
    private AnimationClip skillNameAnime;

    /// <summary>
    /// 加算再生を行うか.
    /// </summary>
    public bool IsAdditiveMode { get; set; }

    /// <summary>
    /// キャラ演出テクスチャ.
    /// </summary>
    public Texture2D CharacterTexture
    {
        // characterMat is created in Awake, so this setter needs Awake to have run first. A
        // non-null texture here is also what lets _Play start the character and skill name
        // animations.
        set { this.characterMat.mainTexture = value; }
    }

    /// <summary>
    /// スキル名演出テクスチャ.
    /// </summary>
    public Texture2D SkillNameTexture
    {
        // Only swaps the texture on skillNameMat. Whether the skill name plane is shown is decided
        // in _Play by the character texture and the skillNameAnime clip, not by this value.
        set { this.skillNameMat.mainTexture = value; }
    }

    /// <summary>
    /// 正面から見た排気ノズルなどが見える画面のGameObject.
    /// </summary>
    private GameObject frontScreen;

    /// <summary>
    /// 正面から見た船体側面と天井などが見える画面のGameObject.
    /// </summary>
    private GameObject backScreen;

    /// <summary>
    /// 正面から見たキャラ演出画面のGameObject.
    /// </summary>
    private GameObject characterScreen;

    /// <summary>
    /// 正面から見たキャラ演出画面のマテリアル.
    /// </summary>
    private Material characterMat;

    /// <summary>
    /// スキル名入り画面のGameObject.
    /// </summary>
    private GameObject skillNameScreen;

    /// <summary>
    /// スキル名入り画面のマテリアル.
    /// </summary>
    private Material skillNameMat;

    /// <summary>
    /// USM画面描画用のカメラ.
    /// </summary>
    private Camera usmCam;

    /// <summary>
    /// USMを再生.
    /// </summary>
    /// <param name="usmFileName">USMを再生開始する.</param>
    /// <param name="playEndCallback">USM再生が終了した時のコールバック.</param>
    /// <param name="depth">正面USMか、それ以外かを決めるパラメータ.</param>
    public void Play(string usmFileName, System.Action playEndCallback,
        DepthType depth = DepthType.BetweenNGUIAndMian)
    {
        // A null or empty name becomes a null array, so a call with nothing to play reaches _Play,
        // which then just invokes the callback.
        this.Play(string.IsNullOrEmpty(usmFileName) ? null : new string[] { usmFileName }, null,
            playEndCallback, depth);
    }

    /// <summary>
    /// 正面USMのUsmを再生.
    /// </summary>
    /// <param name="frontUsmFileName">正面USMを再生開始する.</param>
    /// <param name="backUsmFileName">背面USMを再生開始する.</param>
    /// <param name="playEndCallback">USM再生が終了した時のコールバック.</param>
    /// <param name="depth">正面USMか、それ以外かを決めるパラメータ.</param>
    public void Play(string frontUsmFileName, string backUsmFileName, System.Action playEndCallback,
        DepthType depth = DepthType.BetweenNGUIAndMian)
    {
        // Either side may be null or empty and is then skipped. If both are, _Play only invokes
        // the callback.
        this.Play(string.IsNullOrEmpty(frontUsmFileName) ? null : new string[] { frontUsmFileName },
            string.IsNullOrEmpty(backUsmFileName) ? null : new string[] { backUsmFileName }, playEndCallback, depth);
    }

    /// <summary>
    /// (連結.複数枚の画像表示.ffが複数枚.)FlameFile
    /// 正面USMのUsmを再生.
    /// </summary>
    /// <param name="frontUsmFileNames">正面USMを再生開始する.</param>
    /// <param name="backUsmFileNames">背面USMを再生開始する.</param>
    /// <param name="playEndCallback">USM再生が終了した時のコールバック.</param>
    /// <param name="depth">正面USMか、それ以外かを決めるパラメータ.</param>
    public void Play(string[] frontUsmFileNames, string[] backUsmFileNames, System.Action playEndCallback,
        DepthType depth = DepthType.BetweenNGUIAndMian)
    {
        // The depth is applied before the coroutine starts, so the camera already has the
        // requested depth when it is enabled for playback. StartCoroutine runs _Play up to its
        // first yield immediately, so with no files the callback fires inside this call.
        this.Depth = (int)depth;
        this.StartCoroutine(this._Play(frontUsmFileNames, backUsmFileNames, playEndCallback));
    }

    /// <summary>
    /// 深度.
    /// </summary>
    private float Depth
    {
        set
        {
            // Skips the write when no camera has been added yet or when it already has this depth.
            if (this.usmCam != null && this.usmCam.depth != value)
            {
                this.usmCam.depth = value;
            }
        }
    }

    /// <summary>
    /// Awake.
    /// </summary>
    private void Awake()
    {
        // Defaults to additive playback. The flag is read only when _Play creates its players, so
        // a change takes effect on the next Play.
        this.IsAdditiveMode = true;

        // The camera draws only the layer at index LAYER_MASK and clears nothing, so the planes
        // are composited over what cameras of lower depth drew. It stays disabled until _Play has
        // ready players. An orthographic size of 5 gives the 10-unit-high view that FitScreen
        // measures.
        this.usmCam = this.gameObject.AddComponent<Camera>();
        this.usmCam.clearFlags = CameraClearFlags.Nothing;
        this.usmCam.cullingMask = (1 << LAYER_MASK);
        this.usmCam.orthographic = true;
        this.usmCam.orthographicSize = 5;
        this.usmCam.nearClipPlane = 0.3f;
        this.usmCam.farClipPlane = 10;
        this.usmCam.depth = 5f; // NGUIのキャラカテゴリよりは手前に。
        this.usmCam.useOcclusionCulling = false;
        this.usmCam.enabled = false;

        // All four planes start inactive. The front and back planes receive the movie players'
        // materials in _Play, while the character and skill name planes get their own materials
        // here.
        this.frontScreen = this.CreateScreen("Front Screen");
        this.backScreen = this.CreateScreen("Back Screen");
        this.characterScreen = this.CreateScreen("Character Screen");
        // Both overlays use the same shader but separate material instances, so CharacterTexture
        // and SkillNameTexture can set their textures independently.
        this.characterMat = new Material(Shader.Find("Custom/Battle/BattleSSEffCharacter"));
        this.characterMat.mainTexture = null;    // 読み込みが終わってないため、最初は非表示にしておく。
        this.characterScreen.GetComponent<MeshRenderer>().material = this.characterMat;

        Animation characterAnimation = this.characterScreen.AddComponent<Animation>();
        // アニメ未設定の場合は、例外がでるためテクスチャのロードまで行わない。
        if (this.characterAnime)
        {
            // The clip is registered under the name characterAnime, which is the name _Play passes
            // to Animation.Play.
            characterAnimation.clip = this.characterAnime;
            characterAnimation.AddClip(this.characterAnime, "characterAnime");
        }

        this.skillNameScreen = this.CreateScreen("Skill Name Screen");
        this.skillNameMat = new Material(Shader.Find("Custom/Battle/BattleSSEffCharacter"));
        this.skillNameMat.mainTexture = null;    // 読み込みが終わってないため、最初は非表示にしておく。
        this.skillNameScreen.GetComponent<MeshRenderer>().material = this.skillNameMat;

        Animation skillNameAnimation = this.skillNameScreen.AddComponent<Animation>();
        if (this.skillNameAnime)
        {
            // Registered as skillNameAnime to match the name _Play plays. Without a clip the
            // Animation component stays empty, and _Play never plays it.
            skillNameAnimation.clip = this.skillNameAnime;
            skillNameAnimation.AddClip(this.skillNameAnime, "skillNameAnime");
        }

        // FitScreen needs the camera and all four planes, so it can only run after they exist.
        this.FitScreen();
    }

    /// <summary>
    /// 画を写す平面を作成して返す.
    /// </summary>
    /// <returns>画を写す平面を作成して返す.</returns>
    private GameObject CreateScreen(string name)
    {
        // The plane is parented at local origin under this GameObject, which also holds the
        // camera. The vertex positions FitScreen writes are therefore relative to the camera's
        // transform.
        GameObject screen = new GameObject(name);
        screen.transform.parent = this.transform;
        screen.transform.localPosition = Vector3.zero;
        // The layer must match the camera's culling mask, or the camera would not draw the plane.
        screen.layer = LAYER_MASK;
        screen.SetActive(false);

        // 位置はFitScreenで随時更新する.
        Mesh mesh = new Mesh();
        mesh.name = "Screen Mesh";

        mesh.vertices = new[]
        {
            new Vector3(),
            new Vector3(),
            new Vector3(),
            new Vector3()
        };
        // The triangles (0,1,2) and (3,1,0) split the quad along the diagonal between vertex 0 and
        // vertex 1. FitScreen places 0 top right, 1 bottom left, 2 top left and 3 bottom right,
        // and these UVs map each vertex to the matching texture corner.
        mesh.triangles = new[] { 0, 1, 2, 3, 1, 0 };
        mesh.uv = new[]
        {
            new Vector2(1, 1),
            new Vector2(0, 0),
            new Vector2(0, 1),
            new Vector2(1, 0)
        };

        mesh.RecalculateNormals();

        MeshFilter meshFilter = screen.AddComponent<MeshFilter>();
        meshFilter.sharedMesh = mesh;

        MeshRenderer meshRenderer = screen.AddComponent<MeshRenderer>();
        meshRenderer.castShadows = false;
        meshRenderer.receiveShadows = false;
        meshRenderer.useLightProbes = false;

        return screen;
    }

    /// <summary>
    /// 現在の解像度に合わせた大きさの演出画面を作る.
    /// </summary>
    [ContextMenu("Fit Screen")]
    private void FitScreen()
    {
        // Guards the context menu entry, which can run before Awake has added the camera.
        if (!this.usmCam)
        {
            return;
        }

        // カメラの解像度から、Ratio比率になる、画角サイズから1は大きいカメラから距離1の平面の大きさを計算する。
        // 奥行は最も近い地点で大きさを計算する。
        // 現在のカメラの状態を保存し、CamraがDisableのときにはView座標のワールド座標化ができなかったはずなので、
        // Enable状態にして計算し、保存していた元の状態に戻す。
        bool preIsEnable = this.usmCam.enabled;
        this.usmCam.enabled = true;

        // These are the viewport corners at distances 0 and 1 from the camera. With an
        // orthographic camera, width and height do not depend on that distance, and the z
        // difference becomes the spacing used to stack the planes. Size 5 gives a height of 10, so
        // a 16:9 landscape screen gives a width of about 17.78.
        Vector3 leftBottom = this.usmCam.ViewportToWorldPoint(Vector3.zero);
        Vector3 topRight = this.usmCam.ViewportToWorldPoint(Vector3.one);
        float width = Mathf.Abs(leftBottom.x - topRight.x);
        float height = Mathf.Abs(leftBottom.y - topRight.y);
        float camAspectRatio = width / height;
        Vector3 viewSize;
        // The 9:16 movie is cover-fitted: the plane matches the view on one axis and overflows on
        // the other. A 17.78 by 10 view (ratio 1.78 > 0.5625) gives a plane 17.78 wide and 31.6
        // high. A 9:19.5 portrait view of about 4.62 by 10 (ratio 0.46) gives 5.625 by 10,
        // overflowing sideways.
        if (camAspectRatio > USM_DISPLAY_ASPECT_RATIO)
        {
            viewSize = new Vector3(width, width / USM_DISPLAY_ASPECT_RATIO, 1);
        }
        else
        {
            viewSize = new Vector3(height * USM_DISPLAY_ASPECT_RATIO, height, 1);
        }

        // The planes sit at leftBottom.z plus 1, 2, 3 and 4 times this spacing: skill name
        // nearest, then front, then character, with back farthest.
        float farFromNear = topRight.z - leftBottom.z;

        // Unity returns a copy from mesh.vertices, so the array is edited and assigned back as a
        // whole; editing the copy alone would change nothing.
        Mesh mesh = this.frontScreen.GetComponent<MeshFilter>().mesh;
        Vector3[] vertices = mesh.vertices;
        vertices[0] = new Vector3(viewSize.x / 2, viewSize.y / 2, leftBottom.z + farFromNear * 2);
        vertices[1] = new Vector3(-viewSize.x / 2, -viewSize.y / 2, leftBottom.z + farFromNear * 2);
        vertices[2] = new Vector3(-viewSize.x / 2, viewSize.y / 2, leftBottom.z + farFromNear * 2);
        vertices[3] = new Vector3(viewSize.x / 2, -viewSize.y / 2, leftBottom.z + farFromNear * 2);
        mesh.vertices = vertices;
        // Bounds are recomputed because the mesh was built with all vertices at zero, and stale
        // bounds could get the plane culled.
        mesh.RecalculateBounds();

        mesh = this.backScreen.GetComponent<MeshFilter>().mesh;
        vertices = mesh.vertices;
        vertices[0] = new Vector3(viewSize.x / 2, viewSize.y / 2, leftBottom.z + farFromNear * 4);
        vertices[1] = new Vector3(-viewSize.x / 2, -viewSize.y / 2, leftBottom.z + farFromNear * 4);
        vertices[2] = new Vector3(-viewSize.x / 2, viewSize.y / 2, leftBottom.z + farFromNear * 4);
        vertices[3] = new Vector3(viewSize.x / 2, -viewSize.y / 2, leftBottom.z + farFromNear * 4);
        mesh.vertices = vertices;
        mesh.RecalculateBounds();

        // スキル名
        Vector3 skillNameViewSize = new Vector3(viewSize.x, viewSize.x / SKILL_NAME_DISPLAY_ASPECT_RATIO, 1);
        // The skill name band spans the full movie width at a 2.694:1 ratio, so a width of 17.78
        // gives a height of about 6.6.
        mesh = this.skillNameScreen.GetComponent<MeshFilter>().mesh;
        vertices = mesh.vertices;
        vertices[0] = new Vector3(skillNameViewSize.x / 2, skillNameViewSize.y / 2, leftBottom.z + farFromNear);
        vertices[1] = new Vector3(-skillNameViewSize.x / 2, -skillNameViewSize.y / 2, leftBottom.z + farFromNear);
        vertices[2] = new Vector3(-skillNameViewSize.x / 2, skillNameViewSize.y / 2, leftBottom.z + farFromNear);
        vertices[3] = new Vector3(skillNameViewSize.x / 2, -skillNameViewSize.y / 2, leftBottom.z + farFromNear);
        mesh.vertices = vertices;
        mesh.RecalculateBounds();

        // Centres the band 85/250 (0.34) of the movie height above the movie's bottom edge. With a
        // movie 10 high, y = 3.4 - 5 = -1.6. Only y changes; x and z of localPosition are kept.
        float y = viewSize.y * SKILL_NAME_POS_RATIO - viewSize.y / 2;
        this.skillNameScreen.transform.localPosition = new Vector3(this.skillNameScreen.transform.localPosition.x, y,
            this.skillNameScreen.transform.localPosition.z);

        // Unlike the movie, the character square is contain-fitted and takes the smaller view
        // side. A 5.625 by 10 view (ratio 0.5625 <= 1) gives a 5.625 square, and a 17.78 by 10
        // view gives a 10 square.
        if (camAspectRatio <= CHARACTER_DISPLAY_ASPECT_RATIO)
        {
            viewSize = new Vector3(width, width / CHARACTER_DISPLAY_ASPECT_RATIO, 1);
        }
        else
        {
            viewSize = new Vector3(height * CHARACTER_DISPLAY_ASPECT_RATIO, height, 1);
        }

        // 正面USMに対して比率で拡縮をかけるため演算方法を分ける
        viewSize *= CHARACTER_SCREEN_SIZE_RATIO;

        mesh = this.characterScreen.GetComponent<MeshFilter>().mesh;
        vertices = mesh.vertices;
        // After the 1.5 scale, the size is halved into half extents. A 5.625 square becomes 8.44
        // across and spans ±4.22 around the centre.
        viewSize *= 0.5f;
        vertices[0] = new Vector3(viewSize.x, viewSize.y, leftBottom.z + farFromNear * 3);
        vertices[1] = new Vector3(-viewSize.x, -viewSize.y, leftBottom.z + farFromNear * 3);
        vertices[2] = new Vector3(-viewSize.x, viewSize.y, leftBottom.z + farFromNear * 3);
        vertices[3] = new Vector3(viewSize.x, -viewSize.y, leftBottom.z + farFromNear * 3);
        mesh.vertices = vertices;
        mesh.RecalculateBounds();

        // Restores the enabled state saved before measuring, so calling FitScreen while idle
        // leaves the camera off.
        this.usmCam.enabled = preIsEnable;
    }

    /// <summary>
    /// USM再生.
    /// </summary>
    /// <param name="frontUsmFilePaths">正面USMファイルパス.</param>
    /// <param name="backUsmFilePaths">背面USMファイルパス.</param>
    /// <param name="playEndCallback">再生終了コールバック</param>
    /// <returns>IEnumerator</returns>
    private IEnumerator _Play(string[] frontUsmFilePaths, string[] backUsmFilePaths, System.Action playEndCallback)
    {
        // 引数のチェック.
        if ((frontUsmFilePaths == null || frontUsmFilePaths.Length <= 0)
            && (backUsmFilePaths == null || backUsmFilePaths.Length <= 0))
        {
            // With nothing to play on either side, the callback runs without creating players or
            // showing anything.
            if (playEndCallback != null)
            {
                playEndCallback();
            }

            yield break;
        }

        // CriManaPlayerを生成.
        CriManaPlayer frontManaPlayer = null;
        // The SE volume is sampled once here, so later volume changes do not reach players already
        // created.
        float volume = AudioPlayer.GetInstance().VolumeSE;
        if (frontUsmFilePaths != null && frontUsmFilePaths.Length > 0)
        {
            frontManaPlayer = this.gameObject.AddComponent<CriManaPlayer>();
            frontManaPlayer.flipLeftRight = false;
            frontManaPlayer.flipTopBottom = false;
            // playOnStart and loop are off. Playback begins only when the coroutine calls Play
            // after both sides are ready, and it runs once so the play-end loop can finish.
            frontManaPlayer.playOnStart = false;
            frontManaPlayer.loop = false;
            frontManaPlayer.additiveMode = this.IsAdditiveMode;
            frontManaPlayer.volume = volume;

            for (int i = 0; i < frontUsmFilePaths.Length; i++)
            {
                // The first file uses SetMode.New and every later file uses Append, so {a, b, c}
                // is set as New, Append, Append and queued behind the first.
                frontManaPlayer.SetFile(null, frontUsmFilePaths[i],
                    (i == 0) ? CriManaPlayer.SetMode.New : CriManaPlayer.SetMode.Append);
            }

            // Prepare starts loading. The loop below polls for readiness instead of waiting on it.
            frontManaPlayer.Prepare();
        }

        CriManaPlayer backManaPlayer = null;
        if (backUsmFilePaths != null && backUsmFilePaths.Length > 0)
        {
            backManaPlayer = this.gameObject.AddComponent<CriManaPlayer>();
            backManaPlayer.flipLeftRight = false;
            backManaPlayer.flipTopBottom = false;
            backManaPlayer.playOnStart = false;
            backManaPlayer.loop = false;
            backManaPlayer.additiveMode = this.IsAdditiveMode;
            backManaPlayer.volume = volume;

            for (int i = 0; i < backUsmFilePaths.Length; i++)
            {
                // Uses the same New-then-Append queueing as the front player.
                backManaPlayer.SetFile(null, backUsmFilePaths[i],
                    (i == 0) ? CriManaPlayer.SetMode.New : CriManaPlayer.SetMode.Append);
            }

            backManaPlayer.Prepare();
        }

        // 準備中になるのを待つ.
        bool isFrontReady = frontManaPlayer ? false : true;
        // An absent side counts as already ready, so the loop below waits only on players that
        // exist.
        bool isBackReady = backManaPlayer ? false : true;

        // Polls once per frame. Error or Stop on either side is checked before readiness, so one
        // failing side aborts both, and the callback still runs once.
        while (!isFrontReady || !isBackReady)
        {
            // エラー.
            if ((frontManaPlayer && frontManaPlayer.status == CriManaPlayer.Status.Error)
                || (backManaPlayer && backManaPlayer.status == CriManaPlayer.Status.Error))
            {
                if (frontManaPlayer)
                {
                    frontManaPlayer.Stop();
                    Destroy(frontManaPlayer);
                }

                if (backManaPlayer)
                {
                    backManaPlayer.Stop();
                    Destroy(backManaPlayer);
                }

                if (playEndCallback != null)
                {
                    playEndCallback();
                }

                yield break;
            }

            // 処理終了.
            if ((frontManaPlayer && frontManaPlayer.status == CriManaPlayer.Status.Stop)
                || (backManaPlayer && backManaPlayer.status == CriManaPlayer.Status.Stop))
            {
                // A player that stops before becoming ready ends the sequence just like an error:
                // both players are stopped and destroyed, and the callback fires.
                if (frontManaPlayer)
                {
                    frontManaPlayer.Stop();
                    Destroy(frontManaPlayer);
                }

                if (backManaPlayer)
                {
                    backManaPlayer.Stop();
                    Destroy(backManaPlayer);
                }

                if (playEndCallback != null)
                {
                    playEndCallback();
                }

                yield break;
            }

            // 準備完了.
            if (!isFrontReady && frontManaPlayer.status == CriManaPlayer.Status.Ready)
            {
                isFrontReady = true;
            }

            // Each player is dereferenced only while its ready flag is false, and that is only the
            // case when the player exists.
            if (!isBackReady && backManaPlayer.status == CriManaPlayer.Status.Ready)
            {
                isBackReady = true;
            }

            yield return null;
        }

        // An absent side counts as already finished, so the play loop waits only on existing
        // players.
        bool isFrontPlayEnd = frontManaPlayer ? false : true;
        bool isBackPlayEnd = backManaPlayer ? false : true;

        // 再生開始.
        if (frontManaPlayer)
        {
            frontManaPlayer.Play();
            this.frontScreen.SetActive(true);
            // The plane takes the player's movie material, replacing the default material left by
            // CreateScreen, so it shows the decoded frames.
            this.frontScreen.GetComponent<MeshRenderer>().material = frontManaPlayer.movieMaterial;
        }

        if (backManaPlayer)
        {
            backManaPlayer.Play();
            this.backScreen.SetActive(true);
            this.backScreen.GetComponent<MeshRenderer>().material = backManaPlayer.movieMaterial;
        }

        // テクスチャのロードが終わっている場合は演出も開始する。
        if (this.characterMat.mainTexture != null)
        {
            // Animation未設定の場合はこちらもスルーする。
            if (this.characterAnime)
            {
                this.characterScreen.SetActive(true);
                this.characterScreen.GetComponent<Animation>().Play("characterAnime");
            }

            // The skill name plane depends on the character texture from the enclosing check and
            // on its own clip, not on SkillNameTexture.
            if (this.skillNameAnime)
            {
                this.skillNameScreen.SetActive(true);
                this.skillNameScreen.GetComponent<Animation>().Play("skillNameAnime");
            }
        }

        // 再生中表示.
        this.usmCam.enabled = true;

        // Each side counts as finished as soon as its status is anything other than Playing. The
        // loop ends once both sides have finished.
        while (!isFrontPlayEnd || !isBackPlayEnd)
        {
            // 処理終了.
            if (!isFrontPlayEnd && frontManaPlayer.status != CriManaPlayer.Status.Playing)
            {
                isFrontPlayEnd = true;
            }

            if (!isBackPlayEnd && backManaPlayer.status != CriManaPlayer.Status.Playing)
            {
                isBackPlayEnd = true;
            }

            yield return null;
        }

        // 再生中非表示.
        this.usmCam.enabled = false;

        // Each existing player is stopped, its component destroyed and its plane hidden. The
        // overlay planes are hidden unconditionally because either may have been shown.
        if (frontManaPlayer)
        {
            frontManaPlayer.Stop();
            Destroy(frontManaPlayer);
            this.frontScreen.SetActive(false);
        }

        if (backManaPlayer)
        {
            backManaPlayer.Stop();
            Destroy(backManaPlayer);
            this.backScreen.SetActive(false);
        }

        this.characterScreen.SetActive(false);
        this.skillNameScreen.SetActive(false);

        // The callback fires only after the camera is off and every plane is hidden.
        if (playEndCallback != null)
        {
            playEndCallback();
        }
    }
}
