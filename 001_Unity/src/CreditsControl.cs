/*
 * Scrolls the credits content up through the panel at scrollSpeed units per second until it has
 * fully passed, then hides.
 */
using UnityEngine;

public class CreditsControl : BaseWindow
{
	public UIWidget content;

	public UIPanel scrollPanel;

	public float scrollSpeed = 46f;

	private float elapsed = 0f;

	private float totalHeight = 0f;

	private float scrollerHeight2 = 0f;

	private bool going = false;

	public override void Show()
	{
		// Calls while the credits are already running are ignored.
		if (!going)
		{
			base.Show();
			scrollerHeight2 = scrollPanel.height / 2f;
			elapsed = 0f;
			// The distance covered is the content height plus the whole panel height; for example,
			// 1000 + 400 = 1400 units, about 30 s at 46 units per second.
			totalHeight = content.height + scrollerHeight2 * 2f;
			going = true;
			UpdatePosition();
		}
	}

	private void UpdatePosition()
	{
		// The content starts half a panel height down, and its position is rounded to whole units.
		content.transform.localPosition = new Vector3(0f, Mathf.Round(elapsed - scrollerHeight2));
	}

	protected override void Update()
	{
		base.Update();
		if (going)
		{
			elapsed += scrollSpeed * Time.deltaTime;
			UpdatePosition();
			if (elapsed >= totalHeight)
			{
				Hide();
			}
		}
	}

	public override void Hide()
	{
		base.Hide();
		going = false;
	}
}
