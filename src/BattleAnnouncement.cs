/*
 * Shows a floating text announcement parented to the main camera. It starts half a unit above the
 * camera, grows for its first half second, then shrinks and drifts upward. After 2.5 seconds it
 * fades out and destroys itself. SetupAnnouncement has to run before Start, which pushes the
 * stored text to the mesh. Each setup raises a shared sorting counter, so newer announcements draw
 * on top.
 */
using UnityEngine;
using TMPro;

public class BattleAnnouncement : MonoBehaviour
{
	public int priority;

	private string _displayText = "";

	private float moveYSpeed = 0.5f;

	private TextMeshPro textMesh;

	private float disappearTimer;

	private Color _textColor;

	private const float DISAPPEAR_TIMER_MAX = 2.5f;

	private static int sortingOrder;

	private void Awake()
	{
		textMesh = transform.GetComponent<TextMeshPro>();
		_textColor = Color.white;
		Vector3 position = GameObject.Find("Main Camera").transform.position;
		position.y += 0.5f;
		position.z = 1f;
		transform.position = position;
		transform.SetParent(Camera.main.transform);
	}

	private void Start()
	{
		textMesh.SetText(_displayText);
	}

	public void SetupAnnouncement(string displayText, Color textColorNew, string formatString = "")
	{
		_displayText = formatString + displayText;
		moveYSpeed = 0.3f;
		disappearTimer = DISAPPEAR_TIMER_MAX;
		textMesh.fontSize = 1f;
		textMesh.color = textColorNew;
		_textColor = textColorNew;
		sortingOrder++;
		textMesh.sortingOrder = sortingOrder;
	}

	private void Update()
	{
		// Since the timer starts at 2.5, only the first 0.5 seconds fall in this growth branch.
		if (disappearTimer > 2f)
		{
			float growSpeed = 2f;
			transform.localScale += Vector3.one * growSpeed * Time.deltaTime;
		}
		else if (disappearTimer > 0f)
		{
			float shrinkSpeed = 0.3f;
			transform.localScale -= Vector3.one * shrinkSpeed * Time.deltaTime;
			transform.position += new Vector3(0f, moveYSpeed * Time.deltaTime);
		}
		else
		{
			transform.position += new Vector3(0f, moveYSpeed * Time.deltaTime);
		}
		disappearTimer -= Time.deltaTime;
		if (disappearTimer < 0f)
		{
			float fadeSpeed = 0.5f;
			// At 0.5 alpha per second, fully opaque text takes two more seconds to disappear.
			_textColor.a -= fadeSpeed * Time.deltaTime;
			textMesh.color = _textColor;
			if (_textColor.a < 0f)
			{
				Object.Destroy(gameObject);
			}
		}
	}
}
