/*
 * Plays the drop of a battle reward: Run shows a gold cluster, or an item or treasure box chosen
 * by rarity, lets it fall a little, waits, then moves it along a curved path to a target point
 * while shrinking it. The gold pieces are created once in Awake and reused on every run. Movement
 * and scaling are iTween tweens whose completion calls OnFinishMove and OnFinishScale by name; two
 * flags make whichever finishes last hide the object, and the end callback fires when the move
 * finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;

public class DropItemAnimation : MonoBehaviour
{
    [SerializeField] GameObject baseDropGold;
    [SerializeField] GameObject[] dropEvolutionItem;
    [SerializeField] GameObject[] dropTreasureBox;
    [SerializeField] GameObject dropEffect;
    [SerializeField] float waitTime = 1f;
    [SerializeField] float speed = 20f;
    [SerializeField] float scaleSpeed = 1f;
    [SerializeField] float fallSpeed = 0.8f;
    [SerializeField] float randomMin = -0.2f;
    [SerializeField] float randomMax = 0.2f;
    [SerializeField] float scaleSizeX = 0.2f;
    [SerializeField] float scaleSizeY = 0.2f;
    [SerializeField] float scaleSizeZ = 0.2f;
    [SerializeField] float fallPosition = 0.2f;
    [SerializeField] int goldCount = 5;
    [SerializeField] float goldRandomMin = 0.1f;
    [SerializeField] float goldRandomMax = 0.5f;

    /// <summary>
    /// Three points built by SetPath and consumed by the absorb move in RunAbsorbAnimation.
    /// </summary>
    Vector3[] path;
    /// <summary>
    /// Reset at the start of each Run so a new run's completion handlers do not see the previous
    /// run's state.
    /// </summary>
    bool isFinishMove = false;
    bool isFinishScale = false;
    System.Action handler;
    List<GameObject> goldObjList = new List<GameObject>();

    void Awake()
    {
        InstanceGold();
    }

    public void Run(Vector3 startPosition, Vector3 targetPosition, DropItemType itemType, ulong rare, System.Action<DropItemType> playSeDropItem, System.Action playSeDropItemAbsorption, System.Action endAction)
    {
        isFinishMove = false;
        isFinishScale = false;
        handler = endAction;

        // Starts at twice its size; the absorb phase shrinks it toward scaleSizeX, scaleSizeY and
        // scaleSizeZ.
        gameObject.transform.localScale = Vector3.one * 2f;
        // Activating before the switch lets Awake run first if it has not yet, so goldObjList is
        // filled before it is read.
        gameObject.SetActive(true);

        playSeDropItem(itemType);

        gameObject.transform.localPosition = startPosition;

        switch (itemType)
        {
            case DropItemType.Gold:
                for (int i = 0; i < goldObjList.Count; ++i)
                {
                    goldObjList[i].SetActive(true);
                }
                break;
            case DropItemType.Item:
                // rare is clamped to the prefab array, so with three items a rare of 7 picks index
                // 2.
                dropEvolutionItem[(int)Mathf.Clamp(rare, 0, dropEvolutionItem.Length - 1)].SetActive(true);
                break;
            case DropItemType.TreasureBox:
                dropTreasureBox[(int)Mathf.Clamp(rare, 0, dropTreasureBox.Length - 1)].SetActive(true);
                break;
        }

        SetPath(startPosition, targetPosition);

        RunDropAnimation
        (
            //項目が発生するアニメーション終了後に達成する機能、
            () =>
            {
                //吸収アニメーションコルーチン
                StartCoroutine(RunAbsorbAnimation(itemType, playSeDropItemAbsorption)
                );
            }
        );
    }

    /// <summary>
    /// The first piece keeps the prefab's local position; each later one is offset from it, left
    /// for odd indexes and right for even ones, and always downward, by random amounts between
    /// goldRandomMin and goldRandomMax.
    /// </summary>
    void InstanceGold()
    {
        for (int i = 0; i < goldCount ; ++i)
        {
            var gold = U.Instantiate(baseDropGold , gameObject.transform);
            gold.SetActive(false);

            if (i != 0)
            {
                var wariX = i % 2 == 0 ? UnityEngine.Random.Range(goldRandomMin, goldRandomMax) : - UnityEngine.Random.Range(goldRandomMin, goldRandomMax);
                var wariY = UnityEngine.Random.Range(goldRandomMin, goldRandomMax);
                var pos = goldObjList[0].transform.localPosition;
                var x = pos.x + wariX;
                var y = pos.y - wariY;

                gold.transform.localPosition = new Vector3(x , y , pos.z);
            }

            goldObjList.Add(gold);
        }
    }

    void SetPath(Vector3 startPosition, Vector3 targetPosition)
    {
        var randomValue = UnityEngine.Random.Range(randomMin, randomMax);
        path = new Vector3[3];
        path[0] = startPosition;
        // The middle point is the midpoint shifted by one random value on both x and y; for start
        // (0,0), target (2,4) and random 0.1 it is (1.1, 2.1) at the start's z.
        path[1] = new Vector3((startPosition.x + targetPosition.x) / 2f + randomValue, (startPosition.y + targetPosition.y) / 2f + randomValue, startPosition.z);
        path[path.Length - 1] = targetPosition;
    }

    void RunDropAnimation(Action onFinishDropAnimation)
    {
        // Drops the object by half of fallPosition at fallSpeed; iTween then calls
        // OnFinishDropAnimation by name on this object, passing the callback as its parameter.
        iTween.MoveTo(gameObject, iTween.Hash("y", gameObject.transform.position.y - fallPosition / 2
                                                , "speed", fallSpeed
                                                , "easetype", iTween.EaseType.linear
                                                , "oncomplete", "OnFinishDropAnimation"
                                                , "oncompleteparams", onFinishDropAnimation));
    }

    void OnFinishDropAnimation(Action callback)
    {
        callback();
    }

    IEnumerator RunAbsorbAnimation(DropItemType itemType, Action playSeDropItemAbsorption)
    {
        // 一定時間待機してから指定された位置へ移動
        yield return new WaitForSeconds(waitTime);

        // The dropped models are hidden before the absorb move, leaving the absorb effect to
        // travel along the path.
        SetDeactiveObj();

        //吸収エフェクト
        dropEffect.SetActive(true);
            
        //演奏吸収SE
        playSeDropItemAbsorption();

        //中央に移すアニメーション
        iTween.MoveTo(gameObject, iTween.Hash("path", path, "speed", speed, "easetype", iTween.EaseType.linear, "oncomplete", "OnFinishMove"));
            
        // Move and scale run at once with separate speeds, so either may finish first.
        iTween.ScaleTo(gameObject, iTween.Hash("x", scaleSizeX, "y", scaleSizeY, "z", scaleSizeZ, "speed", scaleSpeed, "easetype", iTween.EaseType.linear, "oncomplete", "OnFinishScale"));
    }

    /// <summary>
    /// Hides the object only if scaling is already done; handler is called each time the move
    /// completes, whatever state the scale tween is in.
    /// </summary>
    void OnFinishMove()
    {
        if (isFinishScale)
        {
            OnFinish();
        }
        isFinishMove = true;
        handler();
    }

    /// <summary>
    /// Mirrors OnFinishMove, so OnFinish runs once per run, from whichever tween ends second.
    /// </summary>
    void OnFinishScale()
    {
        if (isFinishMove)
        {
            OnFinish();
        }
        isFinishScale = true;
    }

    void OnFinish()
    {
        gameObject.SetActive(false);
        dropEffect.SetActive(false);
    }

    /// <summary>
    /// Hides every drop model, skipping entries whose objects are missing or destroyed; the absorb
    /// effect is left as it is.
    /// </summary>
    void SetDeactiveObj()
    {
        for (int i = 0; i < goldObjList.Count; ++i)
        {
            if (goldObjList[i])
            {
                goldObjList[i].SetActive(false);
            }
        }

        for (int i = 0; i < dropEvolutionItem.Length; ++i)
        {
            if (dropEvolutionItem[i])
            {
                dropEvolutionItem[i].SetActive(false);
            }
        }

        for (int i = 0; i < dropTreasureBox.Length; ++i)
        {
            if (dropTreasureBox[i])
            {
                dropTreasureBox[i].SetActive(false);
            }
        }
    }
}
