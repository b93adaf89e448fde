/// <summary>
/// Where a UI icon's object is drawn among the screen's widgets.
/// </summary>
public enum RenderQueueModifierID
{
	FRONT
}

/// <summary>
/// How a UI icon's object passes its sprites' sort order on to the screen.
/// </summary>
public enum SortOrderTransferTypeID
{
	CollapseToZ,
	RemapTo1AsMinimum
}
