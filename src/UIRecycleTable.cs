/*
 * Shows a long scrolling list by creating only enough cells to fill the panel's clip region plus
 * two spares. Cells that drift more than half the live span from the visible center are moved to
 * the other end, and a delegate refills them. Refresh reads the row count from the
 * IUIRecycleTableDelegate on the delegater object and rebuilds cells through RefreshCells. It also
 * hooks RecycleContent to the panel's onClipMove so recycling follows scrolling. A cell's row is
 * always worked out from its local position. Refresh does nothing until a panel, a scroll view and
 * a delegate are all found.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;

public class UIRecycleTable : MonoBehaviour
{
	public UIWidget cellPrefab;
  public GameObject delegater;
  /// <summary>
  /// Size of a cell along the scroll axis. Offset is half of it, so cell i is centered at offset +
  /// i*itemSize horizontally or offset - i*itemSize vertically.
  /// </summary>
  private int itemSize;
  private int offset;
  private int minIndex;
  private int maxIndex;
  private int rowCount;
  /// <summary>
  /// Extents is half the span covered by all live cells, and extents2 is the whole span, the
  /// distance a recycled cell jumps.
  /// </summary>
  private float extents;
  private float extents2;
  private bool isWrap;
  private Vector3 preScrollPos;
  private Vector2 preScrollOffset;

  /// <summary>
  /// Number of cells created beyond those that fit inside the clip region.
  /// </summary>
  private int extraBuffer = 2;
  private List<Transform> mChildren = new List<Transform>();
  private IUIRecycleTableDelegate mDelegater;
  private Transform mTrans;
  private UIPanel mPanel;
  private UIScrollView mScroll;
  private UICenterOnChild mCenterOn;
  private UIGrid grid;
  private bool mHorizontal = false;
  /// <summary>
  /// True until Start's first Refresh finishes. While it is true, RecycleContent also fills cells
  /// that did not move.
  /// </summary>
  private bool mIsFirstTime = true;
  public System.Action OnRefreshFinish;

  /// <summary>
  /// Builds a new array on every access, in mChildren order.
  /// </summary>
  public UnityEngine.GameObject[] AllCells
  {
    get
    {
      var ret = new List<GameObject>();
      for(int i = 0, max = mChildren.Count ; i < max ; ++i)
      {
        ret.Add(mChildren[i].gameObject);
      }
      return ret.ToArray();
    }
  }

  public int ItemSize
  {
    get {
      return itemSize;
    }

    set {
      itemSize = value;
      // The half size is truncated to an integer; for example, 75 gives an offset of 37.
      offset = (int)(itemSize * 0.5f);
      if (mHorizontal)
      {
        if (grid)
        {
          grid.cellWidth = itemSize;
        }
        cellPrefab.width = itemSize;
      }
      else
      {
        if (grid)
        {
          grid.cellHeight = itemSize;
        }
        cellPrefab.height = itemSize;
      }
    }
  }
  
  public bool IsWrap
  {
    set {
      isWrap = value;
    }
  }

  public UIScrollView Scroll
  {
    get { return mScroll; }
  }
  
  [ContextMenu("Refresh")]
  public void Refresh()
  {
    // The delegate is looked up again on every Refresh, so a change to delegater takes effect at
    // the next Refresh.
    mDelegater = delegater ? delegater.GetComponent(typeof(IUIRecycleTableDelegate)) as IUIRecycleTableDelegate : null;
    if(!mPanel || !mScroll || mDelegater == null) return;
    rowCount = mDelegater.RecycleTableNumberOfRows(this);
    // For example, 10 rows give maxIndex 9. Zero rows also give 0, so one cell is still built and
    // the delegate is asked for row 0, which delegates must tolerate.
    maxIndex = Math.Max(rowCount -1, 0);
    // In wrap mode minIndex equals maxIndex, which makes every range check pass. Otherwise
    // minIndex keeps its current value, 0 by default.
    minIndex = isWrap? maxIndex : minIndex;
    
    RefreshCells();
    RecycleContent();
    // Assignment replaces any earlier handler, so repeated Refresh calls do not stack callbacks.
    mPanel.onClipMove = delegate(UIPanel panel) {
      RecycleContent();
    };
    
    if(OnRefreshFinish != null) {
      OnRefreshFinish ();
    }
  }

  protected virtual void Awake()
  {
    mTrans = transform;
    mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
    mScroll = mPanel.GetComponent<UIScrollView>();
    mCenterOn = GetComponentInChildren<UICenterOnChild>();
    // mHorizontal is still false at this point, so this uses the prefab height. Start recomputes
    // itemSize once it knows the scroll direction.
    ItemSize = mHorizontal ? cellPrefab.width : cellPrefab.height;
  }

  protected virtual void Start()
  {
    mTrans = transform;
    mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
    mScroll = mPanel.GetComponent<UIScrollView>();
    mCenterOn = GetComponentInChildren<UICenterOnChild>();
    
    
    if(!mPanel || !mScroll) return;
    preScrollPos = mScroll.transform.localPosition;
    preScrollOffset = mScroll.panel.clipOffset;
    mHorizontal = mScroll.movement == UIScrollView.Movement.Horizontal;
    // Writing the field directly skips the ItemSize setter, so the prefab and the grid are not
    // resized here.
    itemSize = mHorizontal ? cellPrefab.width : cellPrefab.height;
    offset = (int)(itemSize * 0.5f);
    
    // A grid is added only for center-on-child paging with a threshold above zero, and sibling
    // sorting works only with that grid.
    if (mCenterOn && mCenterOn.nextPageThreshold > 0f)
    {
      grid = gameObject.AddOrGetComponent<UIGrid>();
      if (mHorizontal)
      {
        grid.sorting = UIGrid.Sorting.Horizontal;
        grid.cellWidth = this.ItemSize;
      }
      else
      {
        grid.sorting = UIGrid.Sorting.Vertical;
        grid.cellHeight = itemSize;
      }
    }
    
    Refresh();
    mIsFirstTime = false;
  }
  
  private void RefreshCells()
  {
    // Destroy takes effect at the end of the frame, so clearing mChildren is what keeps the old
    // cells from being tracked.
    foreach (Transform t in mTrans)
    {
      Destroy(t.gameObject);
    }
    mChildren.Clear();
    
    mScroll.ResetPosition();
    // Restores the scroll position and clip offset saved in Start, so new cells are laid out
    // against the same origin every time.
    mScroll.transform.localPosition = preScrollPos;
    mScroll.panel.clipOffset = preScrollOffset;

    if(mHorizontal)
    {
      // Example: clip width 600, softness 0, clip center x 0 and item size 100 give px = -300 +
      // 100 = -200.
      var px = -mPanel.baseClipRegion.z/2 +mPanel.clipSoftness.x - mPanel.baseClipRegion.x + itemSize;
      this.transform.localPosition = new Vector3(px, this.transform.localPosition.y, this.transform.localPosition.z);
    }
    else
    {
      var py = mPanel.baseClipRegion.w/2 -mPanel.clipSoftness.y + mPanel.baseClipRegion.y -itemSize;
      this.transform.localPosition = new Vector3(this.transform.localPosition.x, py, this.transform.localPosition.z);
    }

    // Example: clip height 500 and item size 100 give 5 + 2 = 7 cells. The cap below limits a
    // 3-row list to 3 cells.
    int cellCntInWindow = mHorizontal? (int)( mPanel.baseClipRegion.z / itemSize) + extraBuffer : (int)( mPanel.baseClipRegion.w / itemSize ) + extraBuffer ;
    cellCntInWindow = System.Math.Min(cellCntInWindow, maxIndex + 1);
    for(int i = 0; i < cellCntInWindow; i++) {
      Transform child = U.Instantiate(cellPrefab.gameObject, mTrans).transform;
      // These positions invert the row formula in UpdateCell exactly, so cell i maps back to row
      // i.
      child.localPosition = mHorizontal ? new Vector3(offset + i * itemSize, 0, 0) : new Vector3(0, offset + (-i) * itemSize, 0);
      UpdateCell(child, i);
      mChildren.Add(child);
    }
    
    // Example: 7 cells of 100 give extents 350 and extents2 700.
    extents = itemSize * mChildren.Count * 0.5f;
    extents2 = extents * 2;
    SortChildrenSiblingIndexIfNeeded();

    if (mCenterOn)
    {
      mCenterOn.CenterOn(mChildren[0]);
    }
  }
  
  public void RecycleContent()
  {
    if(mChildren.Count <= 1) return;
    
    // Brings the panel's bottom-left and top-right corners into this table's local space to find
    // the visible center.
    Vector3[] corners = mPanel.worldCorners;
    corners[0] = mTrans.InverseTransformPoint(corners[0]);
    corners[2] = mTrans.InverseTransformPoint(corners[2]);
    Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);
    
    bool raiseWrapPanelFlag = true;
    
    if (mHorizontal)
    {
      for (int i = 0, imax = mChildren.Count; i < imax; ++i)
      {
        Transform t = mChildren[i];
        float distance = t.localPosition.x - center.x;
        // Example: extents 350, center 0, offset 50, size 100. A cell at -360 moves to 340, and
        // round((340 - 50) / 100) gives row 3.
        if (distance < -extents)
        {
          Vector3 pos = t.localPosition;
          pos.x += extents2;
          distance = pos.x - center.x;
          int realIndex = Mathf.RoundToInt((pos.x - offset ) /itemSize);
          
          // The cell moves only if its new row is in range or wrapping is on. Otherwise it stays
          // put, and the flag records that an end of the list was reached.
          if(minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
          {
            t.localPosition = pos;
            UpdateCell(t, i);
          }else{
            raiseWrapPanelFlag = false;
          }
        }
        else if (distance > extents)
        {
          Vector3 pos = t.localPosition;
          pos.x -= extents2;
          distance = pos.x - center.x;
          int realIndex = Mathf.RoundToInt((pos.x - offset )/(float)itemSize);
          
          if(minIndex == maxIndex || ( minIndex <= realIndex && realIndex <= maxIndex))
          {
            if(mChildren.Count > 1){//!クラッシュ防止のため、セルが一つだけのときは反射はオフ
              t.localPosition = pos;
            }
            UpdateCell(t, i);
          }else{
            raiseWrapPanelFlag = false;
          }
        } else if(mIsFirstTime) {
          UpdateCell(t, i);
        }
      }
    }else{
      for (int i = 0, imax = mChildren.Count; i < imax; ++i)
      {
        Transform t = mChildren[i];
        float distance = t.localPosition.y - center.y;
        if (distance < -extents)
        {
          Vector3 pos = t.localPosition;
          pos.y += extents2;
          distance = pos.y - center.y;
          // Rows grow downward, so y is negated before dividing.
          int realIndex = Mathf.RoundToInt((-pos.y + offset)/itemSize);
          
          if(minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
          {
            t.localPosition = pos;
            UpdateCell(t, i);
          }else{
            raiseWrapPanelFlag = false;
          }
        }
        else if (distance > extents)
        {
          Vector3 pos = t.localPosition;
          pos.y -= extents2;
          distance = pos.y - center.y;
          int realIndex = Mathf.RoundToInt((-pos.y + offset)/itemSize);
          
          if(minIndex == maxIndex || ( minIndex <= realIndex && realIndex <= maxIndex))
          {
            if(mChildren.Count > 1){//!クラッシュ防止のため、セルが一つだけのときは反射はオフ
              t.localPosition = pos;
            }
            UpdateCell(t, i);
          }else{
            raiseWrapPanelFlag = false;
          }
        } else if(mIsFirstTime) {
          UpdateCell(t, i);
        }
      }
    }
    SortChildrenSiblingIndexIfNeeded();

    // Turns on the restriction only when some cell could not move past an end of the list.
    // Otherwise the list scrolls without it.
    mScroll.restrictWithinPanel = !raiseWrapPanelFlag;
  }
  
  protected virtual void UpdateCell(Transform cellTran, int index)
  {
    // The row comes from the cell's current position, using the same formulas as the recycle
    // checks.
    int realIndex = mHorizontal ? Mathf.RoundToInt((cellTran.localPosition.x - offset ) /itemSize) : Mathf.RoundToInt((-cellTran.localPosition.y + offset)/itemSize);
    
    while(realIndex < 0) realIndex += maxIndex + 1;
    realIndex %= maxIndex + 1;
    
    if(minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
    {
      mDelegater.RecycleTableCellForRowAtIndex(this, cellTran.gameObject , realIndex);
    }
  }

  protected virtual void SortChildrenSiblingIndexIfNeeded()
  {
    if (!grid)
    {
      return;
    }
    if (!mCenterOn)
    {
      return;
    }
    // Sets each cell's sibling index to its position in the grid's child list.
    var list = grid.GetChildList();
    for (int i = 0; i < list.Count; i++)
    {
      list[i].SetSiblingIndex(i);
    }
  }
  
  public void BeginScroll(float distance, float strength = 8)
  {
    if(mHorizontal)
    {
    }else{
      // Starts a spring that moves the scroll panel to local y = distance at the given strength.
      SpringPanel.Begin(mScroll.panel.cachedGameObject, new Vector3(0, distance, 0), strength);
    }
  }
  
  // Refreshがうまくいかないことがある場合に呼んでいる
  public void LazyRefresh()
  {
    StartCoroutine(_LazyRefresh());
  }

  IEnumerator _LazyRefresh()
  {
    // Yielding null resumes on the next frame, and Refresh then uses whatever row count the
    // delegate reports at that point.
    yield return null;
    Refresh();
  }

}
