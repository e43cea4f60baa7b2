/*
 * Virtualizes a long scroll list by splitting its items into grids of m_iGridItemsCount items and
 * creating only the grids near the view. Show creates a first grid: grid 0, or the grid that holds
 * the focused item. Each LateUpdate measures how far the panel has moved from its start. For every
 * existing grid close to the clip area, it asks CreateGrid for that grid's neighbours. CreateGrid
 * adds a grid only next to an existing one and places it one grid length away. It then destroys
 * grids that are m_iGridDestroyRange indices away from the new grid.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class UIScrollGridsView : MonoBehaviour {
	
public GameObject m_pItemPrefab; 
public GameObject m_pGridPrefab; 

[Serializable]
private class GridData
{
   public UIGrid grid;

   public Vector3 m_vPosition
   {
       get
       {
           return grid.gameObject.transform.localPosition;
       }

       set
       {
           grid.gameObject.transform.localPosition = value;
       }
   }
}
protected int _itemsCount = 0;
private Vector3 _startingPosition;
private float _clipRange;
private UIGrid _grid;
private UIPanel _panel;
private Transform _transform;
private int _gridItemsLen = 0;
private float _gridLen = 0.0f;
public int m_iGridItemsCount = 12; 
private Dictionary<int, GridData> _grids = new Dictionary<int, GridData>();
public int m_iGridCreateTreshold = 100; 
public int m_iGridDestroyRange = 2; 
private bool Horisontal = true;
bool firstGridExists = false; 
int _firstGridIndx = 0; 

Vector3 _vGridOffest;

void Awake()
{
    _transform = this.transform;

    UIDraggablePanel _draggablePanel = gameObject.GetComponent<UIDraggablePanel>();
    // A positive x drag scale means horizontal scrolling; otherwise the view is treated as
    // vertical.
    Horisontal = _draggablePanel.scale.x > 0;

    _panel = gameObject.GetComponent<UIPanel>();

    // The starting point is the panel's local position shifted by the clip centre; scroll distance
    // is measured from it.
    _startingPosition = this.transform.localPosition + new Vector3(_panel.clipRange.x, _panel.clipRange.y);

    // The clip size along the scroll axis: w is the clip height and z is the clip width.
    _clipRange = !Horisontal ? _panel.clipRange.w : _panel.clipRange.z;

    //calculate grid's size 
    _grid = m_pGridPrefab.GetComponent<UIGrid>();
    // Ceiling division gives the number of lines per grid. With 12 items and maxPerLine 5,
    // (12+4)/5 = 3 lines.
    if (_grid.maxPerLine != 0)
        _gridItemsLen = (m_iGridItemsCount + _grid.maxPerLine - 1) / _grid.maxPerLine;
    else
        _gridItemsLen = m_iGridItemsCount;
    // The grid length is lines times cell size along the scroll axis. For example, 3 lines of
    // 100-pixel cells give 300.
    _gridLen = _gridItemsLen * (!Horisontal ? _grid.cellHeight : _grid.cellWidth);
    //place grids next to each other so they can be moved in a right way 
    _vGridOffest = (!Horisontal) ? new Vector3(0, -_gridLen, 0) : new Vector3(_gridLen, 0, 0);
}

void LateUpdate()
{
    if (!Application.isPlaying)
        return;

    // Distance scrolled along the axis; the y difference is negated so the vertical case uses the
    // same sign convention as x.
    float _curPos = (Horisontal) ? (_transform.localPosition.x - _startingPosition.x) : -(_transform.localPosition.y - _startingPosition.y);  

    // Indices are collected first because CreateGrid adds and removes entries in _grids, which
    // must not change while its keys are being enumerated.
    List<int> _workList = new List<int>();
    foreach (int _gridIndx in _grids.Keys)
    {
        // Positions are computed relative to the first grid ever created, which sits at offset
        // zero.
        float _gridPos = _curPos + (_gridIndx - _firstGridIndx) * _gridLen;
        float _gridPosEnd = _gridPos + _gridLen;

        // The neighbour indices may be negative or already present; CreateGrid filters them out.
        if (_gridPos > -m_iGridCreateTreshold)
            _workList.Add(_gridIndx - 1);
        //Also check the bottom for grids 
        if (_gridPosEnd < m_iGridCreateTreshold + _clipRange)
             _workList.Add(_gridIndx + 1);
    }

    //Create all necessary grids
    foreach (int _workIndx in _workList)
        CreateGrid(_workIndx);
}

void CreateGrid(int indx)
{
    //Check for the indx of the grid. No grids below zero 
    //Check if available 
    if (indx >= 0 && !_grids.ContainsKey(indx) && (_grids.ContainsKey(indx - 1) || _grids.ContainsKey(indx + 1)))
    {
        //Create the grid
        GridData _grid = CreateGridGameObject(indx);
        // Null means the index starts past the last item.
        if (_grid == null)
            return;
        _grids.Add(indx, _grid);

        //Check if there is grid with index 
        if (_grids.ContainsKey(indx - 1))         
            _grid.m_vPosition = _grids[indx - 1].m_vPosition + _vGridOffest;
        else
            _grid.m_vPosition = _grids[indx + 1].m_vPosition - _vGridOffest;

        //Check for grids to delete 
        DestroyGrid(indx - m_iGridDestroyRange);
        DestroyGrid(indx + m_iGridDestroyRange);
    }
}

void DestroyGrid(int indx)
{
    if (_grids.ContainsKey(indx))
    {
        _grids[indx].grid.gameObject.SetActive(false);
        GameObject.Destroy(_grids[indx].grid.gameObject);
        _grids.Remove(indx);
    }
}

public void Show(int itemsCount)
{
    _itemsCount = itemsCount;
    GridData _grid = CreateGridGameObject(0);
    if(_grid!= null)
        _grids.Add(0, _grid);
}

public void Show(int itemsCount, int indexToFocusOn)
{
    // Integer division gives the grid holding the item; item 30 with 12 per grid is grid 2.
    int _gridIndex = indexToFocusOn / m_iGridItemsCount;
    _itemsCount = itemsCount;
    GridData _grid = CreateGridGameObject(_gridIndex);
    if (_grid != null)
        _grids.Add(_gridIndex, _grid);
}

GridData CreateGridGameObject(int gridIndx)
{
    int _startIndx = gridIndx * m_iGridItemsCount;
    int _endIndx = _startIndx + m_iGridItemsCount;
    // The last grid may be partial. With 30 items, grid 2 covers items 24 to 29, so 6 items.
    int _lastIndx = _itemsCount >= _endIndx ? _endIndx : _itemsCount;

    if (_startIndx >= _lastIndx)
        return null;

    GameObject gridObject = UIToolsInstantiate(m_pGridPrefab, this.gameObject);
    gridObject.name = "Grid " + gridIndx;
    UIGrid cGrid = gridObject.GetComponent<UIGrid>();

    for (int n = _startIndx; n < _lastIndx; n++)
        UIToolsInstantiate(m_pItemPrefab, gridObject);

    GridData _grid = new GridData();
    _grid.grid = cGrid;
    cGrid.Reposition();

    // Only the first grid created sets _firstGridIndx, the reference LateUpdate measures offsets
    // from.
    if (!firstGridExists)
    {
        firstGridExists = true;
        _firstGridIndx = gridIndx;
    }

    return _grid;
}

public static GameObject UIToolsInstantiate(GameObject prefab, GameObject parent)
{
    if (prefab != null)
    {
        GameObject go = GameObject.Instantiate(prefab) as GameObject;

        if (go != null)
        {
            if (parent != null) go.transform.parent = parent.transform;
            // The local position is copied from the prefab's world position, not its local one.
            go.transform.localPosition = prefab.transform.position;
            go.transform.localScale = new Vector3(1, 1, 1);

            return go;
        }
    }
    return null;
}
}
