/*
 * Binds a list of items of type T to a UI list element and treats the item at the list's scroll
 * index as the selection. Initialize stores the items and sizes the list with padding rows at both
 * ends. Activate adds a UIMomentumScroller to the owner object and refreshes every row. List
 * events arrive in ScrollListUpdatedCallback, which fills rows through UpdateElement, reports
 * scroll start and stop, handles clicks on the item at the scroll index, and passes index changes
 * to ChangeSelection. In comparison mode, scrolling changes only a comparison item until Select or
 * an Activate call confirms it; Cleanup or Deactivate removes the scroller and clears the
 * initialized state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// UI scroll interface.
/// </summary>
public class UIScrollInterface<T>
{
    /// <summary>
    /// Static fields of a generic class exist once per closed type, so each T numbers its instances
    /// separately, starting from 0.
    /// </summary>
    public static int nextId = 0;


    private bool isInitialized;
    private bool isActivating;
    private List<T> theItems;
    private UIElement theScrollList;
    private UIElement selectedElement;
    private UIElement comparisonElement;
    private GameObject owner;
    private UIMomentumScroller momentumScroller;
    private int listPadding;
    private bool isComparisonList;
    private bool usePageScrollMode;

    private T selectedItem;
    private T comparisonItem;
    internal int id = -1;
    internal bool isClickToSelectEnabled = true;

    /// <summary>
    /// Item index at the current scroll position, clamped to at least 0 by UpdateScrollIndex. It
    /// indexes theItems directly, without the padding rows.
    /// </summary>
    internal int     scrollIndex;

    internal bool   isMoving;

    public delegate void VoidDelegate();

    public delegate void ElementAndObjDelegate(UIElement element, T obj);

    public delegate void ObjAndObjDelegate(T objA, T objB);

    public event VoidDelegate ElementClicked;

    public event VoidDelegate ScrollStarted;

    public event VoidDelegate ScrollStopped;

    public event ElementAndObjDelegate UpdateElement;

    public event ElementAndObjDelegate ItemViewed;

    public event ElementAndObjDelegate ItemSelected;

    public event ElementAndObjDelegate ItemClicked;

    public event ObjAndObjDelegate ComparingItems;

    public event ElementAndObjDelegate ItemDeselected;

    public UIScrollInterface()
    {
        id = nextId;
        nextId++;
    }

    public void Initialize(GameObject o, UIElement listElement, T[] items, int padding, bool isComparison)
    {
        Initialize(o, listElement, items, padding, isComparison, false);
    }

    public void Initialize(GameObject o, UIElement listElement, T[] items, int padding, bool isComparison, bool pageScroll)
    {
        // Reinitializing first runs Cleanup, which clears isInitialized, so the list setup below
        // runs on every call. The items are copied into a new list, so later changes to the
        // caller's array do not reach it.
        if (isInitialized) Cleanup();

        // init our member variables
        theItems = new List<T>(items);
        owner = o;
        usePageScrollMode = pageScroll;
        listPadding = padding;
        isComparisonList = isComparison;

        // init the new list
        if (!isInitialized)
        {
            // Padding adds empty rows at both ends: 5 items with padding 2 make 9 rows, and rows
            // 0, 1, 7 and 8 show default(T).
            theScrollList = listElement;
            theScrollList.layerFlags |= UIelementLayerFlags.manualScrollHandling;
            theScrollList.UpdateList(items.Length + padding * 2);
            theScrollList.analyzeThis = true;
            theScrollList.AddCallback(ScrollListUpdatedCallback);
        }

        isInitialized = true;
    }

    public void Cleanup()
    {
        if (owner != null && momentumScroller != null)
        {
            GameObject.Destroy(momentumScroller);
            momentumScroller = null;
        }

        isInitialized = false;
        isActivating = false;
    }

    public void Deactivate()
    {
        Cleanup();
    }

    /// <summary>
    /// Requires the list rows to exist already; otherwise it logs an error and returns.
    /// </summary>
    public void Activate()
    {
        isActivating = true;
        if (theScrollList.listInfo == null || theScrollList.listInfo.listelems == null ||
            theScrollList.listInfo.listelems.Length == 0)
        {
            Util.DebugLogError(owner.transform.name + " => UIScrollInterface is trying to access a list that does not exist! " +
                theScrollList.name + " must be a list!");
            return;
        }
        SetupMomentumScroller();
        // Re-announces the current state: a comparison that differs from the selection goes to
        // ComparingItems, and when the two are equal the selection goes to ItemSelected.
        if (isComparisonList && !object.Equals(comparisonItem, selectedItem)) 
			if (ComparingItems != null)
                ComparingItems(selectedItem, comparisonItem);
        if (object.Equals(comparisonItem, selectedItem))
            if (ItemSelected != null)
                ItemSelected(selectedElement, selectedItem);
        // update the existing list
        ForceListUpdate();
        isActivating = false;
    }

    /// <summary>
    /// Ignores default(T). Picks the first non-null row with (listIndex + 1) × 2 ≥ row count (in 5
    /// rows, listIndex 2 or above), scrolls to the item's index and selects it. An item missing
    /// from the list has index −1, which UpdateScrollIndex clamps to 0, so the first item is
    /// selected.
    /// </summary>
    public void Activate(T selectThisItem)
    {
        if (object.Equals(selectThisItem, default(T))) return;
        isActivating = true;
        if (theScrollList.listInfo == null || theScrollList.listInfo.listelems == null ||
            theScrollList.listInfo.listelems.Length == 0)
        {
            Util.DebugLogError(owner.transform.name + " => UIScrollInterface is trying to access a list that does not exist! " +
                theScrollList.name + " must be a list!");
            return;
        }
        SetupMomentumScroller();
        int itemIndex = theItems.IndexOf(selectThisItem);
        for (int j = 0; j < theScrollList.listInfo.listelems.Length; ++j)
        {
            UIElement elem = theScrollList.listInfo.listelems[j];
            if (elem == null) continue;
            if (((elem.listIndex + 1) * 2) >= theScrollList.listInfo.listelems.Length)
            {
                selectedElement = elem;
                selectedItem = selectThisItem;
                comparisonItem = selectedItem;
                theScrollList.listInfo.listscrollindex = itemIndex;
                theScrollList.ScrollListTo(itemIndex);
                UpdateScrollIndex();
                ChangeSelection(elem, true);
                break;
            }
        }

        // update the existing list
        ForceListUpdate();
        isActivating = false;
    }

    /// <summary>
    /// Added at most once per owner until Cleanup. Its damping, bump speed and restore factor are
    /// set higher than the scroller's own defaults.
    /// </summary>
    private void SetupMomentumScroller()
    {
        // init our cool scrolling - only if we didn't before
        if (owner != null && momentumScroller == null)
        {
            momentumScroller = (UIMomentumScroller)owner.AddComponent(typeof(UIMomentumScroller));
            momentumScroller.usePageScrollMode = usePageScrollMode;
            momentumScroller.elementToWatch = theScrollList.name;
            momentumScroller.damping = 1.5f;
            momentumScroller.minimumBumpSpeed = 1.5f;
            momentumScroller.restoreSpeedFactor = 8f;
        }
    }

    public T GetSelection()
    {
        return selectedItem;
    }

    public T GetComparison()
    {
        return comparisonItem;
    }

    /// <summary>
    /// Sends ListChanged to every row so UpdateElement redraws them all.
    /// </summary>
    private void ForceListUpdate()
    {
        for (int j = 0; j < theScrollList.listInfo.listelems.Length; ++j)
            ScrollListUpdatedCallback(theScrollList.listInfo.listelems[j], UIEvent.ListChanged);
    }

    /// <summary>
    /// Confirms the item at scrollIndex as the selection, recording the comparison row or the
    /// selected row as its element.
    /// </summary>
    public void Select()
    {
        if (isComparisonList)
        {
            ChangeSelection(comparisonElement, true);
        }
        else
        {
            ChangeSelection(selectedElement, true);
        }
    }

    private void UpdateScrollIndex()
    {
        scrollIndex = theScrollList.listInfo.listscrollindex;
        if (scrollIndex < 0)
        {
            scrollIndex = 0;
        }
    }

    /// <summary>
    /// Returning true consumes the event so the list's own handling is skipped; returning false
    /// leaves the event to the list.
    /// </summary>
    private bool ScrollListUpdatedCallback(UIElement element, UIEvent ev)
    {
        if (ev == UIEvent.MomentumScrollStarted)
        {
            UpdateScrollIndex();
            isMoving = true;
            if (ScrollStarted != null)
            {
                ScrollStarted();
            }
        }
        else if (ev == UIEvent.MomentumScrollSettled)
        {
            UpdateScrollIndex();
            isMoving = false;
            if (ScrollStopped != null)
            {
                ScrollStopped();
            }
            // In comparison mode, the item the list comes to rest on becomes the comparison item;
            // the selection is unchanged.
            if (isComparisonList)
            {
                ChangeSelection(element, false);
            }
        }
        else if (ev == UIEvent.Clicked && isClickToSelectEnabled)
        {
            UpdateScrollIndex();
            // A click counts only on the row of the item at the scroll index, and only when no
            // drag is active. With padding 2 and scrollIndex 3, that is row 5.
            if (!UISystem.instance.mouseDragActive && element.listIndex - listPadding == scrollIndex && ElementClicked != null)
            {
                ElementClicked();
            }
            return true;
        }
        else if (ev == UIEvent.ListChanged)
        {
            UpdateScrollIndex();
            element.isInteractive = true;
            element.isScrollbar = true;
            if (UpdateElement != null)
            {
                // Padding rows and rows past the last item receive default(T).
                if (element.listIndex < listPadding || element.listIndex >= (listPadding + theItems.Count))
                {
                    UpdateElement(element, default(T));
                }
                else
                {
                    UpdateElement(element, theItems[element.listIndex - listPadding]);
                }
            }
            return true; //consume event since custom logic did update the element, contents will be erased by the next base-logic which is not applicable.
        }
        else if (ev == UIEvent.ListScrollIndexChanged)
        {
            UpdateScrollIndex();
            // Every scroll index change updates the selection or, in comparison mode, the
            // comparison item.
            ChangeSelection(element, false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Uses scrollIndex, not the element's row, to choose the item; element is only stored and
    /// passed to listeners. An out-of-range index is logged and clamped into 0 to Count − 1 before
    /// use.
    /// </summary>
    private void ChangeSelection(UIElement element, bool isSelected)
    {
        if (theItems == null)
        {
            Util.DebugLogError("theItems is null");
            return;
        }
        if (theItems.Count == 0)
        {
            Util.DebugLogError("theItems is empty");
            return;
        }
        if (scrollIndex > (theItems.Count - 1))
        {
            Util.DebugLogError("scrollIndex is too high " + scrollIndex + " " + theItems.Count);
            scrollIndex = (theItems.Count - 1);
        }
        if (scrollIndex < 0)
        {
            Util.DebugLogError("scrollIndex is less than zero " + scrollIndex);
            scrollIndex = 0;
        }
        // For a value-type T this test is always true. For reference types, a null item is skipped
        // without raising any event.
        if (theItems[scrollIndex] != null)
        {
            // Only a non-confirming change in comparison mode leaves selectedItem as it is.
            if (isComparisonList && !isSelected)
            {
                comparisonItem = theItems[scrollIndex];
                comparisonElement = element;
                if (ComparingItems != null)
                {
                    ComparingItems(selectedItem, comparisonItem);
                }
            }
            else
            {
                selectedItem = theItems[scrollIndex];
                selectedElement = element;
                comparisonItem = selectedItem;
                comparisonElement = element;
                if (ItemSelected != null)
                {
                    ItemSelected(selectedElement, selectedItem);
                }
                // Redraws every row after the selection changes.
                ForceListUpdate();
            }
			// ItemViewed is not raised while an Activate call is running.
			if (ItemViewed != null && !isActivating)
			{
				ItemViewed (element, theItems [scrollIndex]);
			}
        }
    }
}
