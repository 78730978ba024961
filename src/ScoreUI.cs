/*
 * Turns an integer into a row of digit images under this object, rebuilding them each time value
 * is set. Both the value setter and SetImage go through Show, which clears every child image and
 * lays the new sprites out centred. visible and alpha are stored, so images made later start out
 * with the current settings.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Draws a number with one image a digit; numbers of three digits or more use the small digits.
/// </summary>
public class ScoreUI : MonoBehaviour
{
	public const float DIGIT_WIDTH = 8;

	public Sprite[] sprites;
	public Sprite[] smallSprites;

	[HideInInspector]
	public List<Image> images = new List<Image>();

	private int _value;
	private bool _visible = true;
	private float _alpha = 1;

	public int value {
		get { return _value; }
		set { _value = value; UpdateDigits(); }
	}
	public bool visible {
		get { return _visible; }
		set { _visible = value; foreach (Image image in images) { image.enabled = value; } }
	}
	public float alpha {
		get { return _alpha; }
		set { _alpha = value; foreach (Image image in images) { image.color = new Color(1, 1, 1, value); } }
	}

	public void UpdateDigits()
	{
		string digits = _value.ToString();
		Sprite[] set = (digits.Length >= 3) ? smallSprites : sprites;
		List<Sprite> shown = new List<Sprite>();
		// c - '0' maps a digit character to 0–9, its index in the chosen sprite set.
		foreach (char c in digits) { shown.Add(set[c - '0']); }
		Show(shown);
	}

	public void SetImage(Sprite sprite)
	{
		Show(new List<Sprite> { sprite });
	}

	private void Show(List<Sprite> shown)
	{
		// Old images are destroyed first, so only the newest number shows.
		foreach (Image image in images) { Destroy(image.gameObject); }
		images.Clear();
		for (int n = 0; n < shown.Count; n++) {
			GameObject obj = new GameObject("digit", typeof(RectTransform));
			obj.transform.SetParent(transform, false);
			// Centres the row on this object: three digits sit at -8, 0 and 8, two at -4 and 4.
			obj.transform.localPosition = new Vector3((n - (shown.Count - 1) / 2f) * DIGIT_WIDTH, 0);
			Image image = obj.AddComponent<Image>();
			image.sprite = shown[n];
			image.enabled = _visible;
			image.color = new Color(1, 1, 1, _alpha);
			images.Add(image);
		}
	}
}
