/*
 * Empty serializable abstract base that many body types here share as their parent.
 */
using System;

[Serializable]
public abstract class BaseBody {
}
