/*
 * Draws a row of page sprites under a UITable, one per page, using on_sprite for the current page
 * and off_sprite for the rest. Prepare rebuilds the row and must run before SetPage, which only
 * swaps sprite names on the existing entries.
 */
using UnityEngine;

class PageIndicator : MonoBehaviour
{
	public string on_sprite = "pageball_on";

	public string off_sprite = "pageball_off";

	public UIAtlas atlas;

	private Transform cachedTransform;
	
	private UITable table;

	private UISprite[] indicators;

	private int currentPage;

	public void Prepare(int pageRequested, int size)
	{
	    // Attach runs on the first Prepare and needs a UITable on this object.
	    if (cachedTransform == null) Attach();

	    var panel = NGUITools.FindInParents<UIPanel>(cachedTransform);

	    currentPage = pageRequested;
	    // Earlier entries are destroyed so repeated calls do not pile up sprites.
	    for (int i = 0, imax = cachedTransform.childCount; i < imax; ++i)
	    {
	      var go = cachedTransform.GetChild(i).gameObject;
	      go.name = string.Empty;
	      Destroy(go.gameObject);
	    }

	    indicators = new UISprite[size];
	    for (int i = 0; i < size; i++)
	    {
	      var indicator = NGUITools.AddSprite(gameObject, atlas, (currentPage == i) ? on_sprite : off_sprite);
	      // Names are zero-padded: page 3 becomes "03 - Indicator".
	      indicator.gameObject.name = string.Format("{0:00} - Indicator", i);

	      var t = indicator.transform;
	      t.parent = cachedTransform;
	      t.MakeLocalIdentity();

	      indicator.MakePixelPerfect();
	      indicators[i] = indicator;
	      indicator.ParentHasChanged();
	      panel.AddWidget(indicator);
	      indicator.SetDirty();
	    }

	    table.Reposition();
	}

	public void SetPage(int newPage)
	{
		currentPage = newPage;
		Apply();
	}

	private void Attach()
	{
		cachedTransform = transform;
		table = gameObject.GetComponent<UITable>();
		table.onReposition = OnTableReposition;
	}

	/// <summary>
	/// Shifts the row left by its half width plus table padding, scaled: extents 40, padding 4 and
	/// scale 1 give x = -44.
	/// </summary>
	private void OnTableReposition()
	{
	    Vector3 pos = cachedTransform.localPosition;
		pos.x = (-NGUIMath.CalculateRelativeWidgetBounds(cachedTransform).extents.x - table.padding.x) * cachedTransform.localScale.x;
		cachedTransform.localPosition = pos;
	}

	private void Apply()
	{
		for (int i = 0, imax = indicators.Length; i < imax; i++)
		{
			indicators[i].spriteName = (i == currentPage) ? on_sprite : off_sprite;
		}
	}
}
