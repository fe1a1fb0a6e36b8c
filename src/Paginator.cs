/*
 * Pages through a list of IPageable items by keeping the start index of the current page;
 * GetCurrent returns up to pageSize items from that index. Moving forward or back shifts the index
 * by pageSize. When _enforceStaticPageIndexes is false, forward moves are clamped so that the last
 * page is a full window: with 10 items and a page size of 4, the starts go 0, 4, then 6 rather
 * than 8. Add keeps the current position, while Clear resets it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Paginator
{
    private int _pageSize;
    private bool _enforceStaticPageIndexes;

    private int _currentPageDataIndex;
    private int _currentPageDisplayNumber;

    private List<IPageable> _data = new List<IPageable>();

    public Paginator(int pageSize, bool enforceStaticPageIndexes, IEnumerable<IPageable> initialData = null)
    {
        _pageSize = pageSize;
        _enforceStaticPageIndexes = enforceStaticPageIndexes;

        if(initialData != null)
        {
            _data.AddRange(initialData);
        }
    }

    public int pageSize
    {
        get { return _pageSize; }
    }

    public int currentPageDisplayNumber
    {
        // Stored zero-based and exposed one-based.
        get { return _currentPageDisplayNumber + 1; }
    }

    public int total
    {
        get { return _data.Count; }
    }

    public void Clear()
    {
        _currentPageDisplayNumber = 0;
        _currentPageDataIndex = 0;
        _data.Clear();
    }

    public void Add(IPageable element)
    {
        _data.Add(element);
    }

    public void Add(IEnumerable<IPageable> elements)
    {
        _data.AddRange(elements);
    }

    public IEnumerable<IPageable> GetCurrent()
    {
        return _data.Skip(_currentPageDataIndex).Take(_pageSize);
    }

    public bool HasNextPage()
    {
        // True only while a full window still lies beyond the current one; e.g. with 10 items, a
        // page size of 4 and index 6, this is false.
        return _currentPageDataIndex < _data.Count - _pageSize;
    }

    public bool HasPreviousPage()
    {
        return _currentPageDataIndex > 0;
    }

    public bool TryNextPage()
    {
        // Only stops moves from an index already at or past Count, so with static indexes a move
        // from 8 with 10 items goes to 12 and yields an empty page; check HasNextPage first.
        if(_currentPageDataIndex >= _data.Count)
        {
            return false;
        }

        _currentPageDataIndex += _pageSize;
        // The display number is computed before clamping, so in the 10-item example the index is
        // clamped to 6 but the display number is still 3, matching the static page it replaces.
        UpdateDisplayNumber();

        if(!_enforceStaticPageIndexes)
        {
            var staticLimit = Mathf.Max(0, _data.Count - _pageSize);
            _currentPageDataIndex = Mathf.Min(_currentPageDataIndex, staticLimit);
        }

        return true;
    }

    public bool TryPreviousPage()
    {
        if(_currentPageDataIndex == 0)
        {
            return false;
        }

        _currentPageDataIndex -= _pageSize;
        _currentPageDataIndex = Mathf.Max(0, _currentPageDataIndex);

        UpdateDisplayNumber();

        return true;
    }

    private void UpdateDisplayNumber()
    {
        // Integer division; an unaligned index such as 2, reached by stepping back from 6, shows
        // as page 1.
        _currentPageDisplayNumber = _currentPageDataIndex / _pageSize;
    }
}
