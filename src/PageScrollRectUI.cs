/*
 * Turns a ScrollRect into a horizontal pager of numPages evenly spaced pages. A drag that passes
 * IsDragValid moves the target normalizedPos by one page, and Update eases
 * horizontalNormalizedPosition toward that target every frame. ScrollTo and LockToPage set the
 * target directly. A release with almost no movement counts as a tap and clicks the current page's
 * play button, fetched from the main menu in Start. currentPage and the dot toggles follow page
 * changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PageScrollRectUI : ScrollRect
{
    [Space(10)]
    public bool enablePaging = true;

	public Canvas canvas;
	public float childWidth;
    public int numPages;
    public Toggle[] scrollDotsToggle;

    /// <summary>
    /// Set by LockToPage and never cleared here; while set, drags and ScrollTo are ignored.
    /// </summary>
    bool bLocked = false;

    // Currently dragging
    bool dragging = false;

    Vector2 initialPos = Vector2.zero;
    Vector2 currentPos = Vector2.zero;

    // Stores the track position for where each page should be
    float normalizedPos = 0;
    /// <summary>
    /// Normalized gap between neighbouring pages, 1/(numPages-1): three pages give 0.5, placing
    /// pages at 0, 0.5 and 1. With one page it stays 1.
    /// </summary>
    float pageMultiplier = 1f;

    // Magic values that work 
    float tapThreshold = 1f;

    HorizontalLayoutGroup horizontalLayout;
    RectTransform canvasRectTransform;

    public int currentPage;

    /// <summary>
    /// Time since level load at which the current drag expires, one tapThreshold second after it
    /// began.
    /// </summary>
    float tapTimer;

    /// <summary>
    /// Becomes true once a drag passes IsDragValid; it separates a swipe from a tap and lets later
    /// drag events skip the distance check.
    /// </summary>
    bool moved = false;

    Button[] playButtons;

    protected override void Start()
    {
        // Outside play mode all setup, base.Start included, is skipped.
        if (Application.isPlaying)
        {
            base.Start();

            if (content != null)
            {
                // Find the horizontal layout group 
                horizontalLayout = content.GetComponent<HorizontalLayoutGroup>();
            }
            // otherwise search in children
            if (horizontalLayout == null)
            {
                horizontalLayout = GetComponentInChildren<HorizontalLayoutGroup>();
            }
            if (horizontalLayout != null)
            {
                CalculateLayoutBounds();
            }

            if (scrollDotsToggle != null && scrollDotsToggle.Length != numPages)
                Debug.LogError("the number of pages and dots do not match");

            if ((numPages - 1) != 0)
            {
                pageMultiplier = 1f / (numPages - 1);
            }
            // Starts on the first page; normalizedPos also starts at 0, so Update keeps it there.
            horizontalNormalizedPosition = 0;

            if (Singleton<MainUIInterfaceManager>.Instance && Singleton<MainUIInterfaceManager>.Instance.mainMenuUIScript != null)
            {
                playButtons = Singleton<MainUIInterfaceManager>.Instance.mainMenuUIScript.playButtons;
            }
        }
	}

	void Update()
	{
        // Account for OnEndDrag not being called properly in mobile
        if (dragging && tapTimer < Time.timeSinceLevelLoad)
        {
            // After tapThreshold seconds the drag is dropped: later OnDrag and OnEndDrag calls
            // return early and Update eases the track back to normalizedPos.
            dragging = false;
            tapTimer = 0f;
        }

        // Handle the automatic movement of the track
        if (enablePaging && !dragging)
        {
            // At 60 fps the factor is about 0.167, closing roughly a sixth of the gap per frame;
            // within 0.001 it snaps exactly onto the target.
            horizontalNormalizedPosition = Mathf.Lerp(horizontalNormalizedPosition, normalizedPos, Time.deltaTime * 10f);
            if (Mathf.Abs(horizontalNormalizedPosition - normalizedPos) <= 0.001f)
            {
                horizontalNormalizedPosition = normalizedPos;
            }
        }
	}

    /// <summary>
    /// base.LateUpdate is not called, so ScrollRect's own velocity and elastic movement do not run;
    /// Update alone moves the track.
    /// </summary>
    protected override void LateUpdate()
    {
    }

    #region Private Methods

    /// <summary>
    /// Pads the layout so the first and last child can sit at the canvas centre: each side gets
    /// half of canvas width minus child width, e.g. (1080 - 600) * 0.5 = 240. childWidth falls back
    /// to the first LayoutElement's preferredWidth; with no canvas, no RectTransform or a zero
    /// width, nothing changes.
    /// </summary>
    void CalculateLayoutBounds()
	{
		if (canvas == null)
		{
			canvas = horizontalLayout.transform.root.GetComponent<Canvas> ();
		}
		if (canvas == null) {
			return;
		}

		canvasRectTransform = canvas.GetComponent<RectTransform>();
		if (canvasRectTransform  == null) {
			return;
		}

		if (childWidth == 0) 
		{
			var layoutElement = horizontalLayout.GetComponentInChildren<LayoutElement>();
			if (layoutElement)
			{
				childWidth = layoutElement.preferredWidth;
			}
        }

		if (childWidth == 0) return;

		var size = (int)((canvasRectTransform.rect.width - childWidth) * 0.5f);

		// Add padding to start and end of the layout
		horizontalLayout.padding.left = size;
		horizontalLayout.padding.right = size;
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);

        // pressPosition is where the touch began, so direction and distance are measured from the
        // press rather than from where dragging was recognised.
        initialPos = eventData.pressPosition;
        currentPos = initialPos;
        dragging = true;

        moved = false;

        // Use a timer for devices where OnEndDrag might not be called
        tapTimer = Time.timeSinceLevelLoad + tapThreshold; 
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (!dragging || bLocked)
            return;

        // With both axes enabled no check is made; otherwise the drag must follow the single
        // enabled axis.
        var horizDragging = horizontal && vertical;
        if (horizDragging == false)
        {
            if (IsDragValid(horizontal ? horizontal : vertical, eventData.position) == false)
                return;
        }

        moved = true;

        base.OnDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (!dragging || !enablePaging || bLocked)
            return;

        base.OnEndDrag(eventData);

        // Halts ScrollRect's own velocity so only the paging target moves the track.
        StopMovement();

        currentPos = eventData.position;

        if (horizontal)
        {
            if (IsDragValid(horizontal, eventData.position))
            {
                if (Singleton<AudioManagerUI>.Instance != null) AudioManagerUI.PlaySfx(SfxType.MenuSwipe);

                // A leftward drag (negative xDist) advances. Example: three pages, page 0 at 0, a
                // left swipe gives normalizedPos 0.5 and currentPage 1; both are clamped at the
                // ends.
                var xDist = currentPos.x - initialPos.x;

                normalizedPos = normalizedPos - (pageMultiplier * Mathf.Sign(xDist));
                normalizedPos = Mathf.Clamp01(normalizedPos);

                currentPage = currentPage - (int)Mathf.Sign(xDist);
                currentPage = Mathf.Clamp(currentPage, 0, numPages - 1);
                if (scrollDotsToggle != null && currentPage >= 0 && currentPage < scrollDotsToggle.Length)
                {
                    if(scrollDotsToggle[currentPage] != null && !scrollDotsToggle[currentPage].isOn) scrollDotsToggle[currentPage].isOn = true;
                }
            }
            else if (!moved)
            {
                // A release with no recognised movement, within 2.5% of the screen width of the
                // press, is a tap that clicks the current page's play button if it exists and is
                // interactable.
                if (IsDistanceValid(initialPos, eventData.position) == false && playButtons != null && playButtons.Length > 0 && currentPage < playButtons.Length && playButtons[currentPage] != null && playButtons[currentPage].IsInteractable())
                {
                    playButtons[currentPage].onClick.Invoke();
                }
            }
        }

        dragging = false;
    }
    #endregion
    /// <summary>
    /// Jumps to the page's position without easing and freezes paging: bLocked blocks drags and
    /// ScrollTo, enablePaging false stops Update moving the track, and the dots are hidden.
    /// </summary>
    public void LockToPage(int page)
    {
        var diff = currentPage - page;
        normalizedPos = normalizedPos - (pageMultiplier * diff);
        normalizedPos = Mathf.Clamp01(normalizedPos);

        currentPage = page - 1;
        horizontalNormalizedPosition = normalizedPos;

        bLocked = true;
        enablePaging = false;

        if (scrollDotsToggle != null)
        {
            foreach (Toggle toggle in scrollDotsToggle)
            {
                toggle.gameObject.SetActive(false);
            }
        }
    }

    public void ScrollTo(int page)
    {
        if (page < 0 || bLocked)
            return;

        // side only decides whether the swipe sound plays; the position moves by the full page
        // difference.
        float side = 0;
        if (currentPage > page)
        {
            side = 1;
        }
        else if (currentPage < page)
        {
            side = -1;
        }
        if (side != 0)
        {
            if (Singleton<AudioManagerUI>.Instance != null) AudioManagerUI.PlaySfx(SfxType.MenuSwipe);
        }

        // Example: three pages, page 0 to page 2 gives diff -2 and normalizedPos 0 + 0.5 * 2 = 1.
        var diff = currentPage - page;
        normalizedPos = normalizedPos - (pageMultiplier * diff);
        normalizedPos = Mathf.Clamp01(normalizedPos);

        currentPage = page;

        if (scrollDotsToggle != null)
        {
            scrollDotsToggle[0].isOn = false;
            scrollDotsToggle[1].isOn = false;
            scrollDotsToggle[2].isOn = false;

            if(currentPage >= 0 && currentPage < scrollDotsToggle.Length)
            {
                scrollDotsToggle[currentPage].isOn = true;
            }
        }
    }

    /// <summary>
    /// Accepts a drag within about 22 degrees of the given axis in either direction, since |dot|
    /// must be at least 0.925. Until moved is set the drag must also exceed 2.5% of the screen
    /// width; afterwards direction alone decides.
    /// </summary>
    bool IsDragValid(bool isHorizontal, Vector2 pos)
	{
        bool result = false;

        var dir = (pos - initialPos).normalized;
        Vector2 dirCompare = Vector2.zero;

        if (isHorizontal)
        {
            dirCompare = Vector2.right;
        }
        else
        {
            dirCompare = Vector2.up;
        }

        var dot = Vector2.Dot(dir, dirCompare);

        // Get just the left to right delta of the user's input
        if (Mathf.Abs(Mathf.Abs(dot) - 1f) <= 0.075f)
        {
			result = true;
        }

        bool dist = false;
        if (result)
        {
            dist = IsDistanceValid(initialPos, pos);
        }
        dist |= moved;

        return result && dist;
    }

    bool IsDistanceValid(Vector2 pos1, Vector2 pos2)
    {
        // Example: a 1920-pixel-wide screen gives a threshold of 48 pixels.
        return (Vector2.Distance(pos1, pos2) > (Screen.width * 0.025f));
    }
}
