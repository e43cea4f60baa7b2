/*
 * A scroll view that recycles a fixed pool of nine lines across a possibly much longer virtual
 * list, where each line holds grid.maxPerLine items created through XSUIList. BuildInventory
 * creates the pool once and works out lineCount from the item count. Every movement override then
 * calls UpdateList, which reads the scroll direction from previousLocalPosition and moves lines
 * from one end of the pool to the other. Each moved line gets a new idx, a new position and an
 * onRefresh call so the caller can fill it. The bounds property is widened to cover lines outside
 * the pool, so drag limits and scrollbars reflect the whole list. scale.x > 0 lays lines out as
 * columns and scale.y > 0 as rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class XSUIDraggablePanelInventory : UIDraggablePanel {
    public delegate void callbackRefresh(Line line);
    public delegate void restrictFunction();
    /// <summary>
    /// One pool slot: its item objects, the virtual line index idx it currently shows, and the
    /// payload passed to BuildInventory.
    /// </summary>
    public class Line {
        public const int availableCount = 9;
        public GameObject[] go;
        public int idx;
        public System.Object data;
    }

    /// <summary>
    /// lineCount is realCount divided by maxPerLine, rounded up; for example 25 items at 3 per line
    /// give 8 remainder 1, so 9 lines.
    /// </summary>
    private int realCount;
    private int lineCount;

    private UIGrid grid;
    private XSUIList xslist;

    /// <summary>
    /// BuildInventory overwrites these with whatever is passed, including null, so every call site
    /// checks for null.
    /// </summary>
    private callbackRefresh onRefresh = (Line a) => { };
    private restrictFunction onRestrict = () => { };
    /// <summary>
    /// Re-sorted by idx after every recycle, so index 0 and the last index hold the lowest and
    /// highest virtual lines.
    /// </summary>
    List<Line> list = new List<Line>();

    /// <summary>
    /// Position seen at the end of the last UpdateList; only used to tell which way the content
    /// moved.
    /// </summary>
    Vector3 previousLocalPosition;

    bool isBuildedInventory = false;
    public bool isBuilded {
        get { return isBuildedInventory; }
    }

    public List<Line> lineList {
        // Returns a copy, so callers can't reorder the pool.
        get { return new List<Line>(list); }
    }

    public Line Head {
        get { return list.Count > 0 ? list[0] : null; }
    }

    public Line Tail {
        get { return list.Count > 0 ? list[list.Count - 1] : null; }
    }

    /// <summary>
    /// A line counts as active only by its first item's activeSelf.
    /// </summary>
    public Line ActiveHead {
        get {
            for (int i = 0, imax = list.Count; i < imax; i++) {
                if (list[i].go.Length > 0 && list[i].go[0].activeSelf)
                    return list[i];
            }
            return null;
        }
    }

    public Line ActiveTail {
        get {
            for (int i = list.Count - 1; i >= 0; i--) {
                if (list[i].go.Length > 0 && list[i].go[0].activeSelf)
                    return list[i];
            }
            return null;
        }
    }

    /// <summary>
    /// Names of the materials used by the panel's current draw calls, with duplicates merged.
    /// </summary>
    public HashSet<string> usingMaterials {
        get {
            HashSet<string> materials = new HashSet<string>();
            var drawCalls = base.mPanel.drawCalls;
            for (int i = 0, imax = drawCalls.size; i < imax; i++) {
                UIDrawCall dc = drawCalls.buffer[i];
                if (dc.material != null)
                    materials.Add(dc.material.name);
            }
            return materials;
        }
    }

    /// <summary>
    /// With disableDragIfFits on, dragging stays allowed while the pool doesn't reach either end of
    /// the virtual range; otherwise it compares the bounds with the clip area.
    /// </summary>
    protected override bool shouldMove {
        get {
            if (!disableDragIfFits) return true;
            if (Head != null && Head.idx > 0) return true;
            if (Tail != null && Tail.idx < realCount - 1) return true;

            /* check whether items left in ActiveHead or ActiveTail */
            if (mPanel == null) mPanel = GetComponent<UIPanel>();

            Vector4 clip = mPanel.clipRange;
            Bounds b = bounds;
            // A zero clip size falls back to the full screen dimension instead of half of it.
            float hx = clip.z != 0f ? clip.z * 0.5f : Screen.width;
            float hy = clip.w != 0f ? clip.w * 0.5f : Screen.height;
            if (!Mathf.Approximately(this.scale.x, 0f)) {
                if (b.min.x < clip.x - hx) return true;
                if (b.max.x > clip.x + hx) return true;
            }
            if (!Mathf.Approximately(this.scale.y, 0f)) {
                if (b.min.y < clip.y - hy) return true;
                if (b.max.y > clip.y + hy) return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Widget bounds are measured only after RepositionLine clears mCalculatedBounds; otherwise the
    /// cached mBounds is returned.
    /// </summary>
    Bounds realBounds {
        get {
            if (!mCalculatedBounds) {
                mCalculatedBounds = true;
                mBounds = NGUIMath.CalculateRelativeWidgetBounds2(mTrans, this);
            }
            return mBounds;
        }
    }

    Bounds virtualBounds {
        get {
            Bounds b = realBounds;
            Vector2 boundMin = b.min, boundMax = b.max;
            // Span of active lines, e.g. ActiveHead.idx 4 and ActiveTail.idx 12 give 9.
            int activeLineCount = ActiveHead == null || ActiveTail == null ? 0 : Mathf.Abs(ActiveTail.idx - ActiveHead.idx + 1);
            if (activeLineCount > 0) {
                // Average extent per line, at least one cell; e.g. 900 wide over 9 lines is 100,
                // so with lineCount 20, head 4 and tail 12, max.x grows by 700 and min.x shrinks
                // by 400.
                float bound = this.scale.x > 0 ? (boundMax.x - boundMin.x) / activeLineCount : (boundMax.y - boundMin.y) / activeLineCount;
                if (this.scale.x > 0) {
                    bound = bound > grid.cellWidth ? bound : grid.cellWidth;
                    boundMax.x += (lineCount - 1 - ActiveTail.idx) * bound;
                    boundMin.x -= ActiveHead.idx * bound;
                } else if (this.scale.y > 0) {
                    bound = bound > grid.cellHeight ? bound : grid.cellHeight;
                    // Rows run downward, so lines before the head extend the top.
                    boundMax.y += ActiveHead.idx * bound;
                    boundMin.y -= (lineCount - 1 - ActiveTail.idx) * bound;
                }
            }
            b = new Bounds(boundMin, Vector3.zero);
            b.Encapsulate(boundMax);
            return b;
        }
    }

    /// <summary>
    /// Base dragging and restriction see the virtual bounds instead of the pool's real extent.
    /// </summary>
    public override Bounds bounds {
        get { return virtualBounds; }
    }

    public override void Start() {
		base.Start ();
        /* Init Grid and XSUIList */
        this.grid = GetComponentInChildren<UIGrid>();
        xslist = grid.GetComponent<XSUIList>();
        // Forced to at least 1 so dividing by maxPerLine can't divide by zero.
        grid.maxPerLine = grid.maxPerLine > 0 ? grid.maxPerLine : 1;
    }

    public override void Awake() {
        base.Awake();
    }

    /// <summary>
    /// Finds the virtual line at the edge being uncovered and recycles lines toward it when the
    /// pool doesn't already reach it.
    /// </summary>
    public override void UpdateList() {
        Vector3 offset = mTrans.localPosition - originLocalPosition;
        if (this.scale.x > 0) {
            if (mTrans.localPosition.x < previousLocalPosition.x) { /* offset.x is decreasing */
                // Line at the right edge of the view; e.g. offset -450, clip width 400 and scaled
                // cell 100 give 8, so with Tail.idx 8 one head line moves behind it.
                int newHead = (int)((Mathf.Abs(offset.x) + panel.clipRange.z) / (grid.cellWidth * grid.transform.localScale.x));
                newHead = Mathf.Clamp(newHead, 0, lineCount - 1 >= 0 ? lineCount - 1 : 0);
                if (Tail != null && Tail.idx < lineCount - 1 && newHead >= Tail.idx)
                    HeadToTail(newHead);
            }
            else { /* offset.x is increasing */
                // Line at the left edge of the view; when it is at or before Head.idx, tail lines
                // move in front.
                int newTail = (int)(Mathf.Abs(offset.x) / (grid.cellWidth * grid.transform.localScale.x));
                newTail = Mathf.Clamp(newTail, 0, lineCount-1>=0? lineCount-1:0);
                if (Head != null && Head.idx > 0 && newTail <= Head.idx)
                    TailToHead(newTail);
            }
        }
        else if (this.scale.y > 0) {
            // Content moving up uncovers later rows.
            if (mTrans.localPosition.y > previousLocalPosition.y) { /* offset.y is decreasing */
                int newHead = (int)((Mathf.Abs(offset.y) + panel.clipRange.w) / (grid.cellHeight * grid.transform.localScale.y));
                newHead = Mathf.Clamp(newHead, 0, lineCount - 1 >= 0 ? lineCount - 1 : 0);
                if (Tail != null && Tail.idx < lineCount - 1 && newHead >= Tail.idx)
                    HeadToTail(newHead);
            }
            else { /* offset.y is increasing */
                int newTail = (int)((offset.y) / (grid.cellHeight * grid.transform.localScale.y));
                newTail = Mathf.Clamp(newTail, 0, lineCount-1 >= 0? lineCount-1:0);
                if (Head != null && Head.idx > 0 && newTail <= Head.idx)
                    TailToHead(newTail);
            }
        }
        // Stored after recycling so the next call compares against this frame's position.
        previousLocalPosition = mTrans.localPosition;
    }

    public override void MoveRelative(Vector3 relative) {
        // Each base movement is followed by recycling so the pool follows the view.
        base.MoveRelative(relative);
        UpdateList();
    }

    public override void MoveToPos(Vector3 pos, Vector2 clipRange) {
        base.MoveToPos(pos, clipRange);
        UpdateList();
    }

    /// <summary>
    /// x and y are fractions across the virtual bounds, with y = 0 at the top.
    /// </summary>
    public override void SetDragAmount(float x, float y, bool updateScrollbars) {
        DisableSpring();

        Bounds b = bounds;
        Vector3 bmax = b.max;
        Vector3 bmin = b.min;
        // Zero width or height, for example before anything is built, leaves the panel unchanged.
        if (bmin.x == bmax.x || bmin.y == bmax.y) return;

        Vector4 clip = mPanel.clipRange;
        float hw = clip.z * 0.5f;
        float hh = clip.w * 0.5f;
        float left = bmin.x + hw;
        float right = bmax.x - hw;
        float bottom = bmin.y + hh;
        float top = bmax.y - hh;

        if (mPanel.clipping == UIDrawCall.Clipping.SoftClip) {
            left -= mPanel.clipSoftness.x;
            right += mPanel.clipSoftness.x;
            bottom -= mPanel.clipSoftness.y;
            top += mPanel.clipSoftness.y;
        }

        float cx = Mathf.Lerp(left, right, x);
        float cy = Mathf.Lerp(top, bottom, y);
        
        // When not driven by scrollbars, the transform moves by the distance the clip centre
        // shifts, then lines are recycled before the clip centre is updated.
        if (!updateScrollbars) {
            Vector3 v = mTrans.localPosition;
            if (this.scale.x != 0) v.x += clip.x - cx;
            if (this.scale.y != 0) v.y += clip.y - cy;
            mTrans.localPosition = v;

            UpdateList();
        }
        
        clip.x = cx;
        clip.y = cy;
        mPanel.clipRange = clip;

        if (updateScrollbars) UpdateScrollbars(false);
    }

    /// <summary>
    /// The first successful call finds the grid and XSUIList (inactive ones included), records
    /// originLocalPosition and builds the pool. It returns without building if either is missing.
    /// Later calls keep the pool and only replace the count, callbacks and data before redrawing.
    /// </summary>
    public void BuildInventory(int count, callbackRefresh onRefresh = null, GameObject listener = null, restrictFunction onRestrict = null, System.Object data = null) {
        if(isBuildedInventory){
            realCount = count;
            lineCount = realCount / grid.maxPerLine;
            if (realCount % grid.maxPerLine != 0) lineCount++;
            
            this.onRefresh = onRefresh;
            this.onRestrict = onRestrict;

            // The same payload is written to every line.
            for(int i=0,imax=list.Count; i<imax; i++){
                list[i].data = data;
            }

            RepositionList();
            grid.skipReposition = true;
            return;
        }

        mTrans = transform;
        mPanel = GetComponent<UIPanel>();
        /* Init Grid and XSUIList */
        originLocalPosition = mTrans.localPosition;
        
        var grids = GetComponentsInChildren<UIGrid>(true);
        grid = grids.Length <= 0 ? null : grids[0];
        var xslists = grid == null ? new XSUIList[0] : grid.GetComponentsInChildren<XSUIList>(true);
        xslist = xslists.Length <= 0 ? null : xslists[0];
        if (grid == null || xslist == null)
            return;

        grid.maxPerLine = grid.maxPerLine > 0 ? grid.maxPerLine : 1;
        this.onRefresh = onRefresh;
        this.onRestrict = onRestrict;
        realCount = count;
        lineCount = realCount / grid.maxPerLine;
        if (realCount % grid.maxPerLine != 0) lineCount++;

        // Existing items are removed before the pool is created.
        xslist.ClearItems();
        list.Clear();
        /* Build 9 lines to cater for the need */
        for (int i = 0, imax = Line.availableCount; i < imax; i++) {
            Line line = new Line();
            line.go = new GameObject[grid.maxPerLine];
            for (int j = 0; j < line.go.Length; j++) {
                // Item events go to listener, or to this panel's GameObject when none is given.
                line.go[j] = xslist.AddItem("item", listener != null ? listener : gameObject);
            }

            line.idx = i;
            line.data = data;
            list.Add(line);
        }
        
        RepositionList();
        grid.skipReposition = true;
        isBuildedInventory = true;
    }

    /// <summary>
    /// Moves lines from the front of the pool to after Tail. A jump larger than the pool skips
    /// ahead, so the moved lines end at idx; e.g. pool 0..8, idx 19 gives overlap 11, limit 9,
    /// nextIdx 11, and the lines become 11..19.
    /// </summary>
    void HeadToTail(int idx) {
        // When idx equals Tail.idx and the tail isn't the last line, exactly one line moves.
        int overlap = Tail.idx < lineCount - 1 && Tail.idx == idx ? 1 : idx - Tail.idx;
        int limit = overlap > list.Count ? list.Count : overlap;
        int nextIdx = Tail.idx + 1 + (overlap <= list.Count ? 0 : overlap - list.Count);
        for (int i = 0; i < limit; i++) {
            list[i].idx = nextIdx + i;
            // Kept within 0 to max(lineCount, pool size) - 1.
            list[i].idx = Mathf.Clamp(list[i].idx, 0, lineCount >= list.Count ? lineCount-1 : list.Count-1);
            RepositionLine(list[i]);
        }
        list.Sort((Line x, Line y) => { return x.idx - y.idx; });
    }

    /// <summary>
    /// Mirror of HeadToTail that fills downward from Head.idx - 1; e.g. pool 20..28 with idx 2
    /// gives overlap 18, nextIdx 10, and the last nine lines become 10 down to 2.
    /// </summary>
    void TailToHead(int idx) {
        int overlap = Head.idx > 0 && Head.idx == idx ? 1 : Head.idx - idx;
        int limit = overlap > list.Count ? list.Count : overlap;
        int nextIdx = Head.idx - 1 - (overlap <= list.Count ? 0 : overlap - list.Count);
        for (int i = list.Count - limit; i < list.Count; i++) {
            list[i].idx = nextIdx - (i - (list.Count - limit));
            list[i].idx = Mathf.Clamp(list[i].idx, 0, (lineCount >= list.Count ? lineCount-1 : list.Count-1));
            RepositionLine(list[i]);
        }
        list.Sort((Line x, Line y) => { return x.idx - y.idx; });
    }

    /// <summary>
    /// Places a horizontal line as a column at cellWidth * idx, with its items stacked downward,
    /// and a vertical line as a row at -cellHeight * idx. It then refreshes the line's content and
    /// invalidates the cached bounds.
    /// </summary>
    void RepositionLine(Line line) {
        for (int i = 0; i < line.go.Length; i++) {
            Vector3 v = line.go[i].transform.localPosition;
            if (this.scale.x > 0) {
                v.x = grid.cellWidth * line.idx;
                v.y = -grid.cellHeight * i;
            }
            else if (this.scale.y > 0) {
                v.x = grid.cellWidth * i;
                v.y = -grid.cellHeight * line.idx;
            }
            line.go[i].transform.localPosition = v;
        }
        
        if (onRefresh != null)
            onRefresh(line);
        mCalculatedBounds = false;
    }

    /// <summary>
    /// First visible line index, found from the distance scrolled past the origin; scrolling back
    /// past the origin counts as 0.
    /// </summary>
    public override int GetStartIndex(bool adjustItemCenter) {
        /* consider as only one panel inside the XSUIList ! */
        int idx = 0;
        if (scale.x > 0) {
            Vector3 offset = mTrans.localPosition - originLocalPosition;
            if (adjustItemCenter) {
                // The offset is negative when scrolled, so subtracting half a cell advances the
                // index once half a line has passed; e.g. offset -60 with cell 100 gives 1.
                offset.x -= grid.cellWidth * grid.transform.localScale.x * 0.5f;
            }
            if (mTrans.localPosition.x > originLocalPosition.x) {
                offset.x = 0;
            }

            idx = (int)(Mathf.Abs(offset.x) / (grid.cellWidth * grid.transform.localScale.x));

        } else if (scale.y > 0) {

            Vector3 offset = mTrans.localPosition - originLocalPosition;
            if (mTrans.localPosition.y < originLocalPosition.y) {
                offset.y = 0;
            }

            idx = (int)(Mathf.Abs(offset.y) / (grid.cellHeight * grid.transform.localScale.y));
        }

        return idx;

    }

    /// <summary>
    /// Same calculation widened by the clip size, giving the line at the far edge; e.g. offset -450
    /// and clip 400 give 8 with cell 100.
    /// </summary>
    public int GetLastIndex(bool adjustItemCenter = false) {
        int idx = 0;
        if (scale.x > 0) {
            Vector3 offset = mTrans.localPosition - originLocalPosition;
            if (adjustItemCenter) {
                offset.x -= grid.cellWidth * grid.transform.localScale.x * 0.5f;
            }
            if (mTrans.localPosition.x > originLocalPosition.x) {
                offset.x = 0;
            }
            offset.x -= panel.clipRange.z;

            idx = (int)(Mathf.Abs(offset.x) / (grid.cellWidth * grid.transform.localScale.x));

        } else if (scale.y > 0) {

            Vector3 offset = mTrans.localPosition - originLocalPosition;
            if (mTrans.localPosition.y < originLocalPosition.y) {
                offset.y = 0;
            }
            offset.y += panel.clipRange.w;

            idx = (int)(Mathf.Abs(offset.y) / (grid.cellHeight * grid.transform.localScale.y));
        }

        return idx;
    }

    /// <summary>
    /// Positions every pool line, then restricts the panel either through onRestrict or through
    /// RestrictWithinBounds.
    /// </summary>
    public void RepositionList() {
        for (int i = 0; i < list.Count; i++) {
            RepositionLine(list[i]);
        }

        /* It looks like mPanel.ConstrainTargetToBounds will not calculate overall bounds, so call RestrictWithinBounds */
        if (onRestrict != null)
            onRestrict();
        else {
            if (gameObject.activeInHierarchy) {
                // Deferred one frame by coroutine name, which must match callRestrictWithinBounds.
                StartCoroutine("callRestrictWithinBounds");
            }
            else {
                // An inactive object can't start coroutines, so this restricts at once and marks
                // the bounds as calculated so realBounds returns the cached mBounds.
                mCalculatedBounds = true;
                RestrictWithinBounds(false);
            }
        }
    }

    IEnumerator callRestrictWithinBounds() {
        yield return null;
        RestrictWithinBounds(false);
    }

    /// <summary>
    /// Re-runs onRefresh on every line without moving any, then restricts the same way; it does
    /// nothing when onRefresh is null.
    /// </summary>
    public void callRegisteredFuntion() {
        if (onRefresh != null) {
            for (int i = 0; i < list.Count; i++) {
                onRefresh(list[i]);
            }
            if (onRestrict != null)
                onRestrict();
            else {
                if (gameObject.activeInHierarchy) {
                    StartCoroutine("callRestrictWithinBounds");
                }
                else {
                    RestrictWithinBounds(false);
                }
            }
        }
    }

    /// <summary>
    /// Empties the items and the pool and has XSUIList call RepositionList on its LateUpdate.
    /// isBuildedInventory stays true, so a later BuildInventory call takes the update path and
    /// doesn't recreate lines.
    /// </summary>
    public void Clear() {
        grid = GetComponentInChildren<UIGrid>();
        xslist = grid.GetComponent<XSUIList>();
        xslist.ClearItems();
        list.Clear();
        xslist.repositionOnLateUpdate = true;
        xslist.repositionCallback = new XSUIList.CallbackType(this.RepositionList);
    }

    /// <summary>
    /// Jumps without a spring so that line index sits at the start. For example, cell 100 at scale
    /// 1 with index 5 moves x by -500 and clip.x by +500, so the clipped area stays put. UpdateList
    /// then recycles up to the whole pool in one step.
    /// </summary>
    public void ResetPosition_V2(int index = 0) {
        if (grid == null) return;
        SpringPanel springPanel = gameObject.GetComponent<SpringPanel>();
        if (springPanel != null)
            springPanel.enabled = false;

        Vector3 offset = Vector3.zero;
        if (scale.x > 0) {
            offset = new Vector3(grid.cellWidth * grid.transform.localScale.x * index * -1, 0, 0);
        }
        else if (scale.y > 0) {
            offset = new Vector3(0, grid.cellHeight * grid.transform.localScale.y * index, 0);
        }

        mTrans.localPosition = originLocalPosition + offset;

        Vector4 clipRange = mPanel.clipRange;
        clipRange.x = originClipRange.x - offset.x;
        clipRange.y = originClipRange.y - offset.y;
        mPanel.clipRange = clipRange;
        
        UpdateScrollbars(false);
        UpdateList();

        XSUICenterOnChild center = gameObject.GetComponentInChildren<XSUICenterOnChild>();
        if (center != null)
            center.Recenter();
        UICenterOnChild center2 = gameObject.GetComponentInChildren<UICenterOnChild>();
        if (center2 != null)
            center2.Recenter();

        // An index outside the item range is pulled back within bounds.
        if (index < 0 || index >= realCount)
            RestrictWithinBounds(false);
    }
}
