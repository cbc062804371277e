/*
 * Builds a SpineUnit by combining a motion's SkeletonDataAsset with the atlases taken from one or
 * more appearance bundles. CreateSpineUnit first asks the SkeletonDataAssetCache for the motion;
 * the cache loads it through LoadSkeletonDataAsset, which Awake wires in. It then loads the
 * appearance bundles through Bundle and copies their AtlasAssets into the data asset. Finally it
 * passes the initialized unit to the caller's callback. Bundle must be set before any creation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラクター表示用のSpine制御.
/// モーション(SkeletonDataAsset)のバンドルと, 見た目(キャラ・防具・武器)のバンドルのアトラスを組み合わせてSpineUnitを作る.
/// </summary>
public class SpineHelper : MonoBehaviour
{
    /// <summary>
    /// 作るユニットの指定: モーション名, 胸のサイズ, 見た目のバンドル名
    /// </summary>
    public struct UnitData
    {
        /// <summary>
        /// Has no motion and no asset names, so its TextureName is null.
        /// </summary>
        public static readonly UnitData Null = new UnitData(null, BustSizeType.None, null);

        public string MotionType;
        public BustSizeType BustSize;
        public string[] AssetNames;

        public UnitData(string motionType, BustSizeType bustSize, string[] assetNames)
        {
            MotionType = motionType;
            BustSize = bustSize;
            AssetNames = assetNames;
        }

        /// <summary>
        /// 見た目の組み合わせを表す名前 (Nullならnull)
        /// </summary>
        public string TextureName
        {
            // For example, asset names "a" and "b" give "a/b".
            get { return AssetNames == null ? null : string.Join("/", AssetNames); }
        }
    }

    public BundleMng Bundle { get; set; }

    SpineUtils.SkeletonDataAssetCache dataCache = new SpineUtils.SkeletonDataAssetCache();

    void Awake()
    {
        // The cache loads motions through this method, so this has to be wired before the first
        // CreateSpineUnit.
        dataCache.loadSkeletonDataAsset = LoadSkeletonDataAsset;
    }

    public void CreateSpineUnit(UnitData unitData, Action<SpineUnit> onCreate)
    {
        CreateSpineUnit(unitData.MotionType, unitData.BustSize, unitData.AssetNames, onCreate);
    }

    public void CreateSpineUnit(string motionType, BustSizeType bustSize, string[] assetNames, Action<SpineUnit> onCreate)
    {
        // Both loads report through callbacks. onCreate runs only after the motion and every
        // appearance bundle have arrived.
        dataCache.LoadSkeletonDataAsset(motionType, dataAsset =>
        {
            Bundle.LoadItemsDictionary(assetNames, bundles =>
            {
                // 見た目のアトラスを差し込む
                var atlasAssets = new List<AtlasAsset>();
                foreach (string key in assetNames)
                {
                    // Atlases are collected in assetNames order, and each one is copied with
                    // Instantiate before its bundles are released.
                    foreach (UnityEngine.Object o in bundles[key].LoadAll(typeof(AtlasAsset)))
                    {
                        atlasAssets.Add(Instantiate(o) as AtlasAsset);
                    }
                }
                // The bundles are released only after every atlas has been copied out of them.
                Bundle.Unload(assetNames, false);

                dataAsset.atlasAssets = atlasAssets.ToArray();
                // Reset follows the atlas swap so the data asset is rebuilt from the new atlases
                // before SpineUnit.Init reads it.
                dataAsset.Reset();
                OptimizeSkin(dataAsset);

                SpineUnit unit = SpineUnit.Create(motionType);
                unit.Init(dataAsset);
                unit.SetBustSize(bustSize);
                onCreate(unit);
            });
        });
    }

    void LoadSkeletonDataAsset(string motionName, Action<SkeletonDataAsset> onComplete)
    {
        Bundle.Load(motionName, assetBundle =>
        {
            // The asset inside the motion bundle has the same name as the bundle. The bundle is
            // unloaded before onComplete runs.
            var dataAsset = assetBundle.Load(motionName, typeof(SkeletonDataAsset)) as SkeletonDataAsset;
            Bundle.Unload(motionName);
            onComplete(dataAsset);
        });
    }

    /// <summary>
    /// 見た目のテクスチャをSpine向けの設定にする (にじみ防止のためClamp, 拡縮はBilinear)
    /// </summary>
    public static void OptimizeSkin(SkeletonDataAsset dataAsset)
    {
        foreach (AtlasAsset atlasAsset in dataAsset.atlasAssets)
        {
            foreach (Material m in atlasAsset.materials)
            {
                // Materials without a main texture are skipped.
                if (m.mainTexture)
                {
                    m.mainTexture.wrapMode = TextureWrapMode.Clamp;
                    m.mainTexture.filterMode = FilterMode.Bilinear;
                }
            }
        }
    }
}
