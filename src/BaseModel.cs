/*
 * Base for models that keep the GameModel given at construction; Cleanup is an empty hook.
 */
using System;
using UnityEngine;

[Serializable]
public class BaseModel {

    public BaseModel(GameModel model) {
        Model = model;
    }

    protected GameModel Model { get; private set; }

    // キャッシュを削除するための関数
    public virtual void Cleanup() { }
}
